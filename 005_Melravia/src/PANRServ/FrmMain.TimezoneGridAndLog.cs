/*
 * Handles the timezone-map grid and the log settings of the main form. The Init button builds
 * dataGridViewTimezoneMap from timezone_json.txt and can pair each entry with a Windows time zone.
 * The AddOffsets button then fills column 5 from matching lines of timezone.csv, and the export
 * button writes columns 0, 1 and 5 back out as JSON. All three resolve their files against
 * Program._thisBaseDir after adding a trailing backslash. Other handlers clamp the log-size and
 * log-day inputs, and two static methods run a fixed-size ring buffer of status lines, filled by
 * UPDTStatLineAyADD and read by index through GetIndexCell.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using Newtonsoft.Json;

using Melravia.PureAccess.ADPod.Common;
using Melravia.PureAccess.ADPod.Entity.Common;

namespace PANRServ
{

    public partial class FrmMain : Form
    {
        /// <summary>
        /// Rebuilds the grid in two passes: one row per entry of timezone_json.txt, then, when the
        /// Windows checkbox is set, one extra row for each system time zone no entry claimed. Each
        /// row has seven cells: id, label, three-digit zone number, Windows standard name, current
        /// UTC offset, and two cells preset to "48".
        /// </summary>
        private void buttonTZGrid_Init_Click( object sender, EventArgs e )
        {
            // An existing grid is cleared only after the user confirms; Cancel leaves it untouched
            // and aborts the rebuild.
            if( dataGridViewTimezoneMap.Rows.Count > 0 )
            {
                if( MessageBox.Show( "CAUTION!" + Environment.NewLine +
                                      "Delete all rows and start fresh?", 
                                    "TimezoneMap Contains Rows",
                                      MessageBoxButtons.OKCancel,
                                      MessageBoxIcon.Warning ) == DialogResult.OK )
                    dataGridViewTimezoneMap.Rows.Clear();
                else
                    return;
            }
            string thisBaseDir = Program._thisBaseDir;
            if( !thisBaseDir.EndsWith("\\") ) thisBaseDir += "\\";
            string filenameToUse = thisBaseDir + "timezone_json.txt";
            Timezone tzJO = JsonConvert.DeserializeObject<Timezone>(File.ReadAllText(filenameToUse));
            // Sized to the system time zone count either way, but filled only when the checkbox is
            // set; otherwise its elements are never read, because every later access sits inside
            // the same checkbox test.
            PanrServTimeZone[] PSTZAy = new PanrServTimeZone[TimeZoneInfo.GetSystemTimeZones().Count];
            if( checkBoxTZGrid_InclWindowsTZInfo.Checked )
            {
                for( int j=0; j<TimeZoneInfo.GetSystemTimeZones().Count; j++ )
                {
                    var utcOffsetNow = TimeZoneInfo.GetSystemTimeZones()[j].GetUtcOffset(DateTime.Now).ToString();
                    if( String.IsNullOrEmpty( utcOffsetNow ) ) utcOffsetNow = "(none)";
                    // Negative offsets get an "n" in front, so "-05:00:00" is stored as
                    // "n-05:00:00".
                    if( utcOffsetNow.Substring(0, 1) == "-" ) utcOffsetNow = "n" + utcOffsetNow;
                    PSTZAy[j] = new PanrServTimeZone( false,
                                                      TimeZoneInfo.GetSystemTimeZones()[j].StandardName,
                                                      utcOffsetNow );
                }
            }
            foreach( Timezone.Timezone_line tzl in tzJO.Result )
            {
                string tz_id = tzl.id != null ? tzl.id : "";
                string tz_label = tzl.label != null ? tzl.label : "";
                // Only the first lowercased word of the label is used for matching against the
                // Windows zones.
                string[] labelAy = tz_label.ToLower().Split( ' ' );
                string gridTz_number = "";
                string gridTz_win_timezone = "";
                string win_timezone_difference_GMT = "";
                if( checkBoxTZGrid_InclWindowsTZInfo.Checked ) 
                {
                    // find corresponding timezone value 
                    for( int j=0; j<PSTZAy.Length; j++ )
                    {
                        // A zone already claimed by an earlier entry is skipped, so each Windows
                        // zone lands in at most one row, and an entry takes the lowest-indexed
                        // unused zone whose first word matches.
                        if( !PSTZAy[j].Used )
                        {
                            string t = PSTZAy[j].TzInfoStandardName;
                            if( t != null )
                            {
                                string[] standardNameSplit = t.Split( ' ' );
                                // Both sides are lowercased, so a label starting "Pacific" matches
                                // a standard name starting "pacific" or "Pacific".
                                if( labelAy[0] == standardNameSplit[0].ToLower() )
                                {
                                    PSTZAy[j].Used = true;
                                    gridTz_number = String.Format( "000{0}", j );
                                    // Keeps the last three characters of the padded index: j = 7
                                    // gives "0007" and then "007", j = 123 gives "000123" and then
                                    // "123".
                                    gridTz_number = gridTz_number.Substring( gridTz_number.Length - 3, 3 ); // "000";
                                    gridTz_win_timezone = t;
                                    win_timezone_difference_GMT = PSTZAy[j].TzInfoTimeDiff;
                                    break;
                                }
                            }
                        }
                    }
                }
                object[] row = { tz_id, 
                                 tz_label,
                                 gridTz_number,
                                 gridTz_win_timezone,
                                 win_timezone_difference_GMT,
                                 "48",
                                 "48" };
                dataGridViewTimezoneMap.Rows.Add( row );
            }
            // Windows zones that matched no entry are appended with empty id, label and offset, so
            // the grid lists every system zone once.
            if( checkBoxTZGrid_InclWindowsTZInfo.Checked ) 
            {
                for( int j=0; j<PSTZAy.Length; j++ )
                {
                    if( !PSTZAy[j].Used )
                    {
                        String gridTz_number = String.Format( "000{0}", j );
                        gridTz_number = gridTz_number.Substring( gridTz_number.Length - 3, 3 ); // "000";
                        object[] row = { "", 
                                         "",
                                         gridTz_number,
                                         PSTZAy[j].TzInfoStandardName,
                                         "",
                                         "48",
                                         "48" };
                        dataGridViewTimezoneMap.Rows.Add( row );
                    }

                }
            }


        } // end private void buttonTZGrid_Init_Click( object sender, EventArgs e )

        /// <summary>
        /// Fills column 5 of each labelled row with the last signed integer found on the first
        /// timezone.csv line that contains the label. Rows with no label or no matching line keep
        /// their value.
        /// </summary>
        private void buttonTZGrid_AddOffsets_Click( object sender, EventArgs e )
        {
            // read contents of file into string
            List<string> lineStrings = new List<string>();
            string thisBaseDir = Program._thisBaseDir;
            if( !thisBaseDir.EndsWith("\\") ) thisBaseDir += "\\";
            string filenameToUse = thisBaseDir + "timezone.csv";
            // A read failure is logged and reported on status level 3, and the loop below still
            // runs over whatever lines were read, possibly none.
            try
            {
                using( var stream = new StreamReader( filenameToUse ) )
                {
                    string line;
                    while( (line = stream.ReadLine()) != null )
                        lineStrings.Add( line );
                }
            }
            catch( Exception exc ) 
            {
                LogUtil.Error( exc.Message, exc );
                UpdateStatLine( 3, "Exception: " + exc.Message );
            };

            for( int i=0; i<dataGridViewTimezoneMap.Rows.Count; i++ )
            {
                if( dataGridViewTimezoneMap.Rows[i].Cells[1].Value == null )
                    continue;
                string label = (string)dataGridViewTimezoneMap.Rows[i].Cells[1].Value;
                string _timeDiff = null;
                for( int j=0; j<lineStrings.Count; j++ ) 
                { // find corresponding line
                    var lineString = lineStrings[j];
                    // A plain substring test, so the first line containing the label anywhere
                    // wins, even if a longer label also contains it.
                    if( lineString.Contains( label ) ) 
                    {
                        _timeDiff = lineString;
                        break;
                    }
                }
                if( _timeDiff == null )
                    continue;
                Int32 offsetIndex = -1;
                char[] _timeDiffChrAy = _timeDiff.ToCharArray();
                int digitCount = 0;
                // Scans backwards from the end and never looks at index 0. Trailing non-digits are
                // skipped, digits are counted, and the first non-digit after the run ends it. A
                // sign before the run is kept as part of the number. For "x,Pacific,-8", '8'
                // counts 1, then '-' makes the count 2 with offsetIndex on the '-', giving "-8".
                // For "a,b,5," the trailing comma is skipped, '5' counts 1, and the comma before
                // it sets offsetIndex just past itself, giving "5".
                for( int j = _timeDiffChrAy.Length-1; j > 0; j-- ) 
                { // this string is comma-separated, so do this detoxify it:
                    if( _timeDiffChrAy[j] >= '0' && _timeDiffChrAy[j] <= '9' ) 
                    {
                        digitCount++;
                    }
                    else if( digitCount > 0 )
                    {
                        if( _timeDiffChrAy[j] == '-' || _timeDiffChrAy[j] == '+' ) 
                        {
                            digitCount++;
                            offsetIndex = j;
                            break;
                        }
                        offsetIndex = j+1;
                        break;
                    }
                }
                // offsetIndex stays -1 when the line has no digits, or when the digit run reaches
                // index 1 and the loop ends inside it; in both cases the cell is left as it was.
                if( offsetIndex > -1 )
                {
                    String offset = new String( _timeDiffChrAy, offsetIndex, digitCount);
                    dataGridViewTimezoneMap.Rows[i].Cells[5].Value = offset;
                }

            }



        } // end private void buttonTZGrid_AddOffsets_Click( object sender, EventArgs e )

        /// <summary>
        /// Serializes every grid row into a Timezone object whose Result list takes the id, label
        /// and column-5 offset of each row, with empty strings for null cells. The JSON goes to the
        /// trimmed file name from the text box under the base directory.
        /// </summary>
        private void buttonTZGrid_ExportToJson_Click( object sender, EventArgs e )
        {
            try
            {
                string thisBaseDir = Program._thisBaseDir;
                if( !thisBaseDir.EndsWith("\\") ) thisBaseDir += "\\";
                string filenameToUse = thisBaseDir + textBoxTZGrid_ExportJsonFilename_Text.Trim();
                // Answering No to the overwrite prompt stops before any file is touched and
                // reports the cancel on status level 2.
                if( File.Exists( filenameToUse ) ) 
                {
                    if( MessageBox.Show( textBoxTZGrid_ExportJsonFilename_Text + " already exists." + Environment.NewLine +
                                        "Are you sure you want to OVERWRIGHT this file?", 
                                        "Timezone Configuration",
                                        MessageBoxButtons.YesNo ) == DialogResult.No ) {
                        labelTZGrid_status.Text = "Timezone Configuration Export canceled by user.";
                        UpdateStatLine( 2, "Timezone Configuration Export canceled by user." );
                        return;
                    }
                }
                Timezone timezoneParent = new Timezone();
                timezoneParent.Result = new List<Timezone.Timezone_line>();
                for( int i=0; i<dataGridViewTimezoneMap.Rows.Count; i++ )
                {
                    Timezone.Timezone_line tzl = new Timezone.Timezone_line();
                    tzl.id = "";
                    if( dataGridViewTimezoneMap.Rows[i].Cells[0].Value != null )
                        tzl.id = (string)dataGridViewTimezoneMap.Rows[i].Cells[0].Value;
                    tzl.label = "";
                    if( dataGridViewTimezoneMap.Rows[i].Cells[1].Value != null )
                        tzl.label = (string)dataGridViewTimezoneMap.Rows[i].Cells[1].Value;
                    tzl.greenwichHourDiff = "";
                    // Column 5 is the offset that AddOffsets fills, and Init starts it at "48".
                    // The Windows-name columns are not exported.
                    if( dataGridViewTimezoneMap.Rows[i].Cells[5].Value != null )
                        tzl.greenwichHourDiff = (string)dataGridViewTimezoneMap.Rows[i].Cells[5].Value;
                    timezoneParent.Result.Add( tzl );
                }
                string jsonToWrite = JsonConvert.SerializeObject( timezoneParent );
                File.WriteAllText( filenameToUse, jsonToWrite );
                labelTZGrid_status.Text = "Exported timezone config to: " + textBoxTZGrid_ExportJsonFilename_Text.Trim() + 
                                           ".  To activate, manually rename to timezone.json";
                UpdateStatLine( 2, "Exported timezone config to: " + textBoxTZGrid_ExportJsonFilename_Text.Trim() +
                                           ".  To activate, manually rename to timezone.json" );
            } 
            catch( Exception exc ) 
            {
                // Any failure, such as a cell holding a non-string value, is only logged, with no
                // status message, and the file is not written.
                LogUtil.Error( exc.Message, exc );
            };



        } // end private void buttonTZGrid_ExportToJson_Click( object sender, EventArgs e )

        /// <summary>
        /// Passes the export file name from the text box, with both flags set to true, to
        /// FillGridTimezoneMapFromJsonFile to load the grid.
        /// </summary>
        private void buttonTZGrid_wJsonExport_Click( object sender, EventArgs e )
        {
            Boolean callerInvokedFromExportTimeZoneConfigToJson = true;
            Boolean callerWantsColumnDataZeroedOut = true;
            FillGridTimezoneMapFromJsonFile( textBoxTZGrid_ExportJsonFilename_Text,
                                             callerInvokedFromExportTimeZoneConfigToJson,
                                             callerWantsColumnDataZeroedOut );
        }

        private void checkBoxTZGrid_DaylightSavings_CheckedChanged( object sender, EventArgs e )
        {
            DaylightSavings = checkBoxTZGrid_DaylightSavings.Checked;
        }

        private void comboBoxLogMaxBytes_SelectedIndexChanged( object sender, EventArgs e )
        {
            try
            {
                // A value below 1 becomes LogMaxBytesMin and a value above LogMaxBytesMax becomes
                // LogMaxBytesMax. A value from 1 up to LogMaxBytesMin is kept as typed, and text
                // that does not parse falls back to LogMaxBytesDefaultValue. The text is rewritten
                // only when the value changes.
                comboBoxLogMaxBytes_Int = Int32.Parse( comboBoxLogMaxBytes_Text );
                if( comboBoxLogMaxBytes_Int < 1 )
                {
                    comboBoxLogMaxBytes_Int = LogMaxBytesMin;
                    comboBoxLogMaxBytes_Text = comboBoxLogMaxBytes_Int.ToString();
                } 
                else if( comboBoxLogMaxBytes_Int > LogMaxBytesMax )
                {
                    comboBoxLogMaxBytes_Int = LogMaxBytesMax;
                    comboBoxLogMaxBytes_Text = comboBoxLogMaxBytes_Int.ToString();
                }
            } 
            catch( Exception exc ) 
            {
                LogUtil.Error( exc.Message, exc );
                comboBoxLogMaxBytes_Int = LogMaxBytesDefaultValue;
                comboBoxLogMaxBytes_Text = comboBoxLogMaxBytes_Int.ToString();
            }
        } // end private void comboBoxLogMaxBytes_SelectedIndexChanged( object sender, EventArgs e )

        private void textBoxSrvcLogDays_Leave( object sender, EventArgs e )
        {
            try
            {
                // The parsed value exists only to clamp the text box to 1 through 36500 days.
                // Anything that does not parse is reset to 30.
                int val = Int32.Parse(textBoxSrvcLogDays.Text);
                if( val < 1 )
                {
                    val = 1;
                    textBoxSrvcLogDays.Text = val.ToString();
                } 
                else if( val > 36500 )
                {
                    val = 36500;
                    textBoxSrvcLogDays.Text = val.ToString();
                } 
            } 
            catch( Exception exc ) 
            {
                LogUtil.Error( exc.Message, exc );
                int val = 30;
                textBoxSrvcLogDays.Text = val.ToString();
            }
        } // end private void textBoxSrvcLogDays_Leave( object sender, EventArgs e )

        /// <summary>
        /// Producer side of the status ring. Unread entries sit in the slots after
        /// _UpdtStatLineAy_lastReadAt up to, but not including, _UpdtStatLineAy_addAt, so the
        /// buffer holds at most Length - 1 entries. It is full when the two indexes are equal.
        /// </summary>
        public static void UPDTStatLineAyADD( int logLevel, DateTime dateTime, string message )
        {
            lock( _UpdtStatLineAy_lock )
            {
                int i = _UpdtStatLineAy_addAt + 1;
                if( i == _UpdtStatLineAy.Length ) 
                    i = 0;
                // When this write will make the buffer full, the message is tagged "[LogQueIsFULL]
                // ". With Length 4, lastReadAt 3 and addAt 2, the next slot is 3, so slot 2 gets
                // the tag and addAt moves to 3.
                string s = (_UpdtStatLineAy_lastReadAt == i ? "[LogQueIsFULL] " : "");
                // Once the buffer is full (addAt equals lastReadAt), further messages are dropped
                // until the reader advances.
                if( _UpdtStatLineAy_lastReadAt == _UpdtStatLineAy_addAt )
                    return;
                _UpdtStatLineAy[ _UpdtStatLineAy_addAt ].logLevel = logLevel;
                _UpdtStatLineAy[ _UpdtStatLineAy_addAt ].dateTime = dateTime;
                _UpdtStatLineAy[ _UpdtStatLineAy_addAt ].message = s + message;
                if( (_UpdtStatLineAy_addAt = _UpdtStatLineAy_addAt + 1) >= _UpdtStatLineAy.Length )
                    _UpdtStatLineAy_addAt = 0;
            }
        } // end public static void UPDTStatLineAyADD( int logLevel, DateTime dateTime, string message )

        /// <summary>
        /// Consumer side: returns the index of the next unread slot and moves
        /// _UpdtStatLineAy_lastReadAt onto it, or returns -1 when nothing is waiting. For example,
        /// with Length 4, lastReadAt 0 and addAt 2, it returns 1 and lastReadAt becomes 1; the next
        /// call sees 1 + 1 == addAt and returns -1.
        /// </summary>
        public static int GetIndexCell()
        {
            // Handles the wrap case: the reader is on the last slot and the writer's next slot is
            // 0, so nothing is unread.
            if( _UpdtStatLineAy_lastReadAt == (_UpdtStatLineAy.Length - 1) && _UpdtStatLineAy_addAt == 0 )
            {
                return -1;
            }
            else
            {
                // Otherwise, a reader on the last slot wraps to slot 0 and returns it.
                if( _UpdtStatLineAy_lastReadAt >= (_UpdtStatLineAy.Length - 1) ) 
                {
                    _UpdtStatLineAy_lastReadAt = 0;
                    if( _UpdtStatLineAy_lastReadAt == _UpdtStatLineAy_addAt )
                    {
                        return -1;
                    }
                    return _UpdtStatLineAy_lastReadAt;
                }
                if( ( _UpdtStatLineAy_lastReadAt + 1) == _UpdtStatLineAy_addAt )
                {
                    return -1;
                }
                else
                {
                    return ++_UpdtStatLineAy_lastReadAt;
                }
            }
        } // end public static int GetIndexCell()

        /// <summary>
        /// Same clamp rule as the combo-box handler, applied to a string: below 1 gives
        /// LogMaxBytesMin, above LogMaxBytesMax gives the maximum, and text that does not parse
        /// gives LogMaxBytesDefaultValue.
        /// </summary>
        private static string ensure_LogMaxBytes_txt( string logMaxBytes_txt ) {
            try {
                int x = Int32.Parse(logMaxBytes_txt);
                if( x < 1 ) 
                    return (LogMaxBytesMin).ToString();
                if( x > LogMaxBytesMax ) 
                    return (LogMaxBytesMax).ToString();
                return x.ToString();
            } 
            catch( Exception exc ) 
            {
                LogUtil.Error( exc.Message, exc );
                return (LogMaxBytesDefaultValue).ToString();
            }
        }

        /// <summary>
        /// Returns 0 for null or unparseable input. Otherwise it parses the trimmed text up to the
        /// first commaChr: " 42,abc" with ',' gives 42, "1,024" gives 1, and ",5" leaves an empty
        /// string that fails to parse and gives 0.
        /// </summary>
        public static int StringToInt32TrimAtCharIfFound( string intStrWithPossibleComma, char commaChr )
        {
            if( intStrWithPossibleComma == null )
                return 0;
            intStrWithPossibleComma = intStrWithPossibleComma.Trim();
            int indexOfComma = intStrWithPossibleComma.IndexOf( commaChr );
            if( indexOfComma >= 0 ) 
                intStrWithPossibleComma = intStrWithPossibleComma.Substring( 0, indexOfComma );
            try
            {
                return Int32.Parse( intStrWithPossibleComma );
            } 
            catch( Exception exc ) 
            {
                LogUtil.Error( exc.Message, exc );
                return 0;
            }
        } // end public static int StringToInt32TrimAtCharIfFound( string intStrWithPossibleComma, char commaChr )

        /// <summary>
        /// The components container is disposed only on an explicit dispose (disposing true); the
        /// base form is disposed in every case.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
                components.Dispose();
            base.Dispose( disposing );
        }

    }

}
