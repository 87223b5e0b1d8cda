/*
 * Writes messages to a log file whose name carries today's date, and deletes dated log files older
 * than a given number of days. BraraTraLOGFILE opens the file, writes one message and closes it on
 * every call. openStreamWriterForLog records the dated file name and its directory in static
 * fields. removeOldLogFiles compares that name with the one seen last time, so the cleanup in
 * removeOldLogFilesHelper runs once per new name, that is, once per date.
 */
using MXPBridge;
using System;
using System.Linq;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;

namespace MXPBridgeSrvc {
  class RemoveOldLogFiles {

    /// <summary>
    /// _milestoneEventControls_Text keeps this marker value until it is set elsewhere, and
    /// BraraTraLOGFILE calls the form update only once the text differs from it.
    /// </summary>
    public static string _milestoneEventControls_Unknown = "control settings unknown";
    public static string _milestoneEventControls_Text = _milestoneEventControls_Unknown;
    public static bool _UpdateStat_outputMilestoneEvCtrls_Needed = false;
    public static string _currentLogFileName = "";
    public static bool _logNameChanged = false;
      
    public  const bool _xtraWinLog = false;
    public static string _LogFileName = null;
    public static string _LogFileDir = null;
    public static bool _WinLog_LognameOnce = true;
    static int logTested = 0;

    public const string _AppendTextok = "AppendText(ok)";
    /// <summary>
    /// Writes the message, prefixed with the source and optionally a timestamp, and returns true
    /// only when it reached the file. When srvrLogDaysReady is false nothing is opened, so nothing
    /// is written and the method returns false. No line break is added, so the text written here
    /// runs straight on unless the messages carry their own line ends.
    /// </summary>
    public static bool BraraTraLOGFILE(bool addTimeStamp, string source, string message, string brandName, bool srvrLogDaysReady, string thisBaseDir, string logFileNameOnly, int srvcLogDays) {
      StreamWriter _logSW = null;
      Object lockme = new Object();
      string sourceString = "";
      if (source != null) { sourceString = source + ":  "; }

      try {
        if (logTested < 5) {
          logTested++;
        }
        lock (lockme) {
          // _logSW is a local that starts null, so this branch runs on every call and each call
          // opens its own writer.
          if (_logSW == null) {
            if (srvrLogDaysReady) {
              string errorMessage = "no error";
              // The static flag limits this event log entry, which names the base directory and
              // the base file name, to the first call in the process.
              if (RemoveOldLogFiles._WinLog_LognameOnce) {
                RemoveOldLogFiles._WinLog_LognameOnce = false;
                EventLog.WriteEntry(brandName + "Service", "BRARATRASLOG(" + thisBaseDir + " --- " + logFileNameOnly + ")");
              }
              // The open must come first, because it sets _LogFileName to today's dated name,
              // which removeOldLogFiles then compares with the name from the previous call.
              _logSW = openStreamWriterForLog(thisBaseDir, logFileNameOnly, true, ref errorMessage);

              string errOut = "";
              int delCount = RemoveOldLogFiles.removeOldLogFiles(ref RemoveOldLogFiles._currentLogFileName, logFileNameOnly, srvcLogDays, ref errOut, _logSW, ref RemoveOldLogFiles._logNameChanged);
              if (RemoveOldLogFiles._logNameChanged) {
                RemoveOldLogFiles._UpdateStat_outputMilestoneEvCtrls_Needed = true;
              }
              if (_logSW != null) {
                _logSW.Close();
                _logSW = null;
              }
              _logSW = openStreamWriterForLog(thisBaseDir, logFileNameOnly, true, ref errorMessage);
              if (_logSW != null) {
                // errOut is non-empty only when the cleanup caught an exception. That text also
                // goes to the event log as a warning unless it holds the AppendText(ok) marker.
                // Otherwise the number of deleted files is logged, if any were deleted.
                if (errOut != null && errOut.Length > 0) {
                  DateTime d = DateTime.Now;
                  if (!errOut.Contains(_AppendTextok)) { EventLog.WriteEntry("MX:LogError", "openStreamWriterForLog " + errOut, EventLogEntryType.Warning); }
                  _logSW.Write(d.ToShortDateString() + ":" + d.ToLongTimeString() + ":  " + errOut);
                }
                else if (delCount > 0) {
                  DateTime d = DateTime.Now;
                  _logSW.Write(d.ToShortDateString() + ":" + d.ToLongTimeString() + ":  logfilesDeleted=" + delCount);
                }
                // The needed flag set above is cleared only when the form update runs, so it stays
                // set while the control text is still unknown.
                if (RemoveOldLogFiles._logNameChanged && RemoveOldLogFiles._milestoneEventControls_Text != RemoveOldLogFiles._milestoneEventControls_Unknown) {
                  FormMain.UpdateStat_outputMilestoneEvCtrls();
                  RemoveOldLogFiles._UpdateStat_outputMilestoneEvCtrls_Needed = false;
                }
              }
            }
          }
          if (_logSW != null) {
            if (addTimeStamp) {
              DateTime d = DateTime.Now;
              _logSW.Write(d.ToShortDateString() + ":" + d.ToLongTimeString() + ":  " + sourceString + message);
            }
            else {
              _logSW.Write(sourceString + message);
            }
            _logSW.Close();
            _logSW = null;
            return true;
          }
        }
      }
      catch (Exception e) {
        // Any exception is reported to the event log together with the lost message, the writer is
        // closed, and the method returns false.
        EventLog.WriteEntry("MX:LogError", "openStreamWriterForLog " + ((_logSW == null) ? "==" : "!=") + " null", EventLogEntryType.Error);
        if (_logSW != null) {
          _logSW.Close();
          _logSW = null;
        }
        EventLog.WriteEntry("MX:LogError", "[" + e.Message + "]:" + sourceString + message, EventLogEntryType.Error);
      }
      return false;
    }

