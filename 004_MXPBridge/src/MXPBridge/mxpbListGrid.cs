/*
 * Keeps an in-memory table of camera and device mapping rows, each an mxpbListGridStruct held in
 * dataGridViewNames. fillListBox rebuilds the table from separator-joined column strings and a
 * schedule file. DeviceMethod_Add appends single rows after duplicate checks, and getListString
 * turns one column back into a joined string. Setters and updateActiveSchedule change a row by
 * copying the struct out, editing it and writing it back at the same index. Status and log lines
 * go through FormMain.formMain_UpdateStatus, and the verbose ones are gated by doLog(5).
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using VideoOS.Platform.SDK.Proxy.Status2;
using VideoOS.Platform.SDK.Proxy.Status;
using VideoOS.Platform.Proxy.IoDevice;
using VideoOS.Platform.SDK.Platform;
using VideoOS.Platform.Client;
using SharedFiles;
using MXPBridge.Service;

namespace MXPBridge
{
    public class mxpbListGrid
    {
        /// <summary>
        /// Static, so one set of these values is shared by every instance and by any code reading
        /// them through the class name.
        /// </summary>
        public static int _thisSchedulerRow = 0;
        public static int _thisSchedulerCol = 0;
        public static string _thisSchedulerCamerName1 = "";
        public static string _thisSchedulerCamerName2 = "";
        public static string _thisSchedulerSchedule = "";

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Subtracted from the row count in DeviceMethod_Add's duplicate scan; at 0 every existing
        /// row is checked, and a value of n leaves the last n rows unchecked.
        /// </summary>
        public int _doesNothing = 0;
        public String sampleDeviceTarget = "/dev/csmi0,1";
        public String sampleDeviceTarget2 = "1.2.3.10";
        public String sampleDeviceName = "user friendly description";
        /// <summary>
        /// Header texts; fillListBox overwrites the first six with the headers it is given, while
        /// the On, Schedule and Schedule Data names keep these defaults.
        /// </summary>
        public String _column1Name = "Status";
        public String _column2Name = "Target1";
        public String _column3Name = "Target2";
        public String _column4Name = "Camera Guid";
        public String _column5Name = "Millsec";
        public String _column6Name = "Event";
        public String _column7Name = "On";
        public String _column8Name = "Schedule";
        public String _column9Name = "Schedule Data";
        int _MaxRows = -1;                  // -1 TO INDICATE NO MAX
        /// <summary>
        /// Switches read by DeviceMethod_Add; column 1 compares camera names and column 2 compares
        /// device names, and only a column 1 or column 3 match rejects the new row.
        /// </summary>
        public bool _column1Unique = true;
        public bool _column2Unique = true;
        public bool _column3Unique = false;
        /// <summary>
        /// Rows are structs, so the indexer hands back a copy; every setter reads a row, changes
        /// the copy and writes it back with RemoveAt and Insert, otherwise the change would be
        /// lost.
        /// </summary>
        public List<mxpbListGridStruct> dataGridViewNames = new List<mxpbListGridStruct>();

        //******************************************************************
        public struct mxpbListGridStruct
        {
            /// <summary>
            /// Status text shown in column 0.
            /// </summary>
            public String statStr;  // Used for orig state string.
            public Color statColor; // status color
            /// <summary>
            /// Column 1 text in getDataGridViewRow6Cols and setColumnValue; fields 185 to 188 are
            /// columns 2 to 5 in the same order.
            /// </summary>
            public string cameraStr;
            public string deviceStr;
            public string guidStr;
            public string debounceMillsec;
            public string debounceEventNum;

            /// <summary>
            /// Set from the schedule by updateActiveSchedule or directly through setColumnValue
            /// column 6; a newly added row starts false.
            /// </summary>
            public bool isScheduleRowOn; // row checkbox on
            /// <summary>
            /// Seven day strings joined by '~', Sunday first, where each character covers one half
            /// hour of that day; null when the row was added without schedule data.
            /// </summary>
            public string debounceSchedData;// data for active schedule

            /// <summary>
            /// Optional object carried with the row and returned by GetRow; it stays null unless a
            /// non-null object is passed when adding or through setObjAssociatedWithRow.
            /// </summary>
            public object camItem;
        }

        //******************************************************************
        public mxpbListGrid()
        {
            InitializeComponent();

        }

        //******************************************************************
        private void InitializeComponent()
        {
        }

        //******************************************************************
        private void mxpbListGrid_Load(object sender, EventArgs e)
        {
        }

        //******************************************************************
        public void greyNonEditColumns()
        {
            // Walks every row currently in dataGridViewNames and passes FormMain._CAMMAP_NOEDIT
            // for columns 1 and 3 of each.
            for (int i = 0; i < RowCount; i++)
            {
                setCellColor(i, 1, FormMain._CAMMAP_NOEDIT);
                setCellColor(i, 3, FormMain._CAMMAP_NOEDIT);
            }
        }

        //******************************************************************
        public bool setCellColor(int row, int cell, System.Drawing.Color backColor)
        {
            return false;
        }

        //******************************************************************
        public bool setStatus(int idx, string status, System.Drawing.Color backColor)
        {
            try
            {
                // Only the upper bound is checked; a negative idx makes the list indexer throw
                // ArgumentOutOfRangeException, which the empty catch turns into a false result.
                if (idx < dataGridViewNames.Count)
                {
                    mxpbListGridStruct row = dataGridViewNames[idx];
                    row.statColor = backColor;
                    row.statStr = status;

                    // Removing and then inserting at the same index puts the changed copy back
                    // without shifting any other row.
                    dataGridViewNames.RemoveAt(idx);
                    dataGridViewNames.Insert(idx, row);

                    return true;
                }
            }
            catch (Exception) { }
            return false;
        }

        //******************************************************************
        public bool setObjAssociatedWithRow(int idx, object objAssociatedWithRow)
        {
            try
            {
                if (idx < dataGridViewNames.Count)
                {
                    mxpbListGridStruct row = dataGridViewNames[idx];
                    row.camItem = objAssociatedWithRow;

                    dataGridViewNames.RemoveAt(idx);
                    dataGridViewNames.Insert(idx, row);

                    return true;
                }
            }
            catch (Exception) { }
            return false;
        }

        //******************************************************************
        public bool setColumnValue(int idx, int colIdx, string newValue)
        {
            try
            {
                if (idx < dataGridViewNames.Count)
                {
                    mxpbListGridStruct row = dataGridViewNames[idx];

                    // Column indexes match getDataGridViewRow6Cols: 0 status, 1 camera, 2 device,
                    // 3 guid, 4 debounce milliseconds, 5 event number, 6 schedule flag, 8 schedule
                    // data. Any other colIdx, including 7, leaves the row unchanged but still
                    // returns true.
                    switch (colIdx)
                    {
                        case 0: row.statStr = newValue; break;
                        case 1: row.cameraStr = newValue; break;
                        case 2: row.deviceStr = newValue; break;
                        case 3: row.guidStr = newValue; break;
                        case 4: row.debounceMillsec = newValue; break;
                        case 5: row.debounceEventNum = newValue; break;
                        case 6:
                            bool isScheduleRowOn;
                            // bool.TryParse ignores case and surrounding white space, so "false"
                            // or " False " turns the flag off. Text such as "yes" or "1" fails to
                            // parse, is logged, and turns the flag on.
                            if (bool.TryParse(newValue, out isScheduleRowOn))
                            {
                                row.isScheduleRowOn = isScheduleRowOn;
                            }
                            else
                            {
                                FormMain.formMain_UpdateStatus(3, "Warning, setColumnValue(" + idx + ", " + colIdx + ", " + newValue + ") invalid: Defaulted to isScheduleRowOn = true;");
                                row.isScheduleRowOn = true;
                            }
                            break;
                        case 8: row.debounceSchedData = newValue; break;
                    }

                    dataGridViewNames.RemoveAt(idx);
                    dataGridViewNames.Insert(idx, row);

                    return true;
                }
            }
            catch (Exception ex)
            {
                FormMain.formMain_UpdateStatus(3, "Exception Setting Grid column value: " + ex.Message + Environment.NewLine);
            }
            return false;
        }

        //******************************************************************
        public bool getColumnValue(int idx, int colIdx, out string returnValue)
        {
            // Preset so a false result, or a column other than 0 to 5 (which still returns true),
            // yields "?".
            returnValue = "?";
            try
            {
                if (idx < dataGridViewNames.Count)
                {
                    mxpbListGridStruct row = dataGridViewNames[idx];
                    switch (colIdx)
                    {
                        case 0: returnValue = row.statStr; break;
                        case 1: returnValue = row.cameraStr; break;
                        case 2: returnValue = row.deviceStr; break;
                        case 3: returnValue = row.guidStr; break;
                        case 4: returnValue = row.debounceMillsec; break;
                        case 5: returnValue = row.debounceEventNum; break;
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                FormMain.formMain_UpdateStatus(3, "Exception Getting Grid column value: " + ex.Message + Environment.NewLine);
            }

            return false;
        }


        //******************************************************************
        public void DeviceMethod_Add(string status, System.Drawing.Color statColor, string cameraName, string deviceName, string guidString, string debounceMillSec, string debounceEventNum, object objAssociatedWithRow)
        {
            // Delegates with null schedule data, so the new row's debounceSchedData is null and
            // updateActiveSchedule skips it.
            DeviceMethod_Add(status, statColor, cameraName, deviceName, guidString, debounceMillSec, debounceEventNum, objAssociatedWithRow, null);
        }

        //******************************************************************
        public void DeviceMethod_Add(string status, System.Drawing.Color statColor, string cameraName, string deviceName, string guidString, string debounceMillSec, string debounceEventNum, object objAssociatedWithRow, string cellSchedData)
        {
            try
            {
                // An empty string sorts before any other, so an empty camera name together with an
                // empty device name ends the add with no message; a null name throws and is
                // swallowed by the catch below.
                if (cameraName.CompareTo("!") < 0 && deviceName.CompareTo("!") < 0)
                {
                    return;
                }

                // A row whose guid string is empty is also refused silently.
                if (guidString.CompareTo("!") < 0)
                {
                    return;
                }

                #region check for already in list. return if is already in list.
                // Each existing row is compared with the new one; a rejecting match logs a status
                // line and returns before anything is added.
                for (int i = 0; i < dataGridViewNames.Count - _doesNothing; i++)
                {
                    mxpbListGridStruct row = dataGridViewNames[i];
                    string cam = row.cameraStr;
                    string dev = row.deviceStr;
                    string guid = row.guidStr;

                    // Column 1 uniqueness compares the camera name of existing rows with the new
                    // one, case-insensitively, and rejects the add.
                    if (_column1Unique && cam.ToUpper().Equals(cameraName.ToUpper()))
                    {
                        FormMain.formMain_UpdateStatus(3, "Device already in list.  Re-enter field 1" + Environment.NewLine);
                        return;
                    }
                    // A column 2 duplicate only logs a warning; the scan goes on, and the row is
                    // still added unless another check returns.
                    if (_column2Unique && dev.ToUpper().Equals(deviceName.ToUpper()))
                    {
                        FormMain.formMain_UpdateStatus(3, "Milestone camera '" + dev + "' already in list.  Note - Duplicate Camera Name" + Environment.NewLine);
                    }
                    // Off by default; when on, compares the guid of existing rows with the new one.
                    if (_column3Unique && guid.ToUpper().Equals(guidString.ToUpper()))
                    {
                        FormMain.formMain_UpdateStatus(3, "Description already in list.  Re-enter field 3" + Environment.NewLine);
                        return;
                    }
                }
                #endregion

                if(doLog(5))
                { 
                    FormMain.formMain_UpdateStatus(3, " C.GridAddRow...: cam(" + cameraName + ") dev(" + deviceName + ")" + Environment.NewLine);
                }
                // The row is appended at the end with the schedule data passed in, which may be
                // null.
                dataGridViewNamesRowAdd(status, statColor, cameraName, deviceName, guidString, debounceMillSec, debounceEventNum, objAssociatedWithRow, cellSchedData);

                enableButtons(true);
            }
            catch (NullReferenceException) { }
            catch (Exception) { }

        }

        //******************************************************************
        public int RowCount
        {
            get
            {
                return dataGridViewNames.Count;
            }
        }

        //******************************************************************
        public bool GetRow(int row, ref string col0, ref Color col0Color, ref string col1, ref string col2, ref string col3, ref string col4, ref string col5, ref bool colBool6, ref object objAssociatedWithRow)
        {
            // Rejects a row at or past the end; each value is then read through
            // getDataGridViewRow6Cols, so columns come back in the same 0 to 6 order that
            // setColumnValue uses.
            if (dataGridViewNames.Count <= row)
            {
                return false;
            }

            col0 = getDataGridViewRow6Cols(row, 0);
            col0Color = getDataGridViewColorRowCol(row);
            col1 = getDataGridViewRow6Cols(row, 1);
            col2 = getDataGridViewRow6Cols(row, 2);
            col3 = getDataGridViewRow6Cols(row, 3);
            col4 = getDataGridViewRow6Cols(row, 4);
            col5 = getDataGridViewRow6Cols(row, 5);
            // Column 6 arrives as the text of the stored bool ("True" or "False") and is parsed
            // into colBool6; text that fails to parse falls back to true, as in setColumnValue.
            string col6 = getDataGridViewRow6Cols(row, 6);
            if (!bool.TryParse(col6, out colBool6))
            {
                colBool6 = true;
            }
            objAssociatedWithRow = dataGridViewNames[row].camItem;
            return true;
        }

        //******************************************************************
        private void buttonDeviceUpdt_Click(object sender, EventArgs e)
        {
        }


        //******************************************************************
        private void buttonDevCopy_Click(object sender, EventArgs e)
        {
        }

        //******************************************************************
        private void buttonDeviceRemove_Click(object sender, EventArgs e)
        {
        }

        //******************************************************************
        private void buttonDevReplicate_Click(object sender, EventArgs e)
        {
        }

        //******************************************************************
        private string[] strAyWithDefault(string[] incommingAy, int arrayLenDesired, string cellDefault)
        {
            // An input that already has the wanted length is returned unchanged, so its empty
            // entries are kept rather than replaced by the default.
            if (incommingAy.Length == arrayLenDesired)
            {
                return incommingAy; // returns ay of right len
            }

            // resize chars per cell
            string[] returnAy = new string[arrayLenDesired];
            // Pads or truncates: for ["500", ""] with length 3 and default "250", cell 0 keeps
            // "500", cell 1 is empty so it sorts before "!" and takes "250", and cell 2 lies past
            // the input and takes "250".
            for (int cellIdx = 0; cellIdx < returnAy.Length; cellIdx++)
            {
                if (cellIdx < incommingAy.Length)
                {
                    returnAy[cellIdx] = (incommingAy[cellIdx] != null && incommingAy[cellIdx].CompareTo("!") > 0) ? incommingAy[cellIdx] : cellDefault;
                }
                else
                {
                    // else it is a defualt value.
                    returnAy[cellIdx] = cellDefault; // set it to default
                }
            }
            return returnAy;
        }

        //******************************************************************
        public int fillListBox(string statusHdr, string statusStr, System.Drawing.Color statColor, string cameraHdr, string cameraStr, string deviceHdr, string deviceStr, string guidHdr, string guidStr, string debounceMillsecHdr, string debounceMillsecStr, string DBMillSecDflt, string debounceEventNumHdr, string debounceEventNumStr, string DBEventNumDflt, char splitChar, string readOnlyMap)
        {
            int rtn = 0;
            // Records how far the method got, so the exception message names the failing step, for
            // example "34.i=2.len=5" for row 2 with five schedule lines.
            string procStep = "00";
            try
            {
                FormMain.formMain_UpdateStatus(3, "fill.b4: fillListBox(" + deviceStr + ")" + Environment.NewLine);
                if (readOnlyMap.Length < 6)
                {
                    readOnlyMap = "110100";
                }

                // The six header arguments replace the first six column names before any rows are
                // built.
                _column1Name = statusHdr;
                _column2Name = cameraHdr;
                _column3Name = deviceHdr;
                _column4Name = guidHdr;
                _column5Name = debounceMillsecHdr;
                _column6Name = debounceEventNumHdr;

                // The table is emptied first, so an empty cameraStr leaves it empty and the method
                // returns 0.
                dataGridViewNames.Clear();
                FormMain.formMain_UpdateStatus(3, "fill.b4(" + cameraStr.Length + " > 0)?" + (cameraStr.Length > 0) + ".: fillListBox(" + deviceStr + ")" + Environment.NewLine);
                if (cameraStr.Length > 0)
                {
                    string[] cameraAy = cameraStr.Split(splitChar);
                    string[] deviceAy = deviceStr.Split(splitChar);
                    string[] guidAy = guidStr.Split(splitChar);

                    int camLen = cameraAy.Length;
                    int devLen = deviceAy.Length;
                    int guidLen = guidAy.Length;

                    // The row count is the longest of the three splits: cameras "A|B|C", devices
                    // "x|y" and guids "g1|g2|g3" split on '|' give rowCount 3, and the third row
                    // gets device "?".
                    int rowCount = (camLen > guidLen) ? camLen : guidLen;
                    rowCount = (devLen > rowCount) ? devLen : rowCount;

                    // convert car separated string into an array
                    string[] debounceMillsecAy = strAyWithDefault(debounceMillsecStr.Split(splitChar), rowCount, DBMillSecDflt);
                    // Both debounce columns are padded or cut to rowCount, so any i below rowCount
                    // stays inside them.
                    string[] debounceEventNumAy = strAyWithDefault(debounceEventNumStr.Split(splitChar), rowCount, DBEventNumDflt);

                    // get shedule ay data. it is organized by row. 
                    if (!System.IO.File.Exists(FormMain._this._ini.INI_SCHEDULE_DEFAULT_NAME))
                    {
                        // A missing schedule file is first written with default content for
                        // rowCount rows, so the read below finds a file.
                        FormMain._this.saveDefualtScheduleFile(rowCount, FormMain._this._ini.INI_SCHEDULE_DEFAULT_NAME);
                    }
                    // Each line read is later split on FormMain._guidSeparator into schedule data
                    // followed by the guid it belongs to; line i is expected to belong to row i.
                    string[] cellSchedData = iniFileMX.fileToAy(300, FormMain._this._ini.INI_SCHEDULE_DEFAULT_NAME);

                    FormMain.formMain_UpdateStatus(3, "fill.x1: for (int i = 0; i < " + rowCount + "; i++)" + Environment.NewLine);
                    procStep = "30";
                    if (rowCount > 0)
                    {
                        FormMain.formMain_UpdateStatus(3, "fill.x2: for (int i = 0; i < " + rowCount + "; i++)" + Environment.NewLine);
                        for (int i = 0; i < rowCount; i++)
                        {
                            procStep = "31";
                            string cam = (i < camLen) ? cameraAy[i] : "?";
                            procStep = "32";
                            string dev = (i < devLen) ? deviceAy[i] : "?";
                            procStep = "33";
                            FormMain.formMain_UpdateStatus(3, "fill.justRead: cam0(" + cam + ") dev0(" + dev + ")" + Environment.NewLine);
                            // A row whose camera and device names are equal gets its status text
                            // in upper case.
                            string stat = cam.Equals(dev) ? statusStr.ToUpper() : statusStr;
                            procStep = "34.i=" + i + ".len=" + cellSchedData.Length;
                            string guid = (i < guidLen) ? guidAy[i] : "?";
                            // Both debounce values use the guid count as their bound, so rows past
                            // the last guid get "?" even though the padded arrays reach rowCount.
                            string dbMillsec = (i < guidLen) ? debounceMillsecAy[i] : "?";
                            string dbEventNum = (i < guidLen) ? debounceEventNumAy[i] : "?";
                            procStep = "37.i=" + i + ".len=" + cellSchedData.Length;
                            // Starts from the schedule line with this row's index, or from a
                            // default entry with an empty guid when the file has fewer lines than
                            // rows.
                            string[] schedGuid = (i < cellSchedData.Length) ? cellSchedData[i].Split(FormMain._guidSeparator) : new string[] { iniFileMX._DEVMAPCOLDBSCHD_rowDflt, "" };
                            int schedRowIdx = -1;
                            procStep = "38";
                            while (schedGuid.Length > 1 && schedGuid[1] != guid && schedGuid[1] != FormMain._defualtGuid && (schedRowIdx + 1) < cellSchedData.Length)
                            {
                                schedGuid = cellSchedData[++schedRowIdx].Split(FormMain._guidSeparator);
                            }
                            procStep = "40";
                            // Neither this row's guid nor the default guid was found, so the row
                            // falls back to its own line, or to the default data, and two mismatch
                            // warnings are logged.
                            if (schedGuid.Length > 1 && schedGuid[1] != guid && schedGuid[1] != FormMain._defualtGuid)
                            {
                                procStep = "41";
                                schedGuid = (i < cellSchedData.Length) ? cellSchedData[i].Split(FormMain._guidSeparator) : new string[] { iniFileMX._DEVMAPCOLDBSCHD_rowDflt };
                                FormMain.formMain_UpdateStatus(3, "Warning, ini / schedule mismatch: (Contact your software provider for support)");
                                FormMain.formMain_UpdateStatus(3, "Warning, ini / schedule mismatch: " + (schedGuid.Length > 1 ? schedGuid[1] : "Len<2") + " != " + guid);
                            }
                            else
                            {
                                // schedRowIdx stays -1 when line i already matched, so the rematch
                                // note appears only after a scan found a different line.
                                if (schedRowIdx >= 0)
                                {
                                    FormMain.formMain_UpdateStatus(3, "Note, ini / schedule rematched okay. AdjustedScheduleRow(" + schedRowIdx.ToString() + " : " + (schedGuid.Length > 1 ? schedGuid[1] : "Len<2") + ")");
                                }
                            }
                            // Only the data part before the separator is kept; rows past the last
                            // guid get "?".
                            string schedData = (i < guidLen) ? schedGuid[0] : "?";
                            procStep = "42";
                            if (doLog(5))
                            {
                                FormMain.formMain_UpdateStatus(3, " B.GridAddRow...: cam(" + cam + ") dev(" + dev + ")" + Environment.NewLine);
                            }
                            // Names starting with this literal prefix get one extra status line;
                            // the row is added the same way either way.
                            if (cam.StartsWith("Samsung") || dev.StartsWith("Samsung"))
                            {
                                FormMain.formMain_UpdateStatus(3, "fill.b4: cam0(" + cam + ") dev0(" + dev + ")" + Environment.NewLine);
                            }
                            procStep = "45";
                            dataGridViewNamesRowAdd(stat, statColor, cam, dev, guid, dbMillsec, dbEventNum, null, schedData);
                            // Counts rows actually added, so after an exception the return value
                            // still tells how many rows made it in.
                            rtn++;
                            procStep = "49";
                        }
                        procStep = "50";
                    }
                    procStep = "60";
                }
            }
            catch (Exception exc)
            {
                FormMain.formMain_UpdateStatus(3, "fillListBox Exception(at:" + procStep + "): " + exc.Message + Environment.NewLine);
            }
            return rtn;
        }

        //******************************************************************
        public void updateActiveSchedule(int rowIdx)
        {
            try
            {
                for (int i = 0; i < dataGridViewNames.Count; i++)
                {
                    // A negative rowIdx refreshes every row; any other value refreshes only the
                    // row at that index.
                    if (rowIdx < 0 || rowIdx == i)
                    {
                        mxpbListGridStruct row = dataGridViewNames[i];
                        // Rows without schedule data, such as those added through the short
                        // DeviceMethod_Add overload, keep their current flag.
                        if (string.IsNullOrEmpty(row.debounceSchedData))
                        {
                            continue;
                        }

                        string daySchedData = "";
                        DateTime now = DateTime.Now;
                        // Indexes 0 to 6 follow DayOfWeek order from Sunday, so the data must hold
                        // at least seven '~'-separated parts.
                        string[] schedByDayAy = row.debounceSchedData.Split('~');
                        switch (now.DayOfWeek)
                        {
                            case DayOfWeek.Sunday: daySchedData = schedByDayAy[0]; break;
                            case DayOfWeek.Monday: daySchedData = schedByDayAy[1]; break;
                            case DayOfWeek.Tuesday: daySchedData = schedByDayAy[2]; break;
                            case DayOfWeek.Wednesday: daySchedData = schedByDayAy[3]; break;
                            case DayOfWeek.Thursday: daySchedData = schedByDayAy[4]; break;
                            case DayOfWeek.Friday: daySchedData = schedByDayAy[5]; break;
                            case DayOfWeek.Saturday: daySchedData = schedByDayAy[6]; break;
                        }
                        int cellOfday = 0;
                        // Seconds are ignored. At 14:45 the minutes since midnight are 885, and
                        // floor(885 / 30) is 29, so character 29 of today's string decides; slots
                        // run from 0 to 47.
                        double minutesSinceMidnight = now.TimeOfDay.Minutes + (now.TimeOfDay.Hours * 60);
                        cellOfday = (int)System.Math.Floor(minutesSinceMidnight / 30);
                        // Only 'Y' or 'y' turns the row on; any other character turns it off.
                        row.isScheduleRowOn = (daySchedData.Substring(cellOfday, 1).ToUpper() == "Y");

                        dataGridViewNames.RemoveAt(i);
                        dataGridViewNames.Insert(i, row);
                    }
                }
            }
            catch (Exception exc)
            {
                // Too few day parts or a short day string throws inside the loop, which stops it,
                // so rows after the failing one keep their previous flag.
                FormMain.formMain_UpdateStatus(3, "Exception in updateActiveSchedule(" + rowIdx + "): " + exc.Message);
            }
        }
        public bool isScheduleRowOn(int rowNum)
        {
            // Returns the flag last set by updateActiveSchedule or setColumnValue; nothing here
            // catches the exception a rowNum outside the list raises.
            return dataGridViewNames[rowNum].isScheduleRowOn;
        }

        //******************************************************************
        public bool dataGridViewNamesRowAdd(string cell0, System.Drawing.Color statColor, string cell1, string cell2, string cell3, string cell4, string cell5, object objAssociatedWithNewRow, string cellSchedData)
        {
            try
            {
                mxpbListGridStruct row = new mxpbListGridStruct();

                // A new struct starts with camItem null and isScheduleRowOn false, and only a
                // non-null object is stored.
                if (objAssociatedWithNewRow != null)
                {
                    row.camItem = objAssociatedWithNewRow;
                }

                row.statStr = cell0;
                row.cameraStr = cell1;
                row.deviceStr = cell2;
                if (doLog(5))
                    FormMain.formMain_UpdateStatus(3, " A.GridAddRow...: cam(" + row.cameraStr + ") dev(" + row.deviceStr + ")" + Environment.NewLine);
                row.guidStr = cell3;
                row.debounceMillsec = cell4;
                row.debounceEventNum = cell5;

                row.debounceSchedData = cellSchedData;

                row.statColor = statColor;

                // Rows are appended, so the n-th call fills index n-1, and rows from fillListBox
                // keep the order of its input strings.
                dataGridViewNames.Add(row);

            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        //******************************************************************
        public string getListString(char splitChar, int columnIdx0Base)
        {
            // Joins one column over all rows: cameras A, B, C with '|' give "A|B|C". An empty
            // table gives "", and a column outside 0 to 6 gives "?" for every row.
            string rtnString = "";
            if (dataGridViewNames.Count > 0)
            {
                rtnString = getDataGridViewRow6Cols(0, columnIdx0Base);
                for (int i = 1; i < dataGridViewNames.Count; i++)
                {
                    rtnString += splitChar + getDataGridViewRow6Cols(i, columnIdx0Base);
                }

            }
            return rtnString;
        }

        //******************************************************************
        private string getDataGridViewRow6Cols(int rowIdx0Base, int columnIdx0Base)
        {
            // Out-of-range rows, and columns other than 0 to 6, return "?" instead of throwing.
            if (rowIdx0Base < 0 || rowIdx0Base >= dataGridViewNames.Count)
            {
                return "?";
            }
            switch (columnIdx0Base)
            {
                case 0: return dataGridViewNames[rowIdx0Base].statStr;
                case 1: return dataGridViewNames[rowIdx0Base].cameraStr;
                case 2: return dataGridViewNames[rowIdx0Base].deviceStr;
                case 3: return dataGridViewNames[rowIdx0Base].guidStr;
                case 4: return dataGridViewNames[rowIdx0Base].debounceMillsec;
                case 5: return dataGridViewNames[rowIdx0Base].debounceEventNum;
                case 6:
                    // The bool is returned as "True" or "False", the text that GetRow and
                    // setColumnValue parse back.
                    bool returnVal = dataGridViewNames[rowIdx0Base].isScheduleRowOn;
                    return returnVal.ToString();
                default: return "?";
            }
        }

        //******************************************************************
        private Color getDataGridViewColorRowCol(int rowIdx0Base)
        {
            if (rowIdx0Base < 0 || rowIdx0Base >= dataGridViewNames.Count)
            {
                // DodgerBlue is the fallback for a row index outside the list.
                return Color.DodgerBlue;
            }
            return dataGridViewNames[rowIdx0Base].statColor;
        }

        //******************************************************************
        private void enableButtons(bool enable)
        {
        }

        //******************************************************************
        public static bool doLog(int serviceLogLevelForThisMsg) //works if true -and- want to log this level.
        { // this = the msg to log or not.
            // Delegates to the service's Program.doLog, so grid logging follows the same level
            // setting as the service.
            return MXPBridge.Service.Program.doLog(serviceLogLevelForThisMsg);
        }
    }
}
