using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Collections.Generic;

namespace SharedFiles
{
    internal class myTools
    {
        public static string _LogFileDir = null;
        public static string _LogFileName = null;

        public static StreamWriter openStreamWriterForLog(string possibleDir, string logFileNameOnly, bool addDateTimeToFileName, ref string errorMessage)
        {
            if (addDateTimeToFileName)
            {
                _LogFileName = addtimeStampToFileName(logFileNameOnly);
                errorMessage = _LogFileName;
            }

            StreamWriter sw = null;
            try
            {
                if (possibleDir == null || !System.IO.Directory.Exists(possibleDir)) possibleDir = System.IO.Directory.GetCurrentDirectory();
                if (!possibleDir.EndsWith("\\")) possibleDir = possibleDir + "\\";
                string logDirAndFilename = possibleDir + _LogFileName;
                errorMessage = "logDirAndFilename(" + logDirAndFilename + ")";

                errorMessage = "logDirAndFilename(" + logDirAndFilename + ") AppendText(attempting...)";
                sw = System.IO.File.AppendText(logDirAndFilename);
                errorMessage = "logDirAndFilename(" + logDirAndFilename + ") AppendText(ok.)";
                _LogFileDir = possibleDir;
            }
            catch (Exception)
            {
                return null;
            }
            return sw;
        }

        public static int parseFileNameAndExtension(string logFileNameOnly, ref string fileName, ref string fileExtenstion)
        {
            int rtnInt = 0;
            int lastPeriodPos = logFileNameOnly.LastIndexOf('.');
            if (lastPeriodPos > 0)
            {
                fileName = logFileNameOnly.Substring(0, lastPeriodPos);
                fileExtenstion = logFileNameOnly.Substring(lastPeriodPos);
                rtnInt = 1;
            }
            else if (lastPeriodPos == 0 && logFileNameOnly.Length > 1)
            {
                fileName = logFileNameOnly.Substring(lastPeriodPos);
                fileExtenstion = ".log";
                rtnInt = 2;
            }
            else
            {
                fileName = "mxpb";
                fileExtenstion = ".log";
                rtnInt = 3;
            }
            return rtnInt;
        }

        public static string addtimeStampToFileName(string logFileNameOnly)
        {
            // e.g  MXPBridgeServer.log becomes   MXPBridgeServer-2013-11-25.log
            string fileName = "";
            string fileExtenstion = "";
            int ifByPeriod = parseFileNameAndExtension(logFileNameOnly, ref fileName, ref fileExtenstion);

            DateTime n = System.DateTime.Now;
            string y, m, d;
            y = (10000 + n.Year).ToString().Substring(1, 4);
            m = (100 + n.Month).ToString().Substring(1, 2);
            d = (100 + n.Day).ToString().Substring(1, 2);

            return fileName + "-" + y + "-" + m + "-" + d + fileExtenstion;
        }

        public static int removeOldLogFiles(ref string currentLogFileName, string logFileNameOnly, int srvrLogDaysToKeep, ref string errorMsg, StreamWriter _logSW, ref bool logNameChanged)
        {
            DateTime n = System.DateTime.Now;
            
            int throwAwayCnt = 0;
            errorMsg = "";
            
            logNameChanged = !currentLogFileName.Equals(_LogFileName);
            if (_LogFileDir != null && _LogFileName != null)
            {
                if (logNameChanged)
                {
                    n = System.DateTime.Now;
                    throwAwayCnt = removeOldLogFilesHelper(logFileNameOnly, srvrLogDaysToKeep, ref errorMsg, _logSW);
                }
            }

            currentLogFileName = _LogFileName;
            return throwAwayCnt;
        }