    /// <summary>
    /// On the first call the stored name is empty, so it differs from _LogFileName. Cleanup runs
    /// only when the names differ and a successful open has recorded both the directory and the
    /// name. The stored name is then updated in every case, so one day triggers at most one
    /// cleanup. Example: moving from "mxpb-2024-03-07.log" to "mxpb-2024-03-08.log" triggers a
    /// single cleanup.
    /// </summary>
    public static int removeOldLogFiles(ref string currentLogFileName, string logFileNameOnly, int srvrLogDaysToKeep, ref string errorMsg, StreamWriter _logSW, ref bool logNameChanged) {
      DateTime dtCal = DateTime.Now;
      int ctDeleted = 0;
      errorMsg = "";
      logNameChanged = ! currentLogFileName.Equals(_LogFileName);
      if (_LogFileDir != null && _LogFileName != null) {
        if (logNameChanged) {
          dtCal = DateTime.Now;
          ctDeleted = removeOldLogFilesHelper(logFileNameOnly, srvrLogDaysToKeep, ref errorMsg, _logSW);
        }
      }
      currentLogFileName = _LogFileName;
      return ctDeleted;
    }

    /// <summary>
    /// Lists files in _LogFileDir that match the base name, '*' and the extension, for example
    /// "mxpb*.log". It deletes those whose name holds a date earlier than today minus
    /// srvrLogDaysToKeep days. Example: keeping 7 days on 2024-03-15 gives a cutoff of 2024-03-08,
    /// so a file dated 03-07 is deleted and one dated 03-08 is kept.
    /// </summary>
    public static int removeOldLogFilesHelper(string logFileNameOnly, int srvrLogDaysToKeep, ref string errorMsg, StreamWriter _logSW) {
      int ctDeleted = 0;
      errorMsg = "";
      string fileName = "";
      string fileExtenstion = "";
      parseFileNameAndExtension(logFileNameOnly, ref fileName, ref fileExtenstion);
      DirectoryInfo di = new DirectoryInfo(_LogFileDir);
      FileInfo[] tFiles = di.GetFiles((fileName + "*" + fileExtenstion).Trim());
      // These are declared outside the loop, so the error text shows the last parsed date parts,
      // or the filler value if none were parsed.
      int year = 1234567;
      int month = 1234567;
      int day = 1234567;
      foreach (FileInfo fInfo in tFiles) {
        try {
          DateTime d = DateTime.Now;
          DateTime dft = fInfo.LastAccessTime;
          DateTime dftUtc = fInfo.LastAccessTimeUtc;
          dft.Subtract(dftUtc);
          // Only names exactly 15 characters longer than the base name, "-YYYY-MM-DD" plus a
          // four-character extension, are read as dated; all other files are skipped.
          if (fInfo.Name.Length == fileName.Length + "-2015-05-21.log".Length) {
            // Example: "mxpb-2024-03-07.log" gives "2024-03-07". "12024" minus 10000 gives year
            // 2024, and "103" minus 100 gives month 3.
            string ymdh = fInfo.Name.Substring(fileName.Length + 1, 10);
            // A leading "1" is added so that a parse failure returns a default that yields 0
            // instead of throwing. A non-digit date field therefore gives no date, and the file is kept.
            year = strToInt("1" + ymdh.Substring(0, 4), 10000) - 10000; // always 4 digits
            month = strToInt("1" + ymdh.Substring(5, 2), 100) - 100; // 2 digits
            day = strToInt("1" + ymdh.Substring(8, 2), 100) - 100; // 2 digits
            // A date part of 0, such as month "00", gives MaxValue, so the file is kept. An
            // out-of-range part, such as month 13, makes the constructor throw; the catch then
            // ends the loop, and later files are left unchecked.
            DateTime fiDate = (year > 0 && month > 0 && day > 0) ? new DateTime(year, month, day) : DateTime.MaxValue;
            DateTime today = DateTime.Now;
            today = new DateTime(today.Year, today.Month, today.Day);
            bool test = (fiDate < today.AddDays(-srvrLogDaysToKeep));
            if (test) {
              File.Delete(fInfo.FullName);
              ctDeleted++;
            }
          }
        }
        catch (Exception e) {
          errorMsg = "Exception[src=" + logFileNameOnly + ": " + fInfo.Name + "(" + fInfo.Name.Length + "): ref=" + fileName + "(" + fileName.Length + "): " + fInfo + ": " + year.ToString() + "-" + month.ToString() + "-" + day.ToString() + "] removeOldLogFiles: " + e.Message;
          break;
        }
      }
      return ctDeleted;
    }

