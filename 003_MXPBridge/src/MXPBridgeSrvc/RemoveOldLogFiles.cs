using System;
using System.IO;

namespace MXPBridgeSrvc
{
    class RemoveOldLogFiles
    {
        public const string _AppendTextok = "AppendText(ok)";
        public const bool _xtraWinLog = false;

        /// <summary>
        /// Appends one entry to today's dated log file, opening and closing the file on every call.
        /// When srvrLogDaysReady is false, nothing is written and false is returned. Returns true
        /// only when the entry was written.
        /// </summary>
        public static bool AppTechLOGFILE(bool addTimeStamp, string source, string message, string brandName,
            bool srvrLogDaysReady, string thisBaseDir, string logFileNameOnly, int srvcLogDays)
        {
            if ((logTested < 5)) logTested++;

            // A new lock object per call, so this lock does not serialise concurrent callers.
            object theLock = new object();
            StreamWriter _logSW = null;
            string srcPlusMsg = "";
            if (source != null) srcPlusMsg = source + ":  ";
            try
            {
                lock (theLock)
                {
                    //before getting the time stamp,use log rotation to remove old logs
                    if (_logSW == null)
                    {
                        if (srvrLogDaysReady)
                        {
                            string errorMessage = "no error";
                            // Opened first so that _LogFileName holds today's dated name before
                            // the rotation check compares it with the previous name.
                            _logSW = openStreamWriterForLog(thisBaseDir, logFileNameOnly, true, ref errorMessage);
                            string silentErrorMsg = "";
                            // Old files are deleted only when the dated name has changed since the
                            // last call, that is on the first call and after midnight.
                            int srvrLogFilesRemoved = removeOldLogFiles(ref _currentLogFileName, logFileNameOnly, srvcLogDays, ref silentErrorMsg, _logSW, ref _logNameChanged);
                            if (_logNameChanged) _UpdateStat_outputMilestoneEvCtrls_Needed = true;

                            if (_logSW != null)
                            {
                                // Closed and reopened after deletion so the entry is written to a
                                // freshly opened file.
                                _logSW.Close();
                                _logSW = null;
                            }
                            //the old log file is history at this point

                            //write to the new log file on the first entrance to this function
                            _logSW = openStreamWriterForLog(thisBaseDir, logFileNameOnly, true, ref errorMessage);
                            if (_logSW != null)
                            {
                                if (silentErrorMsg != null && silentErrorMsg.Length > 0)
                                {
                                    DateTime srvTime = DateTime.Now;
                                    // The open routine's success text contains AppendText(ok);
                                    // only other messages go to the Windows event log.
                                    if (!silentErrorMsg.Contains(_AppendTextok))
                                        System.Diagnostics.EventLog.WriteEntry("MX:LogError", "openStreamWriterForLog " + silentErrorMsg, System.Diagnostics.EventLogEntryType.Warning);
                                    _logSW.Write(srvTime.ToShortDateString() + ":" + srvTime.ToLongTimeString() + ":  " + silentErrorMsg);
                                }
                                else if (srvrLogFilesRemoved > 0)
                                {
                                    DateTime srvTime = DateTime.Now;
                                    _logSW.Write(srvTime.ToShortDateString() + ":" + srvTime.ToLongTimeString() + ":  logfilesDeleted=" + srvrLogFilesRemoved.ToString());
                                }
                                // The status display is refreshed only after the control settings
                                // are known; otherwise the Needed flag stays set for later.
                                if (_logNameChanged && (_milestoneEventControls_Text != _milestoneEventControls_Unknown))
                                {
#if !PANRSERV
                                    MXPBridge.FormMain.UpdateStat_outputMilestoneEvCtrls();
#endif
                                    _UpdateStat_outputMilestoneEvCtrls_Needed = false;
                                }
                            }
                        }
                    }

                    if (_logSW != null)
                    {
                        if (addTimeStamp)
                        {
                            DateTime srvTime = DateTime.Now;
                            _logSW.Write(srvTime.ToShortDateString() + ":" + srvTime.ToLongTimeString() + ":  " + srcPlusMsg + message);
                        }
                        else _logSW.Write(srcPlusMsg + message);
                        // Closing after each write flushes the entry and releases the file for
                        // other writers.
                        _logSW.Close();
                        _logSW = null;
                        return true;
                    }
                }
                return false;
            }
            catch (Exception anException)
            {
                System.Diagnostics.EventLog.WriteEntry("MX:LogError", "openStreamWriterForLog " + ((_logSW == null) ? "==" : "!=") + " null", System.Diagnostics.EventLogEntryType.Error);
                if (_logSW != null)
                {
                    _logSW.Close();
                    _logSW = null;
                }
                System.Diagnostics.EventLog.WriteEntry("MX:LogError", "[" + anException.Message + "]:" + srcPlusMsg + message, System.Diagnostics.EventLogEntryType.Error);
                return false;
            }
        }



