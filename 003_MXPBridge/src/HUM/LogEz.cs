namespace HUM
{   // Rules: no exceptions. return codes for everything.
    using System.IO;

    /// <summary>
    /// LogEz is a very simple logging library. Only allows single threaded use.
    /// Ctor input values: 
    /// logFileName: (optional) string; if not given default name "HUM.LOG" will be used.
    /// prefixLogNameWithMonthStamp: bool; true = will add current YYYY-MM- to the beginning of the filename, false won't.
    /// maxLogFileSize: (optional) integer for the number of bytes the file can grow to before wrapping. Not less than 200. Default is 5760000.
    /// When max size is reached at startup, the file is cut down to its newest 70% of the max size, and logging continues.
    /// </summary>
    internal class LogEz
    {
        // Constants
        const int _timeStamp_minLength = 24;  // change as needed, to create desired format. timestamp must pad/truncate to exactly this length.
        const int _blockSizeForFileCopy = 10000; // used for wrapping to copy good data to temp file
        const double _maxLogFileFractionToKeepIfReduced = 0.7; // always have to delete to protect against runaway. Image: size are stairstep graph shaped.
        // locals
        string _logFileName = "HUM.LOG";
        long _maxLogFileSize = 5760000L;


        // Constructors  & other constructs
        public LogEz(string logFileName, bool prefixLogNameWithMonthStamp)
        {
            LogEz_worker(logFileName, prefixLogNameWithMonthStamp, _maxLogFileSize);
        }
        public LogEz(bool prefixLogNameWithMonthStamp)
        {
            LogEz_worker(_logFileName, prefixLogNameWithMonthStamp, _maxLogFileSize);
        }
        public LogEz(string logFileName, bool prefixLogNameWithMonthStamp, long maxLogFileSize)
        {
            LogEz_worker(logFileName, prefixLogNameWithMonthStamp, maxLogFileSize);
        }

        // Detailed Constructor
        private void LogEz_worker(string logFileName, bool prefixLogNameWithMonthStamp, long maxLogFileSize)
        {
            // Limits below 200 are ignored and the default stays in place.
            if(maxLogFileSize >= 200) 
                _maxLogFileSize = maxLogFileSize;
            // An empty name is accepted only when a month stamp will be added, which gives a bare
            // "YYYY-MM" name. A null name always falls back to the default.
            if (logFileName != null && (logFileName.Length > 0 || prefixLogNameWithMonthStamp == true))
                _logFileName = logFileName;

            if (prefixLogNameWithMonthStamp == true)    // make YYYY-MM- stamp, as desired
            {
                var now = System.DateTime.Now;
                string dateString = now.Year.ToString("D4") + "-" + now.Month.ToString("D2");
                // For example, March 2024 with "HUM.LOG" gives "2024-03-HUM.LOG".
                _logFileName = dateString + (_logFileName.Length > 0 ? "-" : "") + _logFileName;
            }

            if (File.Exists(_logFileName))  // must check for wrapping in case csvc fails to exit for a couple weeks....
            {
                bool boolTruncateFileWorked = false;
                FileInfo fInfo = new FileInfo(_logFileName);
                // The size is checked only once, at construction. Later writes never trim the
                // file, so it can grow without limit until the next start.
                if (fInfo.Length >= _maxLogFileSize)
                {
                    // The temp name adds a prefix to the file name only, keeping any directory part
                    // of the log name, so the temp file sits beside the log file.
                    string tempFileName = Path.Combine(Path.GetDirectoryName(_logFileName) ?? "", "temp_" + Path.GetFileName(_logFileName));
                    using (var source = File.OpenRead(_logFileName))
                    {
                        if (source.CanSeek) // cell phones for example
                        {
                            // Seeking back from the end keeps the newest 70% of the size limit, so
                            // with the default 5760000 the copy starts 4032000 bytes before the
                            // end. The first kept line is usually partial.
                            source.Seek((long)(_maxLogFileSize * -1.0 * _maxLogFileFractionToKeepIfReduced), SeekOrigin.End);
                            using (var dest = File.Create(tempFileName))
                            {
                                byte[] buffer = new byte[_blockSizeForFileCopy];
                                int bytesRead = source.Read(buffer, 0, _blockSizeForFileCopy);
                                while (bytesRead > 0)
                                {
                                    dest.Write(buffer, 0, bytesRead);
                                    boolTruncateFileWorked = true;
                                    bytesRead = source.Read(buffer, 0, _blockSizeForFileCopy);
                                }
                            }
                        }
                    }
                    // The old file is replaced only if at least one block was copied. Otherwise it
                    // is left untouched and keeps growing.
                    if (boolTruncateFileWorked == true)
                    {
                        File.Delete(_logFileName);
                        File.Move(tempFileName, _logFileName);  // replaced binary copy....
                        // When the file was trimmed, no "New logfile" line is written.
                        return;
                    }
                    // else if copy failed, just let the file continue to grow.
                }
            } else { // create the new file
                // This creates the file and writes a header line. It runs outside any try block,
                // so an I/O failure here will throw from the constructor.
                StreamWriter swNewFile = File.CreateText(_logFileName);
                string outString = timeStamp() + "**** New logfile: " + _logFileName;
                swNewFile.WriteLine(outString);
                swNewFile.Close();
            }
            return;
        }
        
        // *** line filler
        private static string timeStamp()
        {
            int targetLength = _timeStamp_minLength;
            var now = System.DateTime.Now;
            string ts = now.ToShortDateString() + ":" + now.ToShortTimeString(); // there is no +date_time construct in C# .NET, so make it.

            // A timestamp shorter than the target is padded with dots and trimmed to exactly 24
            // characters, ending in a space. A longer timestamp is returned unchanged.
            if (ts.Length < targetLength)
            {
                ts += " ........................................"; // pad out to make same length
                if (ts.Length > (targetLength-1))
                {
                    ts = ts.Substring(0, targetLength - 1);
                    ts += " ";
                }
            }
            return ts;
        }

        // Methods for writing values
        public bool Write(string outString, bool addTimeStamp)
        {
            try
            {
                // If the file is missing, only the header line is written, and this call's text is
                // lost. The call still returns true.
                if (!File.Exists(_logFileName))
                {
                    StreamWriter swNewFile = File.CreateText(_logFileName);
                    string timeStampString = timeStamp() + "**** New logfile: " + _logFileName;
                    swNewFile.WriteLine(timeStampString);
                    swNewFile.Close();
                    return true;
                }
                using (StreamWriter sw = File.AppendText(_logFileName))
                {
                    // No newline is added here, so the caller must supply one or the next entry
                    // will join this line.
                    sw.Write((addTimeStamp == true ? timeStamp() : "") + outString);
                }
                return true;
            }
            catch(System.Exception e)
            {
                // Errors are only echoed to the console. The caller sees just the false return.
                System.Console.WriteLine("LogEz Exception: " + e.Message);
                return false; // return codes for everything. no exceptions
            }
        }
        public bool WriteLine(string outString)
        {
            try
            {
                if (!File.Exists(_logFileName))
                {
                    StreamWriter swNewFile = File.CreateText(_logFileName);
                    string timeStampString = timeStamp() + "**** New logfile: " + _logFileName;
                    swNewFile.WriteLine(timeStampString);
                    swNewFile.Close();
                    return true;
                }
                using (StreamWriter sw = File.AppendText(_logFileName))
                {
                    // This always adds a timestamp, unlike Write, where it is optional.
                    sw.WriteLine(timeStamp() + outString);
                }
                return true;
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine("LogEz Exception: " + e.Message);
                return false; // return codes for everything. no exceptions
            }
        }
    }
}