    /// <summary>
    /// _LogFileName is set before the try, so the name changes even if opening fails, while
    /// _LogFileDir is recorded only after a successful open. A null or missing directory falls back
    /// to the current directory. On success errorMessage ends with the AppendText(ok) marker. Any
    /// caught exception replaces errorMessage with the exception text, writes a warning to the
    /// event log and returns null.
    /// </summary>
    public static StreamWriter openStreamWriterForLog(string possibleDir, string logFileNameOnly, bool addDateTimeToFileName, ref string errorMessage) {

      if (addDateTimeToFileName) {
        _LogFileName = addtimeStampToFileName(logFileNameOnly);
        errorMessage = _LogFileName;
      }
      StreamWriter _logSW = null;
      try {
        if (possibleDir == null || !Directory.Exists(possibleDir)) { possibleDir = Directory.GetCurrentDirectory(); }
        if (!possibleDir.EndsWith("\\")) { possibleDir += "\\"; }
        string logDirAndFilename = possibleDir + _LogFileName;
        errorMessage = "logDirAndFilename(" + logDirAndFilename + ")";
        errorMessage = "logDirAndFilename(" + logDirAndFilename + ") AppendText(attempting...)";
        if (File.Exists(logDirAndFilename)) { _logSW = File.AppendText(logDirAndFilename); }
        else { _logSW = File.CreateText(logDirAndFilename); }
        errorMessage = "logDirAndFilename(" + logDirAndFilename + ") " + RemoveOldLogFiles._AppendTextok;
        _LogFileDir = possibleDir;
      }
      catch (UnauthorizedAccessException e) { errorMessage = "openStreamWriterForLog(UnauthorizedAccessException): " + e.Message; EventLog.WriteEntry("MX:OpenLogFile", "UnauthorizedAccessException: " + e.Message, EventLogEntryType.Warning); return null; }
      catch (ArgumentNullException e) { errorMessage = "openStreamWriterForLog(ArgumentNullException): " + e.Message; EventLog.WriteEntry("MX:OpenLogFile", "ArgumentNullException: " + e.Message, EventLogEntryType.Warning); return null; }
      catch (ArgumentException e) { errorMessage = "openStreamWriterForLog(ArgumentException): " + e.Message; EventLog.WriteEntry("MX:OpenLogFile", "ArgumentException: " + e.Message, EventLogEntryType.Warning); return null; }
      catch (PathTooLongException e) { errorMessage = "openStreamWriterForLog(PathTooLongException): " + e.Message; EventLog.WriteEntry("MX:OpenLogFile", "PathTooLongException: " + e.Message, EventLogEntryType.Warning); return null; }
      catch (DirectoryNotFoundException e) { errorMessage = "openStreamWriterForLog(DirectoryNotFoundException): " + e.Message; EventLog.WriteEntry("MX:OpenLogFile", "DirectoryNotFoundException: " + e.Message, EventLogEntryType.Warning); return null; }
      catch (NotSupportedException e) { errorMessage = "openStreamWriterForLog(NotSupportedException): " + e.Message; EventLog.WriteEntry("MX:OpenLogFile", "NotSupportedException: " + e.Message, EventLogEntryType.Warning); return null; }
      catch (Exception e) { errorMessage = "openStreamWriterForLog(Exception): " + e.Message; EventLog.WriteEntry("MX:OpenLogFile", "Exception: " + e.Message, EventLogEntryType.Warning); return null; }

      return _logSW;
    }