        /// <summary>
        /// Compares the stored name with _LogFileName, then stores the new one, so a run of calls
        /// on one day triggers the cleanup only once.
        /// </summary>
        public static int removeOldLogFiles(ref string currentLogFileName, string logFileNameOnly, int srvrLogDaysToKeep, ref string errorMsg, StreamWriter _logSW, ref bool logNameChanged)
        {
            DateTime todaysDate = DateTime.Now;
            int srvrLogFilesRemoved = 0;
            errorMsg = "";
            logNameChanged = currentLogFileName.Equals(_LogFileName) ? false : true;
            if ((_LogFileDir != null) && (_LogFileName != null))
            {
                {
                    if (logNameChanged)
                        srvrLogFilesRemoved = removeOldLogFilesHelper(logFileNameOnly, srvrLogDaysToKeep, ref errorMsg, _logSW);
                }
            }

            currentLogFileName = _LogFileName;
            return srvrLogFilesRemoved;
        }
        /// <summary>
        /// Deletes files matching name*extension whose dated suffix is older than srvrLogDaysToKeep
        /// days before today. Stops at the first failure and reports it through errorMsg.
        /// </summary>
        public static int removeOldLogFilesHelper(string logFileNameOnly, int srvrLogDaysToKeep, ref string errorMsg, StreamWriter _logSW)
        {
            int srvrLogFilesRemoved = 0;
            errorMsg = "";

            string refFileName = "";
            string refFileExtention = "";
            parseFileNameAndExtension(logFileNameOnly, ref refFileName, ref refFileExtention);

            DirectoryInfo removeOldLogFilesDirInfo = new DirectoryInfo(_LogFileDir);
            // The wildcard also matches names without a date; the length check below skips those.
            FileInfo[] logFilesInfoAy = removeOldLogFilesDirInfo.GetFiles((refFileName + "*" + refFileExtention).Trim());

            // Sentinel values that show in the error text when the date was never parsed.
            int Ry = 1234567;
            int Rm = 1234567;
            int Rd = 1234567;
            foreach (FileInfo fileInfo in logFilesInfoAy)
            {
                try
                {
                    DateTime systemUpTimeAndDate = DateTime.Now;
                    DateTime LastAccessTime = fileInfo.LastAccessTime;
                    DateTime LastAccessTimeUtc = fileInfo.LastAccessTimeUtc;
                    TimeSpan utcDiff = LastAccessTime.Subtract(LastAccessTimeUtc);
                    // Only names of the form base-YYYY-MM-DD.ext with a four-character extension
                    // such as .log are considered, since the sample length is base plus 15.
                    if (fileInfo.Name.Length == (refFileName.Length + "-2015-05-21.log".Length))
                    {
                        string refDateString = fileInfo.Name.Substring(refFileName.Length + 1, 10);
                        // A leading 1 is prepended, then removed, so the parse works the same for
                        // zero-padded parts. "2015" becomes 12015 - 10000 = 2015; "05" becomes 105
                        // - 100 = 5. An unparsable part gives 0, and such a file is kept.
                        Ry = strToInt("1" + refDateString.Substring(0, 4), 10000) - 10000;
                        Rm = strToInt("1" + refDateString.Substring(5, 2), 100) - 100;
                        Rd = strToInt("1" + refDateString.Substring(8, 2), 100) - 100;
                        DateTime refDate = (Ry > 0 && Rm > 0 && Rd > 0) ? new DateTime(Ry, Rm, Rd) : DateTime.MaxValue;
                        DateTime today = DateTime.Now;
                        today = new DateTime(today.Year, today.Month, today.Day);
                        // With 7 days kept and today the 21st, files dated on or before the 13th
                        // are removed; the 14th is kept.
                        bool removeIt = ((refDate)) < today.AddDays(-(srvrLogDaysToKeep));
                        if (removeIt)
                        {
                            System.IO.File.Delete(fileInfo.FullName);
                            srvrLogFilesRemoved++;
                        }
                    }
                }
                catch (Exception ee)
                {
                    errorMsg = "Exception[" +
                        "src=" + logFileNameOnly + ": " +
                        "" + fileInfo.Name + "(" + fileInfo.Name.Length + "): " +
                        "ref=" + refFileName + "(" + refFileName.Length + "): " +
                        "" + fileInfo.ToString() + ": " +
                        "" + Ry.ToString() + "-" + Rm.ToString() + "-" + Rd.ToString() + "" +
                        "] removeOldLogFiles: " + ee.Message;
                    // One bad file ends the scan, so later files wait until the next rotation.
                    break;
                }
            }
            return srvrLogFilesRemoved;
        }

