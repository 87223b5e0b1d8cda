/*
 * Shows camera and device mappings in a grid of nine columns addressed by fixed index: status,
 * camera, device, guid, millisecond and event values, an On check box, a Set button and read-only
 * schedule data. fillListBox creates the columns and loads rows from split strings, pairing each
 * row with a line of the schedule file by guid. Rows can then be added, replicated, removed, read
 * and written by index. Clicking Set opens the scheduler dialog, handing it the row through static
 * fields, then writes the returned schedule back and recomputes On with updateActiveSchedule.
 */
using System;
using System.Windows.Forms;

using System.Drawing;
using System.IO;

using System.Xml.Serialization;

namespace MXPBridge
{
    //http://msdn.microsoft.com/en-us/library/system.windows.forms.datagridview.aspx

    public partial class mxpbListGrid : UserControl
    {
        /// <summary>
        /// Row, column, both names and schedule text of the row whose Set button was clicked,
        /// written just before the scheduler dialog opens; after OK, _thisSchedulerSchedule is read
        /// back as the row's new schedule data.
        /// </summary>
        public static int _thisSchedulerRow = 0;
        public static int _thisSchedulerCol = 0;
        public static string _thisSchedulerCamerName1 = "";
        public static string _thisSchedulerCamerName2 = "";
        public static string _thisSchedulerSchedule = "";
        /// <summary>
        /// Back color given to FormMain's schedule message label while it shows a commit or
        /// not-committed note.
        /// </summary>
        public static Color _labelSchedTempBackColor = Color.FromArgb(235, 235, 235);
        /// <summary>
        /// The label's own text, color and font, captured once on the first accepted schedule edit,
        /// while _labelSchedMsgText is still empty.
        /// </summary>
        public static string _labelSchedMsgText = "";
        public static Font  _labelSchedMsgFont = null;
        public static Color _labelSchedMsgBackColor = Color.Gray;   

        public string sampleDeviceTarget = "/dev/csmi0,1";
        public string sampleDeviceTarget2 = "1.2.3.10";
        public string sampleDeviceName = "user friendly description";
        /// <summary>
        /// Header text and column Name for the nine columns in index order; fillListBox replaces
        /// the first six with the headers it is given.
        /// </summary>
        public string _column1Name = "Status";
        public string _column2Name = "Target1";
        public string _column3Name = "Target2";
        public string _column4Name = "Camera Guid";
        public string _column5Name = "Millsec";
        public string _column6Name = "Event";
        public string _column7Name = "On";
        public string _column8Name = "Schedule";
        public string _column9Name = "Schedule Data";
        int _MaxRows = -1;
        /// <summary>
        /// Duplicate rules in DeviceMethod_Add: a case-insensitive match in column 1 rejects the
        /// add, a match in column 2 only warns and still adds, a match in column 3 rejects.
        /// </summary>
        public bool _column1Unique = true;
        public bool _column2Unique = true;
        public bool _column3Unique = false;
        /// <summary>
        /// Subtracted from the row count in DeviceMethod_Add's duplicate scan; at its default 0
        /// every row is checked.
        /// </summary>
        public int _doesNothing;

        public mxpbListGrid()
        {
            InitializeComponent();
        }

        private void mxpbListGrid_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Marks camera and guid cells of every row with FormMain._CAMMAP_NOEDIT through
        /// setCellColor.
        /// </summary>
        public void greyNonEditColumns()
        {
            for (int i = 0; i < RowCount; i++)
            {
                // column[1] is camera linked to, column[3] is GUID in that camera that could be on our in-list.
                this.setCellColor(i, 1, FormMain._CAMMAP_NOEDIT);
                this.setCellColor(i, 3, FormMain._CAMMAP_NOEDIT);
            }
        }

