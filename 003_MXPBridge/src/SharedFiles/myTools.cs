/*
 * Static helpers for the application: rounding a time up to the half hour, deleting old files,
 * renaming a file to a backup name, creating or picking directories, converting strings to and
 * from comma-separated character codes, parsing numbers with defaults, tolerance comparisons,
 * opening Notepad, and reading a socket's remote endpoint. The methods are independent and share
 * no state. File paths are built by plain string concatenation or Path.Combine, and only '\\' is
 * treated as a directory separator where the code splits paths itself.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Net;

namespace SharedFiles
{
    class myTools
    {
        //Used to find markers in code
        public const string _AppendTextokTODO_REMOVE_THIS_LINE = "AppendText(ok)";

        public static string _LogFileDir;
        public static string _LogFileNameTODO_REMOVE_THIS_LINE;


        /// <summary>
        /// Uses only the minutes and keeps the seconds: 10:20:45 gives 10:30:45, 10:45 gives 11:00,
        /// 10:00 gives 10:30, and exactly 10:30 is returned unchanged.
        /// </summary>
        public static DateTime nextHalfHour(DateTime datetime)
        {
            TimeSpan timeSpan = datetime.TimeOfDay;
            int minutesToDone = timeSpan.Minutes;
            if (minutesToDone <= 30)
                minutesToDone = 30 - minutesToDone;
            else
                minutesToDone = 60 - minutesToDone;
            return datetime.AddMinutes(minutesToDone);
        }

        /// <summary>
        /// Searches only the top level of the directory. The first exception stops the loop; its
        /// message goes to exceptionMsg, and the count deleted so far is still returned.
        /// </summary>
        public static int DeleteOldFiles(string dirToRemoveFrom, string searchPattern, DateTime oldestKeepDate, out string exceptionMsg)
        {
            int numDeleted = 0;
            try
            {
                exceptionMsg = "";
                DirectoryInfo dinfo = new DirectoryInfo(dirToRemoveFrom);
                IEnumerable<FileInfo> allRootFiles = dinfo.EnumerateFiles(searchPattern);
                foreach (FileInfo root in allRootFiles)
                {
                    if (root.LastWriteTime < oldestKeepDate)
                    {
                        root.Delete();
                        numDeleted++;
                    }
                }
            }
            catch (Exception ex) { exceptionMsg = ex.Message; }
            return numDeleted;
        }

        /// <summary>
        /// Returns the byte values joined with commas, so "AB" gives "65,66"; an empty string gives
        /// null.
        /// </summary>
        public static string asciiCodes(string s)
        {
            string retVal = null;
            byte[] b = strToByteAy(s);
            foreach (byte bb in b)
            {
                if (retVal == null) retVal += bb.ToString();
                else retVal += "," + bb.ToString();
            }
            return retVal;
        }

        /// <summary>
        /// Every character of splitAt is a separator, so (1, "a,b;c", ",;") gives "b"; an index
        /// past the end gives "".
        /// </summary>
        public static string cellIfSplit(int param2Return0base, string str2Split, string splitAt)
        {
            String[] substrings = str2Split.Split(splitAt.ToCharArray());
            if (substrings.Length > param2Return0base) return substrings[param2Return0base];
            return "";
        }
        public static int strToInt(string numStr, int defaultInt)
        {
            int intVal;
            return (Int32.TryParse(numStr, out intVal)) ? intVal : defaultInt;
        }

        /// <summary>
        /// double.TryParse uses the current culture, so the decimal separator follows the machine's
        /// settings.
        /// </summary>
        public static double strToDouble(string numStr, double defaultDouble)
        {
            double dblVal;
            return (double.TryParse(numStr, out dblVal)) ? dblVal : defaultDouble;
        }

        /// <summary>
        /// Turns each comma-separated number into a character; an item that does not parse uses
        /// defaultInt, so "65,x" with defaultInt 63 gives "A?".
        /// </summary>
        public static string strOfIntToStr(string stringOfIntsSepByComma, int defaultInt, string defaultStr)
        {
            string retVal = "";
            string[] words = stringOfIntsSepByComma.Split(',');
            int numVal;
            foreach (string word in words)
            {
                if (!Int32.TryParse(word, out numVal))
                    numVal = defaultInt;
                retVal += ((char)numVal).ToString();
            }
            if (retVal.Length < 1) return defaultStr;
            return retVal;
        }

        /// <summary>
        /// Joins the characters' codes with commas, so "ab" gives "97,98", as strOfIntToStr reads them.
        /// </summary>
        public static string strToStrOfInt(string stringForReturnStringOfIntsSepByComma)
        {
            string retVal = "";
            char[] chAy = stringForReturnStringOfIntsSepByComma.ToCharArray();
            foreach (char ch in chAy)
            {
                if (retVal.Length > 0) retVal += ",";
                retVal += ((int)ch).ToString();
            }
            return retVal;
        }

        public static bool ensureDirExists(ref string initialDir)
        {
            return pickDir(ref initialDir, false);
        }
        public static bool pickDir(ref string initialDir)
        {
            return pickDir(ref initialDir, true);
        }
        /// <summary>
        /// Without forceDirPick, a non-empty existing directory returns true with no dialog. A null
        /// path returns false with no dialog. With forceDirPick, the dialog always opens at
        /// initialDir. Cancelling returns false and leaves initialDir unchanged.
        /// </summary>
        public static bool pickDir(ref string initialDir, bool forceDirPick)
        {
            if (!forceDirPick && initialDir != null && initialDir.Length > 0 && Directory.Exists(initialDir)) return true;
            if (initialDir != null)
            {
                FolderBrowserDialog myFBD = new FolderBrowserDialog();
                if (forceDirPick) myFBD.SelectedPath = initialDir;
                if (myFBD.ShowDialog() == DialogResult.OK)
                {
                    initialDir = myFBD.SelectedPath;
                    return true;
                }
                return false;
            }
            return false;
        }
        public static void notepad(string pathAndFileName)
        {
            Process notepadProcess = new Process();
            notepadProcess.StartInfo.FileName = "Notepad.exe";
            notepadProcess.StartInfo.Arguments = pathAndFileName;
            notepadProcess.Start();
        }
        /// <summary>
        /// Passes only the bare file name and sets the working directory, with any trailing
        /// backslash trimmed, so Notepad opens the file relative to that directory.
        /// </summary>
        public static void notepad(string path, string fileName)
        {


            string filePath = Path.Combine(path, fileName);

            Process notepadProcess = new Process();
            notepadProcess.StartInfo.FileName = "Notepad.exe";
            notepadProcess.StartInfo.Arguments = fileName;
            notepadProcess.StartInfo.WorkingDirectory = path.TrimEnd('\\');
            notepadProcess.Start();
        }
        /// <summary>
        /// Convert.ToByte throws OverflowException for any character above 255, and asciiCodes
        /// fails the same way.
        /// </summary>
        public static byte[] strToByteAy(string s)
        {
            char[] charAy = s.ToCharArray();
            byte[] retVal = new byte[charAy.Length];
            for (int i = 0; i < charAy.Length; i++)
            {
                retVal[i] = Convert.ToByte(charAy[i]);
            }
            return retVal;
        }
        public static string byteAyToHexString(byte[] bytArray)
        {
            // BitConverter gives "0A-FF" for {0x0A, 0xFF}, and removing the dashes leaves "0AFF".
            string hex = BitConverter.ToString(bytArray);
            hex = hex.Replace("-", string.Empty);
            return hex;
        }
        /// <summary>
        /// Returns false when the remote endpoint is not an IPEndPoint, leaving ipAddr and ipPort
        /// unchanged.
        /// </summary>
        public static bool getRemoteIPEndPt_Addr(System.Net.Sockets.Socket s, ref string ipAddr, ref int ipPort)
        {
            IPEndPoint clientEndPoint = s.RemoteEndPoint as IPEndPoint;
            if (clientEndPoint != null)
            {
                ipAddr = clientEndPoint.Address.ToString();
                ipPort = clientEndPoint.Port;
                return true;
            }
            return false;
        }
        /// <summary>
        /// fileDirectory is concatenated directly, so it must end with a separator. A missing file
        /// returns fileName unchanged and nothing is renamed.
        /// </summary>
        public static string RenameFileToSafeBackupName(string fileDirectory, string fileName, bool longDateStamp)
        {
            if (!File.Exists(fileDirectory + fileName)) return fileName;
            // Splits at the first '.', so "log.old.txt" becomes "log_<stamp>.old.txt".
            int periodIdx = fileName.IndexOf(".");
            string untaintedNewFile = "";
            string dateStampStr;
            int i;
            dateStampStr = DateTime.Now.ToLongDateString();
            if (!longDateStamp)
                dateStampStr = ((DateTime.Now.ToString("s").Replace("/", "-")).Replace(":", ""));
            // Tries up to 100 names, adding "-1", "-2" and so on after the first. A name with no
            // period, or a period at index 0, gets no counter, so every try is the same name. If
            // the last candidate also exists, File.Move throws.
            for (i = 0; i <= 99; i++)
            {
                if (periodIdx > 0)
                    untaintedNewFile = fileName.Substring(0, periodIdx) + "_" + dateStampStr + (i < 1 ? "" : ("-" + i.ToString())) + fileName.Substring(periodIdx);
                else
                    untaintedNewFile = fileName + "_" + dateStampStr;
                if (!File.Exists(fileDirectory + untaintedNewFile))
                    break;   // We have a winner
            }
            File.Move(fileDirectory + fileName, fileDirectory + untaintedNewFile);
            return untaintedNewFile;
        }
        public static bool createDirIfNotExist(string desiredDir, out bool createdADirectory)
        {
            bool desiredDirExits = Directory.Exists(desiredDir);
            createdADirectory = false;
            if (desiredDirExits) return true;
            char[] charAy = desiredDir.ToCharArray();
            int lastBckSlhIdx = -1;
            // Scans backwards for the deepest prefix that ends in '\\' and already exists.
            for (int i = charAy.Length - 1; lastBckSlhIdx == -1 && i >= 0; i--)
            {
                if (charAy[i] == '\\' && Directory.Exists(desiredDir.Substring(0, i + 1)))
                    lastBckSlhIdx = i;
            }
            if (lastBckSlhIdx >= 0)
            {
                if (lastBckSlhIdx == charAy.Length - 1) desiredDirExits = true;
                else
                    for (int i = lastBckSlhIdx; !desiredDirExits && i < charAy.Length; i++)
                    {
                        if (charAy[i] == '\\' || i == (charAy.Length - 1))
                        {
                            if (!Directory.Exists(desiredDir.Substring(0, i + 1)))
                            {
                                Directory.CreateDirectory(desiredDir.Substring(0, i + 1));
                                createdADirectory = true;
                            }
                        }
                    }
            }
            return Directory.Exists(desiredDir);   // either it or the first missing dir is created...
        }
        // is val a smiple (plus or minus) anount from a val (replaces my convoluted if/checking), but just as awkward!
        public static bool nearEqual(double compare1, double plusOrMinusVal, double compare2)
        {
            // Inclusive on both ends, so (10, 0.5, 10.5) is true.
            return ((compare1 - plusOrMinusVal <= compare2) && (compare1 + plusOrMinusVal >= compare2));
        }
        /// <summary>
        /// Values of opposite sign fail at once; zero passes that check. The band is relative to
        /// compare1, so (100, 108, 0.1) allows 90 to 110 and is true.
        /// </summary>
        public static bool withinFactor(double compare1, double compare2, double plusOrMinusFactor)
        {
            if ((compare1 > 0 && compare2 < 0) || (compare1 < 0 && compare2 > 0)) return false;
            compare1 = Math.Abs(compare1);
            compare2 = Math.Abs(compare2);
            double factor = compare1 * plusOrMinusFactor;
            return ((compare1 - factor <= compare2) && (compare1 + factor >= compare2));
        }
        public static string addSuffixToFileName(string filename, int suffixInt)
        {
            char[] charAy = filename.ToCharArray();
            int i = charAy.Length - 1;
            // Finds the last '.', so ("a.b.txt", 3) gives "a.b_3.txt"; ".txt" or a name with no
            // dot is returned unchanged.
            for (; i > 0 && (charAy[i] != '.'); i--) ;
            if (i <= 0 || (charAy[i] != '.')) return filename;   // There is no '.' So can't add a suffix properly.
            return filename.Substring(0, i) + "_" + suffixInt.ToString() + filename.Substring(i);
        }
    }
}