        public static int removeOldLogFilesHelper(string logFileNameOnly, int srvrLogDaysToKeep, ref string errorMsg, StreamWriter _logSW)
        {
            int throwAwayCnt = 0;
            errorMsg = "";

            string fileName = "";
            string fileExtenstion = "";
            int ifByPeriod = parseFileNameAndExtension(logFileNameOnly, ref fileName, ref fileExtenstion);

            DirectoryInfo logDir = new DirectoryInfo(_LogFileDir);
            FileInfo[] logDirFiles = logDir.GetFiles((fileName + "*" + fileExtenstion).Trim());

            string foundFileDate = "";

            int logFileYear = 0;
            int logFileMonth = 0;
            int logFileDay = 0;

            DateTime n;
            DateTime fileDate;
            DateTime today = System.DateTime.Now;
            today = new DateTime(today.Year, today.Month, today.Day);
            bool deleteIt;
            foreach (FileInfo fi in logDirFiles)
            {
                try
                {
                    n = System.DateTime.Now;
                    if (fi.Name.Length >= (fileName.Length + 1 + 10))
                    {
                        foundFileDate = fi.Name.Substring(fileName.Length + 1, 10);
                        logFileYear = strToInt("1" + foundFileDate.Substring(0, 4), 10000) - 10000;
                        logFileMonth = strToInt("1" + foundFileDate.Substring(5, 2), 100) - 100;
                        logFileDay = strToInt("1" + foundFileDate.Substring(8, 2), 100) - 100;
                        fileDate = (logFileYear > 0 && logFileMonth > 0 && logFileDay > 0) ? new DateTime(logFileYear, logFileMonth, logFileDay) : DateTime.MaxValue;
                        
                        // Not deleting Todays log file (just because  srvrLogDaysToKeep  set to 0 (zero))
                        n = System.DateTime.Now;
                        today = new DateTime(n.Year, n.Month, n.Day);

                        if (deleteIt = (fileDate < today.AddDays(-srvrLogDaysToKeep)))
                        {
                            System.IO.File.Delete(fi.FullName);
                            throwAwayCnt++;
                        }
                    }
                }
                catch (Exception ex)
                {
                    errorMsg = "Exception removeOldLogFiles: " + ex.Message;
                    break;
                }
            }

            return throwAwayCnt;
        }

        public static string asciiCodes(string s)
        {
            string rtnStr = null;
            byte[] bytesAy = strToByteAy(s);
            foreach (byte b in bytesAy) if (rtnStr == null) rtnStr += b.ToString(); else rtnStr = rtnStr + "," + b.ToString();
            return rtnStr;
        }

        public static string cellIfSplit(int param2Return0base, string str2Split, string splitAt)
        {
            string[] ary;
            ary = str2Split.Split(splitAt.ToCharArray());
            if (ary.Length > param2Return0base)
                return ary[param2Return0base];

            return "";
        }

        public static int strToInt(string numStr, int defaultInt)
        {
            int rtnInt = -1;
            if (int.TryParse(numStr, out rtnInt))
                return rtnInt;
            return defaultInt;
        }

        public static double strToDouble(string numStr, double defaultDouble)
        {
            double rtnDoub = -1;
            if (double.TryParse(numStr, out rtnDoub))
                return rtnDoub;
            return defaultDouble;
        }

        public static string strOfIntToStr(string stringOfIntsSepByComma, int defaultInt, string defaultStr)
        {
            string rtnStr = "";
            string[] sAry = stringOfIntsSepByComma.Split(",".ToCharArray());
            int i = 0;
            foreach (string s in sAry)
            {
                if (!int.TryParse(s, out i)) i = defaultInt;
                rtnStr += ((char)i).ToString();
            }
            if (rtnStr.Length < 1)
                return defaultStr;
            return rtnStr;
        }

        public static string strToStrOfInt(string stringForReturnStringOfIntsSepByComma)
        {
            string rtnStr = "";
            char[] chAry = stringForReturnStringOfIntsSepByComma.ToCharArray();
            foreach (char ch in chAry)
            {
                if (rtnStr.Length > 0) rtnStr += ",";
                rtnStr += ((int)ch).ToString();
            }
            return rtnStr;
        }