        public static string _milestoneEventControls_Unknown = "control settings unknown";
        public static string _milestoneEventControls_Text = _milestoneEventControls_Unknown;
        public static bool _UpdateStat_outputMilestoneEvCtrls_Needed = false;
        public static String _currentLogFileName = "";
        public static bool _logNameChanged = false;

        /// <summary>
        /// Sets _LogFileName to the dated name as a side effect, which the rotation check relies
        /// on. Returns null on any failure; errorMessage then holds the last step reached.
        /// </summary>
        public static StreamWriter openStreamWriterForLog(string possibleDir, string logFileNameOnly, bool addDateTimeToFileName, ref string errorMessage)
        {
            if (addDateTimeToFileName)
            {
                _LogFileName = addtimeStampToFileName(logFileNameOnly);
                errorMessage = _LogFileName;
            }
            StreamWriter _logSW = null;
            try
            {
                // Falls back to the process working directory when the given folder is missing or
                // null.
                if (possibleDir == null || !System.IO.Directory.Exists(possibleDir)) possibleDir = System.IO.Directory.GetCurrentDirectory();
                if (!possibleDir.EndsWith("\\")) possibleDir = possibleDir + "\\";
                string logDirAndFilename = possibleDir + _LogFileName;
                errorMessage = "logDirAndFilename(" + logDirAndFilename + ")";
                {
                    errorMessage = "logDirAndFilename(" + logDirAndFilename + ") AppendText(attempting...)";
                    if (System.IO.File.Exists(logDirAndFilename))
                        _logSW = System.IO.File.AppendText(logDirAndFilename);
                    else    //because append code is not fail-safe, use create to make sure that it works
                        _logSW = System.IO.File.CreateText(logDirAndFilename);
                    errorMessage = "logDirAndFilename(" + logDirAndFilename + ") AppendText(ok)";
                    // Recorded only after a successful open, so cleanup never targets a folder
                    // that failed.
                    _LogFileDir = possibleDir;
                }
            }
            catch (System.UnauthorizedAccessException) { return null; }
            catch (System.ArgumentNullException) { return null; }
            catch (System.ArgumentException) { return null; }
            catch (System.IO.PathTooLongException) { return null; }
            catch (System.IO.DirectoryNotFoundException) { return null; }
            catch (System.NotSupportedException) { return null; }
            catch (System.Exception) { return null; }
            return _logSW;
        }


        /// <summary>
        /// Inserts today's date before the extension: "mx.log" on 21 May 2015 gives
        /// "mx-2015-05-21.log". Adding 10000 or 100 and dropping the first digit zero-pads; the
        /// month 5 becomes "105", then "05".
        /// </summary>
        public static string addtimeStampToFileName(string logFileNameOnly)
        {
            string fileName = "";
            string fileExtenstion = "";
            parseFileNameAndExtension(logFileNameOnly, ref fileName, ref fileExtenstion);
            DateTime today = DateTime.Now;
            int intYY = (10000 + today.Year);
            string YY = intYY.ToString().Substring(1, 4);
            int intMM = (100 + today.Month);
            string MM = intMM.ToString().Substring(1, 2);
            int intDD = (100 + today.Day);
            string DD = intDD.ToString().Substring(1, 2);
            string newLogFileName = fileName + "-" + YY + "-" + MM + "-" + DD + fileExtenstion;
            return newLogFileName;
        }
        public static bool _WinLog_LognameOnce = true;

        /// <summary>
        /// Returns 1 for name.ext, 2 for a leading-dot name such as ".log" (kept whole with .log
        /// added), and 3 for no dot or a lone dot, which falls back to mxpb.log.
        /// </summary>
        public static int parseFileNameAndExtension(string logFileNameOnly, ref string fileName, ref string fileExtenstion)
        {
            int returnCode;
            int lastOfDot = logFileNameOnly.LastIndexOf('.');
            if (lastOfDot > 0)
            {
                fileName = logFileNameOnly.Substring(0, lastOfDot);
                fileExtenstion = logFileNameOnly.Substring(lastOfDot);
                returnCode = 1;
            }
            else if ((lastOfDot == 0) && (logFileNameOnly.Length > 1))
            {
                fileName = logFileNameOnly.Substring(lastOfDot);
                fileExtenstion = ".log";
                returnCode = 2;
            }
            else
            {
                fileName = "mxpb";
                fileExtenstion = ".log";
                returnCode = 3;
            }
            return returnCode;
        }

        public static int strToInt(string numStr, int defaultInt)
        {
            int numInt;
            if (int.TryParse(numStr, out numInt)) return numInt; // Yes!
            return defaultInt;  // No...
        }

        public static string _LogFileName = null;
        public static string _LogFileDir = null;

        private static int logTested = 0;
    }
}