    /// <summary>
    /// Zero-pads each part by adding 10000 or 100 and dropping the first digit. On 2024-03-07,
    /// 12024 gives "2024" and 103 gives "03", so "mxpb.log" becomes "mxpb-2024-03-07.log".
    /// </summary>
    public static string addtimeStampToFileName(string logFileNameOnly) {
      string file = "";
      string exten = "";
      parseFileNameAndExtension(logFileNameOnly, ref file, ref exten);
      DateTime dNow = DateTime.Now;
      string year, month, day;
      int yy = 10000 + dNow.Year;
      year = (yy.ToString().Substring(1, 4));
      int mm = 100 + dNow.Month;
      month = mm.ToString().Substring(1, 2);
      int dd = 100 + dNow.Day;
      day = dd.ToString().Substring(1, 2);
      return file + "-" + year + "-" + month + "-" + day + exten;
    }
    /// <summary>
    /// Returns 1 for a normal split, e.g. "app.svc.log" into "app.svc" and ".log". Returns 2 when
    /// the only dot is the first character, keeping the whole name, e.g. ".cfg" gives ".cfg" and
    /// ".log". Returns 3 when there is no dot or the name is just "."; the given name is then
    /// replaced by "mxpb" and ".log".
    /// </summary>
    public static int parseFileNameAndExtension(string logFileNameOnly, ref string fileName, ref string fileExtenstion) {
      //split at the first '.' from the right, e.g. file.log ==> file and .log
      int retVal = 0;
      int lastDotPeriod = logFileNameOnly.LastIndexOf('.');
      if (lastDotPeriod > 0) { //found dot
        fileName = logFileNameOnly.Substring(0, lastDotPeriod);
        fileExtenstion = logFileNameOnly.Substring(lastDotPeriod);
        retVal = 1;
      }
      else if (lastDotPeriod == 0 && logFileNameOnly.Length > 1) {//dot is the first charater
        fileName = logFileNameOnly.Substring(lastDotPeriod);
        fileExtenstion = ".log";
        retVal = 2;
      }
      else {//dot is not found
        fileName = "mxpb";
        fileExtenstion = ".log";
        retVal = 3;
      }
      return retVal;
    }

    /// <summary>
    /// Returns defaultInt when numStr is not a whole number within int range.
    /// </summary>
    public static int strToInt(string numStr, int defaultInt) {
      int tryInt;
      if (!int.TryParse(numStr, out tryInt)) {
        return defaultInt;
      }
      return tryInt;
    }
  }

}