        public static bool ensureDirExists(ref string initialDir)
        {
            return pickDir(ref initialDir, false);
        }

        public static bool pickDir(ref string initialDir)
        {
            return pickDir(ref initialDir, true);
        }

        public static bool pickDir(ref string initialDir, bool forceDirPick)
        {
            if (!forceDirPick && initialDir != null && initialDir.Length > 0 && System.IO.Directory.Exists(initialDir))
                return true;

            if (initialDir != null)
            {
                FolderBrowserDialog fbd = new FolderBrowserDialog();
                if (forceDirPick) fbd.SelectedPath = initialDir;
                if (fbd.ShowDialog() == DialogResult.OK)
                {
                    initialDir = fbd.SelectedPath;
                    return true;
                }
                return false;
            }
            return false;
        }

        public static void notepad(string pathAndFileName)
        {
            Process prc = new Process();
            ProcessStartInfo prcSI = prc.StartInfo;
            prcSI.FileName = "Notepad.exe";
            prcSI.Arguments = pathAndFileName;
            prc.Start();
        }

        public static byte[] strToByteAy(string s)
        {
            char[] chAry = s.ToCharArray();
            byte[] bytes = new byte[chAry.Length];
            for (int i = 0; i < chAry.Length; i++)
            {
                bytes[i] = Convert.ToByte(chAry[i]);
            }
            return bytes;
        }

        public static string byteAyToHexString(byte[] bytArray)
        {
            string hex = BitConverter.ToString(bytArray);
            hex = hex.Replace("-", "");

            return hex;
        }

        public static bool getRemoteIPEndPt_Addr(Socket s, ref string ipAddr, ref int ipPort)
        {
            IPEndPoint ipEndPnt = s.RemoteEndPoint as IPEndPoint;
            if (ipEndPnt != null) // not-null: got ipAddr info
            {
                ipAddr = ipEndPnt.Address.ToString();
                ipPort = ipEndPnt.Port;
                return true;
            }
            return false;
        }

        public static string RenameFileToSafeBackupName(string fileDirectory, string fileName, bool longDateStamp)
        {
            if (!System.IO.File.Exists(fileDirectory + fileName))
                return fileName;

            int lastPeriodPos = fileName.IndexOf(".");
            string backupFileNameCreated = "";
            string PATH_FILE_NAME = "";

            DateTime dtNow = DateTime.Now;
            string dateTimeSubString = dtNow.ToLongDateString();
            if (!longDateStamp)
                dateTimeSubString = DateTime.Now.ToString("s").Replace("/", "-").Replace(":", "");

            int i;
            for (i = 0; i <= 99; i++)
            {
                if (lastPeriodPos > 0)
                    backupFileNameCreated = fileName.Substring(0, lastPeriodPos) + "_" + dateTimeSubString + ((i < 1) ? "" : "-" + i.ToString()) + fileName.Substring(lastPeriodPos);
                else
                    backupFileNameCreated = fileName + "_" + dateTimeSubString;

                if (!System.IO.File.Exists(fileDirectory + backupFileNameCreated))
                    break;
            }

            System.IO.File.Move(fileDirectory + fileName, fileDirectory + backupFileNameCreated);
            PATH_FILE_NAME = backupFileNameCreated;
            return PATH_FILE_NAME;
        }

        public static string[] SplitByStr(string strToParse, string delimiterStr)
        {
            List<string> lst = new List<string>();
            int pos = strToParse.IndexOf(delimiterStr);
            while (pos >= 0)
            {
                string s = strToParse.Substring(0, pos);
                lst.Add(s);
                strToParse = strToParse.Substring(pos + delimiterStr.Length);

                pos = strToParse.IndexOf(delimiterStr);
            }
            lst.Add(strToParse);

            string[] rtnAy = new string[lst.Count];
            for (int i = 0; i < lst.Count; i++) 
                rtnAy[i] = lst[i];

            return rtnAy;
        }

