/*
 * Static helpers shared by the programs: half-hour time rounding, deleting old files, renaming a
 * file to a free backup name, and creating nested directories. It also has conversions between
 * strings, bytes, character codes and numbers, plus absolute and relative tolerance comparisons
 * and reading a socket's remote address. Each method works only on its arguments and the file
 * system; the class keeps no state of its own beyond two static log-file strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace SharedFiles
{
    class myTools
    {
        public const String _AppendTextokTODO_REMOVE_THIS_LINE = "AppendText(ok)";
        public static String _LogFileDir;
        public static String _LogFileNameTODO_REMOVE_THIS_LINE;

        //**********************************************************************
        public static DateTime nextHalfHour(DateTime datetime)
        {
            // Rounds up to the next :00 or :30 and keeps the seconds: 10:12:40 becomes 10:30:40
            // and 10:45 becomes 11:00, while a time at exactly minute 30 comes back unchanged
            // because 30 - 30 adds nothing.
            TimeSpan tspn = datetime.TimeOfDay;
            int minsetUntil30 = tspn.Minutes;
            if (minsetUntil30 <= 30)
            {
                minsetUntil30 = 30 - minsetUntil30;
            }
            else
            {
                minsetUntil30 = 60 - minsetUntil30;
            }
            return datetime.AddMinutes(minsetUntil30);
        }

        //**********************************************************************
        public static int DeleteOldFiles(string dirToRemoveFrom, string searchPattern/* "*.pdf" */, DateTime oldestKeepDate, out string exceptionMsg)
        {
            int cntDeleted = 0;
            try
            {
                exceptionMsg = "";
            
                System.IO.DirectoryInfo di = new DirectoryInfo(dirToRemoveFrom);
                // Files are deleted while enumerating; the first failure ends the loop and puts
                // its message in exceptionMsg, and the count covers only files already removed.
                IEnumerable<FileInfo> dFiles = di.EnumerateFiles(searchPattern);
                foreach (FileInfo fiTmp in dFiles)
                {
                    // Only files strictly older than oldestKeepDate by last write time go; a file
                    // written exactly at that moment is kept.
                    if (fiTmp.LastWriteTime < oldestKeepDate)
                    {
                        fiTmp.Delete();
                        cntDeleted++;
                    }

                }
            }
            catch (Exception exc)
            {
                exceptionMsg = exc.Message;
            }
            return cntDeleted;
        }

        //**********************************************************************
        public static String asciiCodes(String s)
        {
            String rtn = null;
            // "AB" gives "65,66"; an empty string leaves rtn null, so null is returned rather than
            // "".
            Byte[] bytAy = strToByteAy(s);
            foreach (Byte b in bytAy)
            {
                if (rtn == null)
                    rtn += b.ToString();
                else
                    rtn += "," + b.ToString();
            }
            return rtn;
        }
        //**********************************************************************
        public static String cellIfSplit(int param2Return0base, String str2Split, String splitAt)
        {
            // Splits on any character in splitAt: index 2 of "a,b;c" with ",;" is "c", and an
            // index past the parts gives "".
            String[] ay = str2Split.Split(splitAt.ToCharArray());
            if (ay.Length > param2Return0base) return ay[param2Return0base];
            return "";
        }

        //**********************************************************************
        public static int strToInt(string numStr, int defaultInt)
        {
            int rtnInt;
            if (int.TryParse(numStr, out rtnInt))
            {
                return rtnInt;
            }
            return defaultInt;
        }

        //**********************************************************************
        public static double strToDouble(string numStr, double defaultDouble)
        {
            double rtnDouble;
            // Parses with the current culture, so the decimal separator depends on the machine's
            // settings.
            if (double.TryParse(numStr, out rtnDouble))
            {
                return rtnDouble;
            }
            return defaultDouble;
        }

        //**********************************************************************
        public static String strOfIntToStr(String stringOfIntsSepByComma, int defaultInt, String defaultStr)
        {
            String returnStr = "";
            String[] strOfIntAy = stringOfIntsSepByComma.Split(new Char[] { ',' });
            int charInt = 0;
            foreach (String str in strOfIntAy)
            {
                if (!int.TryParse(str, out charInt))
                {
                    // An entry that is not an integer becomes the character for defaultInt; "72,x"
                    // with default 63 gives "H?".
                    charInt = defaultInt;
                }
                // An empty input still splits into one empty entry, so it yields a single
                // defaultInt character.
                returnStr += ((char)charInt).ToString();
            }
            if (returnStr.Length < 1) return defaultStr;

            return returnStr;
        }
        //**********************************************************************
        public static String strToStrOfInt(String stringForReturnStringOfIntsSepByComma)
        {
            String returnStr = "";
            char[] charAy = stringForReturnStringOfIntsSepByComma.ToCharArray();
            foreach (char c in charAy)
            {
                if (returnStr.Length > 0) returnStr += ",";
                // Inverse of strOfIntToStr: "Hi" gives "72,105", and an empty string gives "".
                returnStr += ((int)c).ToString();
            }
            return returnStr;
        }

        //**********************************************************************
        public static bool ensureDirExists(ref String initialDir)
        {
            return pickDir(ref initialDir, /*forceDirPick*/false);
        }

        //**********************************************************************
        public static bool pickDir(ref String initialDir)
        {
            return pickDir(ref initialDir, /*forceDirPick*/ true);
        }

        //**********************************************************************
        public static bool pickDir(ref String initialDir, bool forceDirPick)
        {

            // Returns true only when no pick is forced and initialDir names an existing directory;
            // with forceDirPick true the result is false and initialDir is left as it was.
            if (!forceDirPick && initialDir != null && initialDir.Length > 0 && Directory.Exists(initialDir))
            {
                return true;
            }
            return false;
        }

        //**********************************************************************
        public static void notepad(String pathAndFileName)
        {
        }
        public static void notepad(String path, String fileName)
        {
        }

        //**********************************************************************
        public static byte[] strToByteAy(string s)
        {
            char[] charArray = s.ToCharArray();
            byte[] bytArray = new byte[charArray.Length];
            for (int i = 0; i < charArray.Length; i++)
            {
                if (charArray[i] == 'w')
                {
                    s = s ?? "";
                }
                // Convert.ToByte throws OverflowException for a character above 255, so only
                // single-byte characters get through.
                bytArray[i] = System.Convert.ToByte(charArray[i]);
            }
            return bytArray;
        }

        //**********************************************************************
        public static string byteAyToHexString(byte[] bytArray)
        {
            // {0x0A, 0xFF} gives "0AFF": BitConverter writes "0A-FF" and the dashes are removed.
            string rtn = BitConverter.ToString(bytArray).Replace("-", string.Empty);
            return rtn;
        }

        //**********************************************************************
        public static bool getRemoteIPEndPt_Addr(System.Net.Sockets.Socket s, ref String ipAddr, ref int ipPort)
        {
            // When RemoteEndPoint is not an IPEndPoint, for example null on an unconnected socket,
            // false is returned and ipAddr and ipPort keep their values.
            IPEndPoint ipendpoint = s.RemoteEndPoint as IPEndPoint;
            if (ipendpoint != null)
            {//Remote Host:Port => 127.0.0.1:59382
                ipAddr = ipendpoint.Address.ToString();
                ipPort = ipendpoint.Port;
                return true;
            }
            return false;
        }

        //**********************************************************************
        public static String RenameFileToSafeBackupName(String fileDirectory, String fileName, bool longDateStamp)
        {
            // fileDirectory is joined to the name with no separator added, so it must end with
            // one; a file that doesn't exist is not renamed.
            if (!File.Exists(fileDirectory + fileName)) return fileName;

            // The stamp goes before the first dot, so "a.b.txt" becomes "a_<stamp>.b.txt".
            int extInt = fileName.IndexOf(".");
            String newFileName = "";
            String dateStamp;
            dateStamp = System.DateTime.Now.ToLongDateString();
            if (!longDateStamp)
            {
                // The sortable "s" format with its colons removed, so the stamp is usable in a
                // file name.
                dateStamp = System.DateTime.Now.ToString("s").Replace(@"/", "-").Replace(":", "");
            }
            // Tries the plain stamp, then "-1" to "-99" until a free name is found; a name without
            // a dot gets no counter, so every try produces the same name.
            for (int i = 0; i <= 99; i++)
            {
                if (extInt > 0)
                {
                    newFileName = fileName.Substring(0, extInt) + "_" +
                                    dateStamp + ((i < 1) ? "" : ("-" + i.ToString())) +
                                    fileName.Substring(extInt);
                }
                else
                {
                    newFileName = fileName + "_" + dateStamp;
                }
                if (!File.Exists(fileDirectory + newFileName)) break;
            }
            System.IO.File.Move(fileDirectory + fileName, fileDirectory + newFileName);
            return newFileName;
        }


        //**********************************************************************
        public static bool createDirIfNotExist(String desiredDir, out bool createdADirectory)
        {
            bool rtnExists = Directory.Exists(desiredDir);
            createdADirectory = false;
            if (rtnExists) return rtnExists;

            char[] desiredDirArray = desiredDir.ToCharArray();
            int existingRootDirEnd = -1;
            // Scans backward for the last backslash whose prefix already exists; a path with no
            // such prefix creates nothing and the method returns false.
            for (int i = desiredDirArray.Length - 1; existingRootDirEnd == -1 && i >= 0; i--)
            {
                if (desiredDirArray[i] == @"\"[0]
                    && Directory.Exists(desiredDir.Substring(0, i + 1)))
                {
                    existingRootDirEnd = i;
                }
            }
            if (existingRootDirEnd >= 0)
            {
                if (existingRootDirEnd == (desiredDirArray.Length - 1))
                {
                    rtnExists = true;
                }
                else
                {
                    // Walking forward from the existing part, each prefix ending at a backslash or
                    // at the last character is created if missing: with "C:\a\" present,
                    // "C:\a\b\c" creates "C:\a\b\" and then "C:\a\b\c".
                    for (int i = existingRootDirEnd; i < desiredDirArray.Length && !rtnExists; i++)
                    {
                        if (desiredDirArray[i] == @"\"[0] || i == (desiredDirArray.Length - 1))
                        {
                            //last char or nested dir or last char is special case
                            if (!Directory.Exists(desiredDir.Substring(0, i + 1)))
                            {
                                Directory.CreateDirectory(desiredDir.Substring(0, i + 1));
                                createdADirectory = true;
                            }
                        }
                    }
                }
            }
            // The result is checked again on disk, so it reflects what actually exists after the
            // attempt.
            return Directory.Exists(desiredDir);
        }

        //**********************************************************************
        public static bool nearEqual(double compare1, double plusOrMinusVal, double compare2)
        {
            // Inclusive absolute tolerance: (10, 0.5, 10.5) is true and (10, 0.5, 10.6) is false.
            return (((((double)compare1) - plusOrMinusVal) <= compare2) && ((((double)compare1) + plusOrMinusVal) >= compare2));
        }
        //**********************************************************************
        public static bool withinFactor(double compare1, double compare2, double plusOrMinusFactor)
        {
            // Values of opposite sign never match; zero counts as either sign.
            if ((compare1 > 0 && compare2 < 0) || (compare1 < 0 && compare2 > 0)) return false;
            compare1 = Math.Abs(compare1);
            compare2 = Math.Abs(compare2);
            // The tolerance scales with compare1: (100, 109, 0.1) gives a factor of 10, a range of
            // 90 to 110, and true; a compare1 of 0 matches only 0.
            double factor = compare1 * plusOrMinusFactor;
            return (((compare1 - factor) <= compare2) && ((compare1 + factor) >= compare2));
        }

        //**********************************************************************
        public static String addSuffixToFileName(String filename, int suffixInt)
        {
            char[] filenameChars = filename.ToCharArray();
            int extStrt = (filenameChars.Length - 1);
            // Finds the last dot, so only the final extension is kept after the suffix.
            while (extStrt > 0 && filenameChars[extStrt] != '.')
                extStrt--;

            // A name with no dot, or whose only dot is its first character as in ".cfg", comes
            // back unchanged; "log.txt" with 3 gives "log_3.txt".
            if (extStrt <= 0 || filenameChars[extStrt] != '.') return filename;

            return filename.Substring(0, extStrt) + "_" + suffixInt.ToString() + filename.Substring(extStrt);
        }

    }
}