        /// <summary>
        /// Returns true only when the row exists and the color was set; a negative row or bad cell
        /// index throws inside the try, shows a message box and returns false.
        /// </summary>
        public Boolean setCellColor(int row, int cell, Color backColor)
        {
            try
            {
                if (row < dataGridViewNames.Rows.Count)
                {
                    dataGridViewNames.Rows[row].Cells[cell].Style.BackColor = backColor;
                    return true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Exception: " + ex.Message, "In setCellColor(" + row.ToString() + ", " + cell.ToString() + ", " + backColor.ToString() + ")");
            }
            return false;
        }

        /// <summary>
        /// Writes status text and its back color into column 0; row bounds and failures are handled
        /// as in setCellColor.
        /// </summary>
        public Boolean setStatus(int idx, string status, Color backColor)
        {
            try
            {
                if (idx < dataGridViewNames.Rows.Count)
                {
                    dataGridViewNames.Rows[idx].Cells[0].Style.BackColor = backColor;
                    dataGridViewNames.Rows[idx].Cells[0].Value = status;
                    return true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Exception: " + ex.Message, "Setting Grid objAssociatedWithRow");
            }
            return false;
        }

        /// <summary>
        /// The object rides on the row's Tag, which GetRow hands back to the caller.
        /// </summary>
        public Boolean setObjAssociatedWithRow(int idx, object objAssociatedWithRow)
        {
            try
            {
                if (idx < dataGridViewNames.Rows.Count)
                {
                    dataGridViewNames.Rows[idx].Tag = objAssociatedWithRow;
                    return true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Exception: " + ex.Message, "Setting Grid objAssociatedWithRow");
            }
            return false;
        }

        /// <summary>
        /// Only the row index is bounds-checked; a bad column index throws, is reported in a
        /// message box and yields false.
        /// </summary>
        public Boolean setColumnValue(int idx, int colIdx, string newValue)
        {
            try
            {
                if (idx < dataGridViewNames.Rows.Count)
                {
                    dataGridViewNames.Rows[idx].Cells[colIdx].Value = newValue;
                    return true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Exception: " + ex.Message, "Setting Grid column value");
            }
            return false;
        }

        public Boolean getColumnValue(int idx, int colIdx, out string returnValue)
        {
            // Stays "?" whenever false is returned, including a row past the end or a cell whose
            // value is null.
            returnValue = "?";
            try
            {
                if (idx < dataGridViewNames.Rows.Count)
                {
                    returnValue = dataGridViewNames.Rows[idx].Cells[colIdx].Value.ToString();
                    return true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Exception: " + ex.Message, "Getting Grid column value");
            }
            return false;
        }

        /// <summary>
        /// Adds one mapping row after duplicate checks; a rejected duplicate shows a message and
        /// adds nothing.
        /// </summary>
        public void DeviceMethod_Add(string status, Color statColor, string cameraName, string deviceName, string guidString, string debounceMillSec, string debounceEventNum, object objAssociatedWithRow, string cellSchedData)
        {
            // Progress code shown in the error messages: 00100 before the duplicate scan, 00102
            // inside it, 00110 at the add itself.
            string userParameter = "00100";
            try
            {
                // An empty string sorts before "!", so empty camera and device names together end
                // the add silently.
                if (cameraName.CompareTo("!") < 0 && deviceName.CompareTo("!") < 0)
                {
                    return;  // stop play.  Nothing was entered!  
                }
                // An empty guid alone is enough to refuse the row.
                if (guidString.CompareTo("!") < 0)
                {
                    return;  // stop play.  Nothing was entered!  
                }

                object[] columnAyV;
                // Columns 1 to 3 of each existing row are compared without case; a null in any of
                // them throws, and the add ends in the catch.
                for (int i = 0; i < dataGridViewNames.Rows.Count - _doesNothing; i++)
                {
                    userParameter = "00102";
                    DataGridViewRow row = dataGridViewNames.Rows[i];
                    columnAyV = new object[row.Cells.Count];
                    columnAyV[0] = row.Cells[1].Value.ToString();
                    columnAyV[1] = row.Cells[2].Value.ToString();
                    columnAyV[2] = row.Cells[3].Value.ToString();

                    if (this._column1Unique && ((string)columnAyV[0]).ToUpper().Equals(cameraName.ToUpper()))
                    {
                        MessageBox.Show("Device already in list.", "Re-enter field 1");
                        return;
                    }
                    if (this._column2Unique && ((string)columnAyV[1]).ToUpper().Equals(deviceName.ToUpper()))
                    {
                        MessageBox.Show("Milestone camera '" + (string)columnAyV[1] + "' already in list.", "Note - Duplicate Camera Name");
                    }
                    if (this._column3Unique && ((string)columnAyV[2]).ToUpper().Equals(guidString.ToUpper()))
                    {
                        MessageBox.Show("Description already in list.", "Re-enter field 3");
                        return;
                    }
                }
                userParameter = "00110";
                // The row-add result is not checked, so the buttons are enabled even if the add
                // failed.
                dataGridViewNamesRowAdd(status, statColor, cameraName, deviceName, guidString, debounceMillSec, debounceEventNum, objAssociatedWithRow, cellSchedData); ;
                enableButtons(true);
            }
            catch (NullReferenceException ex)
            {
                MessageBox.Show("DeviceMethod_Add(" + userParameter + "): " + ex.Message, "NullReferenceException");
            }
            catch (Exception ex)
            {
                MessageBox.Show("DeviceMethod_Add(" + userParameter + "): " + ex.Message, "Exception");
            }
        }

        // Get total rows 
        public int RowCount
        {
            // Counts rows only; the grid cannot add rows by itself since AllowUserToAddRows is
            // off.
            get { return dataGridViewNames.Rows.Count; }
        }

        /// <summary>
        /// Copies columns 0 to 5, the status color and the Tag into the caller's variables; false
        /// only when row is at or past the end, while a negative row or a null cell throws to the
        /// caller.
        /// </summary>
        public bool GetRow(int row, ref string col0, ref Color col0Color, ref string col1, ref string col2, ref string col3, ref string col4, ref string col5, ref bool colBool6, ref object objAssociatedWithRow)
        {
            if (dataGridViewNames.Rows.Count <= row)
            {
                return false;
            }
            col0 = dataGridViewNames.Rows[row].Cells[0].Value.ToString();  // status
            col0Color = dataGridViewNames.Rows[row].Cells[0].Style.BackColor;
            col1 = dataGridViewNames.Rows[row].Cells[1].Value.ToString();  // cameraName
            col2 = dataGridViewNames.Rows[row].Cells[2].Value.ToString();  // deviceName
            col3 = dataGridViewNames.Rows[row].Cells[3].Value.ToString();  // guidString
            col4 = dataGridViewNames.Rows[row].Cells[4].Value.ToString();  // debounceMillSec
            col5 = dataGridViewNames.Rows[row].Cells[5].Value.ToString();  // debounceEventNum
            objAssociatedWithRow = dataGridViewNames.Rows[row].Tag;
            return true;
        }

        private void buttonDeviceUpdt_Click(object sender, EventArgs e)
        {
        }

        private void buttonDevCopy_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// MultiSelect is off and selection is by full row, so at most one row is removed.
        /// </summary>
        private void buttonDeviceRemove_Click(object sender, EventArgs e)
        {
            if (dataGridViewNames.SelectedRows.Count > 0)
            {
                int oldIdx = dataGridViewNames.SelectedRows[0].Index;
                dataGridViewNames.Rows.RemoveAt(oldIdx);
                // Remove and Save stay enabled only while rows remain.
                enableButtons(dataGridViewNames.Rows.Count > 0);
                // Reselects the row that moved into the removed index, or the new last row; with
                // three rows, removing index 2 selects index 1.
                if (dataGridViewNames.Rows.Count > 0)
                {
                    if (oldIdx < dataGridViewNames.Rows.Count)
                    {
                        dataGridViewNames.Rows[oldIdx].Selected = true;
                    }
                    else
                    {
                        dataGridViewNames.Rows[dataGridViewNames.Rows.Count - 1].Selected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Inserts a copy directly below the selected row; the loop then sets every cell value of
        /// the new row from its source.
        /// </summary>
        private void buttonDevReplicate_Click(object sender, EventArgs e)
        {
            if (dataGridViewNames.SelectedRows.Count > 0)
            {
                int srcIdx = dataGridViewNames.SelectedRows[0].Index;
                dataGridViewNames.Rows.InsertCopy(srcIdx, srcIdx + 1);
                for (int i = 0; i < dataGridViewNames.Rows[srcIdx].Cells.Count; i++)
                {
                    // status column of the copy starts empty
                    dataGridViewNames.Rows[srcIdx + 1].Cells[i].Value = (i == 0) ? "" : dataGridViewNames.Rows[srcIdx].Cells[i].Value;
                }
            }
        }


        /// <summary>
        /// Forces an array to arrayLenDesired entries, padding or truncating; for example
        /// {"50",""}, length 3 and default "10" give {"50","10","10"}.
        /// </summary>
        private string[] strAyWithDefault(string[] incommingAy, int arrayLenDesired, string cellDefault)
        {
            // An array already of the right length is returned as is, so its empty entries keep no
            // default.
            if (incommingAy.Length == arrayLenDesired)
                return incommingAy;

            string[] returnAy = new string[arrayLenDesired];
            for (int ia = 0; ia < returnAy.Length; ia++)
            {
                if (ia < incommingAy.Length)
                {
                    // Null entries and those sorting at or before "!", such as an empty string,
                    // take the default.
                    returnAy[ia] = (incommingAy[ia] == null || incommingAy[ia].CompareTo("!") <= 0) ? cellDefault : incommingAy[ia];
                }
                else
                {
                    returnAy[ia] = cellDefault;
                }
            }
            return returnAy;
        }

        /// <summary>
        /// CALLED when our grid hasn't been loaded yet.  Caller specifies what should show in the grid by what they pass in.
        /// </summary>
        /// <returns>The number of entries that were loaded.</returns>
        public int fillListBox(string statusHdr, string statusStr, Color statColor, string cameraHdr, string cameraStr, string deviceHdr, string deviceStr, string guidHdr, string guidStr, string debounceMillsecHdr,
            string debounceMillsecStr, string DBMillSecDflt, string debounceEventNumHdr, string debounceEventNumStr, string DBEventNumDflt,
          char splitChar, string readOnlyMap)
        {
            // Counts the rows added; any exception is swallowed and the count reached so far is
            // returned.
            int sect0Elems = 0;
            try
            {
                // One character per text column from 0 to 5, "1" meaning read-only; the fallback
                // locks status, camera and guid and leaves device, millisecond and event editable.
                if (readOnlyMap.Length < 6)
                    readOnlyMap = "110100";

                this._column1Name = statusHdr;
                this._column2Name = cameraHdr;
                this._column3Name = deviceHdr;
                this._column4Name = guidHdr;
                this._column5Name = debounceMillsecHdr;
                this._column6Name = debounceEventNumHdr;

                dataGridViewNames.Rows.Clear();
                int dataGridW = dataGridViewNames.Width;
                dataGridViewNames.RowHeadersWidth = 24;  // identity column ("current" indicator too)
                int dataColumsW = dataGridViewNames.RowHeadersWidth;
                // Status takes 10% of the width left after the row headers, the others a share of
                // what remains; with a width of 573, status gets 54 and the camera and device
                // columns 133 each.
                int colOneW = (int)((dataGridW - dataColumsW) * 0.10);   // Status column
                int colTwoW = (int)((dataGridW - colOneW - dataColumsW) * 0.27);
                int colThreeW = (int)((dataGridW - colOneW - dataColumsW) * 0.27);
                int colFourW = (int)((dataGridW - colOneW - dataColumsW) * 0.08);
                int colFiveW = (int)((dataGridW - colOneW - dataColumsW) * 0.11);
                int colSixW = (int)((dataGridW - colOneW - dataColumsW) * 0.10);
                int colSevenW = 40;
                int colEightW = 68;
                int colNinW = (int)((dataGridW - colOneW - dataColumsW) * 0.11);

                DataGridViewTextBoxColumn cellCol = null;
                cellCol = new DataGridViewTextBoxColumn();
                cellCol.Width = colOneW;
                cellCol.HeaderText = this._column1Name;
                cellCol.Name = this._column1Name;
                cellCol.ReadOnly = readOnlyMap.Substring(0, 1).Equals("1");
                cellCol.Resizable = DataGridViewTriState.True;
                cellCol.SortMode = DataGridViewColumnSortMode.Automatic;
                // Columns are inserted at fixed indexes 0 to 8, which every other method in this
                // class reads by number.
                dataGridViewNames.Columns.Insert(0, cellCol);

                cellCol = new DataGridViewTextBoxColumn();
                cellCol.Width = colTwoW;
                cellCol.HeaderText = this._column2Name;
                cellCol.Name = this._column2Name;
                cellCol.ReadOnly = readOnlyMap.Substring(1, 1).Equals("1"); ;
                cellCol.Resizable = DataGridViewTriState.True;
                cellCol.SortMode = DataGridViewColumnSortMode.Automatic;
                dataGridViewNames.Columns.Insert(1, cellCol);

                cellCol = new DataGridViewTextBoxColumn();
                cellCol.Width = colThreeW;
                cellCol.HeaderText = this._column3Name;
                cellCol.Name = this._column3Name;
                cellCol.ReadOnly = readOnlyMap.Substring(2, 1).Equals("1"); ;
                cellCol.Resizable = DataGridViewTriState.True;
                cellCol.SortMode = DataGridViewColumnSortMode.Automatic;
                dataGridViewNames.Columns.Insert(2, cellCol);

                cellCol = new DataGridViewTextBoxColumn();
                cellCol.Width = colFourW;
                cellCol.HeaderText = this._column4Name;
                cellCol.Name = this._column4Name;
                cellCol.ReadOnly = readOnlyMap.Substring(3, 1).Equals("1");
                cellCol.Resizable = DataGridViewTriState.True;
                cellCol.SortMode = DataGridViewColumnSortMode.Automatic;
                dataGridViewNames.Columns.Insert(3, cellCol);

                cellCol = new DataGridViewTextBoxColumn();
                cellCol.Width = colFiveW;
                cellCol.HeaderText = this._column5Name;
                cellCol.Name = this._column5Name;
                cellCol.ReadOnly = readOnlyMap.Substring(4, 1).Equals("1");
                cellCol.Resizable = DataGridViewTriState.True;
                cellCol.SortMode = DataGridViewColumnSortMode.Automatic;
                dataGridViewNames.Columns.Insert(4, cellCol);

                cellCol = new DataGridViewTextBoxColumn();
                cellCol.Width = colSixW;
                cellCol.HeaderText = this._column6Name;
                cellCol.Name = this._column6Name;
                cellCol.ReadOnly = readOnlyMap.Substring(5, 1).Equals("1");
                cellCol.Resizable = DataGridViewTriState.True;
                cellCol.SortMode = DataGridViewColumnSortMode.Automatic;
                dataGridViewNames.Columns.Insert(5, cellCol);


                DataGridViewCheckBoxColumn checkBoxCol = new DataGridViewCheckBoxColumn();
                checkBoxCol.Width = colSevenW;
                checkBoxCol.HeaderText = this._column7Name;
                checkBoxCol.Name = this._column7Name;
                checkBoxCol.ReadOnly = false;
                checkBoxCol.Resizable = DataGridViewTriState.True;
                checkBoxCol.SortMode = DataGridViewColumnSortMode.NotSortable;
                dataGridViewNames.Columns.Insert(6, checkBoxCol);

                DataGridViewButtonColumn cellBtnCol = new DataGridViewButtonColumn();
                cellBtnCol.Width = colEightW;
                cellBtnCol.HeaderText = this._column8Name;
                cellBtnCol.Name = this._column8Name;
                cellBtnCol.ReadOnly = false;
                cellBtnCol.Resizable = DataGridViewTriState.True;
                cellBtnCol.SortMode = DataGridViewColumnSortMode.NotSortable;
                dataGridViewNames.Columns.Insert(7, cellBtnCol);

                cellCol = new DataGridViewTextBoxColumn();
                cellCol.Width = colNinW;
                cellCol.HeaderText = this._column9Name;
                cellCol.Name = this._column9Name;
                // Schedule data changes only through the Set button and scheduler dialog.
                cellCol.ReadOnly = true;  // user can edit only via special interface. (buttons)
                cellCol.Resizable = DataGridViewTriState.True;
                cellCol.SortMode = DataGridViewColumnSortMode.NotSortable;
                dataGridViewNames.Columns.Insert(8, cellCol);

                // An empty camera string leaves the grid with columns but no rows.
                if (cameraStr.Length > 0)
                {
                    string[] cameraAy = cameraStr.Split(splitChar);
                    string[] deviceAy = deviceStr.Split(splitChar);
                    string[] guidAy = guidStr.Split(splitChar);
                    int camAyLen = cameraAy.Length;
                    int devAyLen = deviceAy.Length;
                    int guidAyLen = guidAy.Length;
                    // The row count is the longest of the camera, device and guid lists; shorter
                    // lists give "?" for missing entries.
                    int idx = camAyLen > guidAyLen ? camAyLen : guidAyLen;
                    idx = devAyLen > idx ? devAyLen : idx;
                    // Millisecond and event lists are padded to the row count with their defaults.
                    string[] debounceMillSecAy = strAyWithDefault(debounceMillsecStr.Split(splitChar), idx, DBMillSecDflt);
                    string[] debounceEventNumAy = strAyWithDefault(debounceEventNumStr.Split(splitChar), idx, DBEventNumDflt);

                    // A missing schedule file is first written with defaults for idx rows, so the
                    // read below finds a file.
                    if (!File.Exists(FormMain._this._ini.INI_SCHEDULE_DEFAULT_NAME))
                    {
                        FormMain._this.saveDefualtScheduleFile(idx, FormMain._this._ini.INI_SCHEDULE_DEFAULT_NAME);
                    }
                    string[] s = iniFileMX.fileToAy(300, FormMain._this._ini.INI_SCHEDULE_DEFAULT_NAME);
                    if (idx > 0)
                    {
                        string cameraName, deviceName, status, guidItem, debounceMillSec, debounceEventNum;
                        for (int cnt = 0; cnt < idx; cnt++)
                        {
                            cameraName = (cnt < camAyLen) ? cameraAy[cnt] : "?";
                            deviceName = (cnt < devAyLen) ? deviceAy[cnt] : "?";
                            FormMain._this._xRelay.UpdateStatLine(3, "fill.justRead: cam0(" + cameraName + ") dev0(" + deviceName + ")");
                            // Status is shown in upper case when camera and device names match;
                            // "ok" with "Cam1" and "Cam1" gives "OK".
                            status = cameraName.Equals(deviceName) ? statusStr.ToUpper() : statusStr;
                            guidItem = (cnt < guidAyLen) ? guidAy[cnt] : "?";
                            // Rows past the guid list get "?" for these values even though the
                            // padded arrays hold defaults.
                            debounceMillSec = (cnt < guidAyLen) ? debounceMillSecAy[cnt] : "?";
                            debounceEventNum = (cnt < guidAyLen) ? debounceEventNumAy[cnt] : "?";
                            // Each schedule line is the schedule data, then
                            // FormMain._guidSeparator, then a guid. When line cnt belongs to
                            // another guid, lines are scanned from the first on for this guid or
                            // the default guid. A row past the last line gets the default schedule.
                            string[] maybeBetterGuidSched = (cnt < s.Length) ? s[cnt].Split(FormMain._guidSeparator) : new string[] { iniFileMX._DEVMAPCOLDBSCHD_rowDflt, "" };
                            int adjScheduleIdx = -1;
                            // Scanning stops at the first line whose guid is this row's guid or
                            // the default guid, at a line with no separator, or when lines run
                            // out.
                            while (maybeBetterGuidSched.Length > 1 && (maybeBetterGuidSched[1] != guidItem && maybeBetterGuidSched[1] != FormMain._defualtGuid && (adjScheduleIdx + 1 < s.Length)))
                            {
                                maybeBetterGuidSched = s[++adjScheduleIdx].Split(FormMain._guidSeparator);
                            }
                            // Still unmatched after the scan: line cnt is used anyway, or the
                            // default schedule past the last line, and two warnings are posted.
                            if (maybeBetterGuidSched.Length > 1 && maybeBetterGuidSched[1] != guidItem && maybeBetterGuidSched[1] != FormMain._defualtGuid)
                            {
                                maybeBetterGuidSched = (cnt < s.Length) ? s[cnt].Split(FormMain._guidSeparator) : new string[] { iniFileMX._DEVMAPCOLDBSCHD_rowDflt };
                                FormMain._this.formMain_UpdateStatus(3, "Warning, ini / schedule mismatch: (Contact your software provider for support)");
                                FormMain._this.formMain_UpdateStatus(3, "Warning, ini / schedule mismatch: " + ((maybeBetterGuidSched.Length > 1) ? maybeBetterGuidSched[1] : "Len<2") + " != " + guidItem);
                            }
                            else if (adjScheduleIdx >= 0)  // Note, wanna know if we helped out.
                            {
                                FormMain._this.formMain_UpdateStatus(3, "Note, ini / schedule rematched okay. AdjustedScheduleRow(" + adjScheduleIdx.ToString() + " : " + ((maybeBetterGuidSched.Length > 1) ? maybeBetterGuidSched[1] : "Len<2") + ")");
                            }
                            // The schedule data is the text before the separator; rows past the
                            // guid list get "?".
                            string okSchedData = cnt < guidAyLen ? maybeBetterGuidSched[0] : "?";

                            // Names beginning with this prefix get a second status line before the
                            // row is added.
                            if (cameraName.StartsWith("Samsung") || deviceName.StartsWith("Samsung"))
                            {
                                FormMain._this._xRelay.UpdateStatLine(3, "fill.b4: cam0(" + cameraName + ") dev0(" + deviceName + ")");
                            }
                            // Rows loaded from strings carry no Tag.
                            dataGridViewNamesRowAdd(status, statColor, cameraName, deviceName, guidItem, debounceMillSec, debounceEventNum, null, okSchedData);
                            sect0Elems++;
                        }
                    }
                }
                enableButtons(dataGridViewNames.Rows.Count > 0);
            }
            catch (Exception)
            {
            }
            return sect0Elems;
        }

        /// <summary>
        /// Adjusts the checkbox column for 'active' on each row.
        /// </summary>
        /// <param name="rowIdx">Identify a row (0-based).  Set invalid number such as -1 (or any negative) to update all rows.
        /// RELIES on the schedule column for each row.
        /// </param>
        public void updateActiveSchedule(int rowIdx)
        {
            // Any exception, such as a null schedule cell, fewer than seven day parts or a short
            // day string, ends the loop, so later rows keep their old On value.
            try
            {
                for (int idx = 0; idx < dataGridViewNames.Rows.Count; idx++)
                {
                    // A negative rowIdx updates all rows; a rowIdx at or past the end updates
                    // none.
                    if (rowIdx < 0 || rowIdx == idx)  // only update rows that need it.
                    {
                        DataGridViewRow row = dataGridViewNames.Rows[idx];
                        string activeSched = "";
                        DateTime now = DateTime.Now;
                        // Seven day parts separated by '~', indexed by DayOfWeek order starting at
                        // Sunday.
                        string[] schedAy = row.Cells[8].Value.ToString().Split('~');  // make sure 0 = sunday
                        switch (now.DayOfWeek)
                        {
                            case System.DayOfWeek.Sunday:
                                activeSched = schedAy[0];
                                break;
                            case System.DayOfWeek.Monday:
                                activeSched = schedAy[1];
                                break;
                            case System.DayOfWeek.Tuesday:
                                activeSched = schedAy[2];
                                break;
                            case System.DayOfWeek.Wednesday:
                                activeSched = schedAy[3];
                                break;
                            case System.DayOfWeek.Thursday:
                                activeSched = schedAy[4];
                                break;
                            case System.DayOfWeek.Friday:
                                activeSched = schedAy[5];
                                break;
                            case System.DayOfWeek.Saturday:
                                activeSched = schedAy[6];
                                break;
                        }
                        int slot12hrToday = 0;
                        // Each day string holds one character per 30-minute slot; at 14:45 the
                        // minute is 885 and the slot is 29.
                        double minOfDay = now.TimeOfDay.Minutes + now.TimeOfDay.Hours * 60;
                        slot12hrToday = (int)Math.Floor(minOfDay / 30);
                        // "Y" in either case at that slot turns On checked, any other character
                        // clears it.
                        dataGridViewNames.Rows[idx].Cells[6].Value = ((activeSched.Substring(slot12hrToday, 1).ToUpper() == "Y") ? true : false);
                    }
                }
            }
            catch (Exception)
            {
                FormMain._this.formMain_UpdateStatus(3, "Exception in updateActiveSchedule(" + rowIdx + "): ");
            }
        }

        /// <summary>
        /// Our list of items should be clickable by a user.  So the 'streaming' operation can be full or partial (rows can be active / turned off in the list).
        /// This call allows the caller to know of a row's on / off state.
        /// </summary>
        /// <param name="rowNum"></param>
        /// <returns></returns>
        public bool isScheduleRowOn(int rowNum)
        {
            // Reads the On cell, set to false by dataGridViewNamesRowAdd and refreshed by
            // updateActiveSchedule.
            return (Boolean)dataGridViewNames.Rows[rowNum].Cells[6].Value;
        }

        /// <summary>
        /// Builds one row from values in column order and returns false on any exception; if
        /// fillListBox has not created columns yet, Rows.Add throws and false is returned.
        /// </summary>
        public bool dataGridViewNamesRowAdd(string cell0, Color statColor, string cell1, string cell2, string cell3, string cell4, string cell5, object objAssociatedWithNewRow, string cellSchedData)
        {
            try
            {
                DataGridViewRow newRow = new DataGridViewRow();
                if (objAssociatedWithNewRow != null)
                { newRow.Tag = objAssociatedWithNewRow; }
                // The On cell starts unchecked, the button shows "Set", and the schedule data
                // fills column 8.
                object[] inputAy = new Object[] { cell0, cell1, cell2, cell3, cell4, cell5, false, "Set", cellSchedData };
                newRow.CreateCells(dataGridViewNames, inputAy);
                int newRowIdx = dataGridViewNames.Rows.Add(newRow);
                dataGridViewNames.Rows[newRowIdx].Cells[0].Style.BackColor = statColor;
                // The cast relies on column 7 being the button column fillListBox creates.
                DataGridViewButtonCell bcell = (DataGridViewButtonCell)dataGridViewNames.Rows[newRowIdx].Cells[7];
                bcell.Style.BackColor = Color.LightGray;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Joins one column's values with splitChar, the reverse of the splitting in fillListBox;
        /// "a" and "b" with ',' give "a,b", an empty grid gives "", and a null cell throws.
        /// </summary>
        public string getListString(char splitChar, int columnIdx0Base)
        {
            string returnString = "";
            if (dataGridViewNames.Rows.Count > 0)
            {
                returnString = dataGridViewNames.Rows[0].Cells[columnIdx0Base].Value.ToString();
                for (int i = 1; i < dataGridViewNames.Rows.Count; i++)
                {
                    returnString += splitChar + dataGridViewNames.Rows[i].Cells[columnIdx0Base].Value.ToString();
                }
            }
            return returnString;
        }

        /// <summary>
        /// One entry per row: the cell of columnIdx0Base, then separator, then the cell of
        /// keyColumnIdx0Base; e.g. "YY~NN" and "g1" with "^" give "YY~NN^g1". The schedule file
        /// is written this way and read back by fillListBox.
        /// </summary>
        public string[] getListStringAy(int columnIdx0Base, int keyColumnIdx0Base, string separator)
        {
            string[] returnAy = new string[dataGridViewNames.Rows.Count];
            for (int i = 0; i < dataGridViewNames.Rows.Count; i++)
            {
                returnAy[i] = dataGridViewNames.Rows[i].Cells[columnIdx0Base].Value.ToString() + separator + dataGridViewNames.Rows[i].Cells[keyColumnIdx0Base].Value.ToString();
            }
            return returnAy;
        }

        /// <summary>
        /// Replicate is left as it is; only Remove and Save follow the row count.
        /// </summary>
        private void enableButtons(bool enable)
        {
            buttonDevRemove.Enabled = enable;
            buttonDevUpdt.Enabled = enable;
        }

        private void dataGridViewNames_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Only clicks on the Set button column open the scheduler.
            if (e.ColumnIndex == 7)
            {
                scheduler fm = new scheduler();
                _thisSchedulerRow = e.RowIndex;
                _thisSchedulerCol = e.ColumnIndex;
                _thisSchedulerCamerName1 = dataGridViewNames.Rows[e.RowIndex].Cells[1].Value.ToString();
                _thisSchedulerCamerName2 = dataGridViewNames.Rows[e.RowIndex].Cells[2].Value.ToString();
                _thisSchedulerSchedule = dataGridViewNames.Rows[e.RowIndex].Cells[8].Value.ToString();
                // The dialog is disposed after it closes, whether or not OK was chosen.
                if (fm.ShowDialog(FormMain._this) == System.Windows.Forms.DialogResult.OK)
                {
                    dataGridViewNames.Rows[e.RowIndex].Cells[8].Value = _thisSchedulerSchedule;
                    updateActiveSchedule(e.RowIndex);
                    // A negative setting means ask the user; Yes stores 1 and No stores 0 so later
                    // edits skip the question, while Cancel leaves it negative so the question
                    // returns.
                    if (scheduler._buttonSchedSaveAndExit_toIniAlso < 0)
                    {
                        DialogResult d = MessageBox.Show("Commit new schedule now (to ini) for future use?", "Schedule", MessageBoxButtons.YesNoCancel);
                        if (d == System.Windows.Forms.DialogResult.Yes)
                        {
                            scheduler._buttonSchedSaveAndExit_toIniAlso = 1;
                        }
                        else if (d == System.Windows.Forms.DialogResult.No)
                        {
                            scheduler._buttonSchedSaveAndExit_toIniAlso = 0;
                        }
                    }
                    // The label's own look is stored only once, so later edits do not overwrite it
                    // with the temporary look.
                    if (mxpbListGrid._labelSchedMsgText == "")
                    {
                        mxpbListGrid._labelSchedMsgText = FormMain._this.labelSchedMsg.Text;
                        mxpbListGrid._labelSchedMsgBackColor = FormMain._this.labelSchedMsg.BackColor;
                        mxpbListGrid._labelSchedMsgFont = FormMain._this.labelSchedMsg.Font;
                    }
                    // When committing, the mappings are saved at once through FormMain's save
                    // handler; otherwise the label only reports that the change is temporary.
                    if (scheduler._buttonSchedSaveAndExit_toIniAlso > 0)
                    {
                        FormMain._this.timerlSchedMsg.Enabled = true;                                             // save our mods to mappings
                        FormMain._this.labelSchedMsg.BackColor = mxpbListGrid._labelSchedTempBackColor;
                        FormMain._this.labelSchedMsg.ForeColor = System.Drawing.Color.DarkGreen;
                        System.Drawing.Font ffList = FormMain._this.labelSchedMsg.Font;
                        FormMain._this.labelSchedMsg.Font = new System.Drawing.Font(ffList.FontFamily, ffList.Size, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
                        FormMain._this.labelSchedMsg.Text = "Schedule committed to \"Mappings\".";
                        FormMain._this.mxpbListGridDevMap_buttonDeviceUpdt_Click(null, null);
                    }
                    else
                    {
                        FormMain._this.labelSchedMsg.BackColor = mxpbListGrid._labelSchedTempBackColor;
                        FormMain._this.labelSchedMsg.ForeColor = System.Drawing.Color.DarkRed;
                        System.Drawing.Font ffList = FormMain._this.labelSchedMsg.Font;
                        FormMain._this.labelSchedMsg.Font = new System.Drawing.Font(ffList.FontFamily, ffList.Size, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
                        FormMain._this.labelSchedMsg.Text = "Schedule not-committed to \"Mappings\".  Changes are currently temporary.";
                        FormMain._this.timerlSchedMsg.Enabled = true;
                    }
                }
                fm.Dispose();
            }

        }

    }

}