        public static double CelsiusToFahrenheit(double c)
        {
            return (9.0 / 5.0) * c + 32;
        }

        public static double FahrenheitToCelsius(double f)
        {
            return (5.0 / 9.0) * (f - 32); 
        }

        public static Bitmap CreateDefaultBitmap(int width, int height, Color BackColor, Color ForeColor, string text)
        {
            Bitmap bitmap = new Bitmap(width, height);

            // Fill the whole background
            for (int x = 0; x < bitmap.Width; x++)
            {
                for (int y = 0; y < bitmap.Height; y++)
                {
                    bitmap.SetPixel(x, y, BackColor);
                }
            }

            if (text == null)
            {
                // Draw a diagonal line. 
                for (int i = 0; i < Math.Min(bitmap.Width, bitmap.Height); i++)
                {
                    bitmap.SetPixel(i, i, ForeColor);
                    if (i - 1 >= 0)
                        bitmap.SetPixel(i - 1, i, ForeColor);
                    if (i + 1 < Math.Min(bitmap.Width, bitmap.Height))
                        bitmap.SetPixel(i + 1, i, ForeColor);
                }
            }
            else
            {
                // Draw the text centered. 
                StringFormat drawFormat = new StringFormat();
                drawFormat.Alignment = StringAlignment.Center;
                drawFormat.LineAlignment = StringAlignment.Center;
                Graphics g;
                using (drawFormat)
                {
                    g = Graphics.FromImage(bitmap);
                    g.DrawString(text,
                        new Font("Arial", 9, FontStyle.Italic),
                        new SolidBrush(ForeColor),
                        new Rectangle(0, 0, bitmap.Width, bitmap.Height), drawFormat);
                }
            }

            return bitmap;
        }

        public static string ensureEndInBackSlash(string s)
        {
            if (s.Length > 0 && s.Substring(s.Length - 1) != "\\")
            {
                s = s + "\\";
            }
            return s;
        }

        public static string ensureNotEndWithAString(string s, string strNotToEndWith)
        {
            while (s.Length >= strNotToEndWith.Length)
            {
                if (s.Substring(s.Length - strNotToEndWith.Length).Equals(strNotToEndWith))
                {
                    s = s.Substring(0, s.Length - strNotToEndWith.Length);
                }
                else
                {
                    break;
                }
            }
            return s;
        }

        public static string ensureDblBackSlashes(string s)
        {
            StringBuilder sb = new StringBuilder(s.Length * 2);
            char[] ca = s.ToCharArray();

            bool addOneMore = false;
            for (int i = 0; i < ca.Length; i++)
            {
                if (addOneMore)
                {
                    if (!ca[i].Equals('\\'))
                    {
                        sb.Append('\\');
                    }
                    addOneMore = false;
                }
                else
                {
                    if (ca[i].Equals('\\'))
                    {
                        addOneMore = true;
                    }
                }
                sb.Append(ca[i]);
            }

            return sb.ToString();
        }

        public static bool openFileWithDefaultProg(string filename)
        {
            try
            {
                System.Diagnostics.Process.Start(filename);
                return true;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message + "." + Environment.NewLine + "\"" + filename + "\"", "Error opening help file");
                return false;
            }
        }

        public static string LTrimChar(string sourceStr, char charToRemove)
        {
            try
            {
                char[] caSource = sourceStr.ToCharArray();
                int i = 0;
                while (i < caSource.Length && caSource[i].Equals(charToRemove))
                {
                    i++;
                }
                return sourceStr.Substring(i);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "." + Environment.NewLine + "LTrimChar(\"" + ((sourceStr != null) ? sourceStr : "null") + "\", '" + charToRemove + "')", "LTrimChar() Error");
                return sourceStr;
            }
        }
    }
}
