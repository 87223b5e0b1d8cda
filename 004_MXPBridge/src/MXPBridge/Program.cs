/*
 * Starts the bridge service process. It reads command-line switches and can run one-shot tool
 * modes that encode a file, output every trial builder, or write a license key. Otherwise it
 * validates the license file, picks the listen and remote ports, builds FormMain, and either shows
 * a VideoOS login dialog and then polls until service shutdown, or loads the form directly. Static
 * fields carry parsed arguments and license state into FormMain and iniFileMX, and
 * MXSHARE.FOR_MXLIB._ernum is updated as a progress marker so the final catch can report the stage
 * that threw. Logging goes through EventLog_WriteEntry, which throttles event log writes and stops
 * the service after repeated log failures.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using MXPBridge;
using VideoOS.Platform.SDK.UI.LoginDialog;

namespace MXPBridge
{
    static class Program
    {
        /// <summary>
        /// Limits writes made by EventLog_WriteEntry: debug entries stop at 5, and failure entries
        /// continue until the shared counter reaches 10, after which one stop request is issued.
        /// </summary>
        const int _EventLogsHereMax = 5;
        /// <summary>
        /// These x_ fields come from an MLOGIN: argument split on '~' into host, port, user,
        /// password and a basic-auth flag, in that order.
        /// </summary>
        public static string x_remoteHost = null;
        public static string x_remotePort = null; // MXP port
        public static string x_user = null;
        public static string x_pass = null;
        public static string x_basicAuth = null;
        /// <summary>
        /// Becomes true only when x_mLoginValidEnough accepts all five MLOGIN parts.
        /// </summary>
        public static bool x_mLoginValidEnoughToTry = false;
        private static int _EventLogsHere = 0;
        private static bool _logFailStopRequested = false;
        /// <summary>
        /// Used both as the license key directory and as the log file directory.
        /// </summary>
        public static string _thisBaseDir = System.AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Set at startup before any trial work. When false, Check4Trial is consulted and the
        /// VideoOS SDK environments are not initialized.
        /// </summary>
        private static bool _preExistingLicFile = false;
        const string _tryItFileBuildLic = "trialAcx.xml";

        const string _tryItFileRenameToTemp = "trialAcxInternalTemp.xml";
        const string _tryItFileAllTries = "trialAcx9.xml";
        const string _tryItAllOutPW = "triAllmxp";

        const string _tryItEncodeAllInFile = "triEncode";
        /// <summary>
        /// Default input for encode mode. A non-empty args[1] replaces it.
        /// </summary>
        static string _tryItFileEncodeOne = "trialAcx1.xml";

        public static int _DBUG_EMLF_GRID = 1;
        /// <summary>
        /// Because this is 0, _dbug returns false for every flag.
        /// </summary>
        public static int _DBUG_WHAT = _useDebug_OFF;

        public const int _useDebug_OFF = 0;
        public const int _useDebug_ACM = 0;
        public const int _useDebug_DMP2MILSTN = 1;
        public const int _useDebug_SMRTCLI2DMP = 2;
        public const int _useDebug_DMP_N = 3;
        public const int _useDebug_Build30Lic = 4;
        public const int _useDebug_Check4Trial = 5;

        public const int _useDebug_TryAllOut = 6;

        /// <summary>
        /// True when any bit of the argument is also set in _DBUG_WHAT. For example, with
        /// _DBUG_WHAT 3 and an argument of 2, 3 &amp; 2 = 2, which is above 0, so the result is
        /// true.
        /// </summary>
        public static bool _dbug(int andWith_DBUG_WHAT) { return (0 < (_DBUG_WHAT & andWith_DBUG_WHAT)); }
        const bool _promptOptionToUseTrial = false;
        public static bool _appExitEarly = false;
        public static int _readToEndCounter = 0;
        public static int excepAfter = 0;
        public static string _initialLogMessage = "";
        public static int _devicesAllowed = 0;
        /// <summary>
        /// Filled in Main from _thisBaseDir and forced to end with a backslash.
        /// </summary>
        static string g_licenseKeyDirectory = "";
        /// <summary>
        /// The /L: switch replaces this default file name.
        /// </summary>
        static string g_licenseKeyFileName = "im-acx.lic";
        public static string _logFileNameOnly = "im-acx.log";
        /// <summary>
        /// Starts true and becomes false only when a non-comment line of the license file passes
        /// isKeyValidLimit.
        /// </summary>
        public static bool _invalidLicenseKey = true;
        /// <summary>
        /// Device count of a key written in key-generation mode. When it is nonzero, the switch
        /// loop and positional port parsing are skipped, and the license read and validity checks
        /// are bypassed.
        /// </summary>
        public static int _licenseKeyGenerated = 0;
        public static FormMain formMain = null;

        /// <summary>
        /// Recomputed from the ini file after openIniFile. It is true when the ini user name sorts
        /// below "!", which is the case for an empty name.
        /// </summary>
        public static bool USE_MIP_LOGINDIALOG = true; // need to set user account and password in ini file
        public static string _inIniFileName = null; // should get set to imacx.ini
        public static bool _help = false;
        public static bool _noMilestone = false;
        public static bool _doRqstIfRightModeCompleted = false;
        public static int _dmpToMXPBrigeStartedWhere = _DMP_BEFORE_LocalSrvrPARSER;
        public const int _DMP_BEFORE_LocalSrvrPARSER = 1;
        public static bool _dmpToMXPBrigeNeedsStarted = false;
        /// <summary>
        /// Fixed at _useDebug_Check4Trial (5). Because that is above zero, the GETCAMS/MLOGIN scan
        /// in Main always runs, and because it never equals _useDebug_TryAllOut (6), the try-all
        /// mode is reached only through its argument.
        /// </summary>
        public const int _usingDebugger = _useDebug_Check4Trial;
        public static string _apTchLicenseFile = "";
        static string _macAdrCmdLinParam = "";

        public static bool _EventLogDebugs = false;
        public static bool _ApplicationClosing = false;
        /// <summary>
        /// Set only by the SetLoginResult callback from the login dialog. While it is false, the
        /// login path in Main returns without loading the form.
        /// </summary>
        private static bool Connected = false;

        /// <summary>
        /// Service entry point. It calls Main with a single empty argument so that no switch
        /// matches, and it writes any exception that escapes Main to the event log instead of
        /// passing it to the service host.
        /// </summary>
        public static void mxService_Main()
        {
            try
            {
                EventLog.WriteEntry("MELRAVIA_IM-ACXService", "ServiceMain() IN MELRAVIA_IM-ACX.Program.mxService_Main();");
                string[] args = { "" };
                Program.Main(args);
            }
            catch (Exception e)
            {
                EventLog.WriteEntry("MELRAVIA_IM-ACXService", "mxService_Main() Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Registered on Application.ApplicationExit at the start of Main's common path.
        /// </summary>
        public static void Application_ApplicationExit(object sender, EventArgs e)
        {
            // Handle Main Window closing using Close X in upper right corner of Window.
            _ApplicationClosing = true;
        }

        /// <summary>
        /// Switch prefixes are compared with StartsWith against the upper-cased argument, so
        /// "/dmp:y" matches DMP_Y_ID.
        /// </summary>
        public const string HELP_ID1 = "/?";
        public const string HELP_ID2 = "/HELP";
        public const string NOMILE_ID = "/NOMILE";
        /// <summary>
        /// This is a bare prefix, so any switch starting with /M that an earlier branch did not
        /// catch (as /NOMILE is caught) lands in the message-control branch.
        /// </summary>
        public const string MSGCTRL_ID = "/M";
        public const string ALARMREM_ID = "/A";
        public const string DMP_Y_ID = "/DMP:Y";
        public const string DMP_N_ID = "/DMP:N";
        public const string LICENSEKEY_ID = "/L:";
        public const string INI_ID = "/I:";
        public const bool _FORCESEND_DEFAULTEMAILS = false;
        /// <summary>
        /// Main runs in these stages: camera-list argument scan, optional tool modes that return
        /// early, license file validation or key generation, switch and port parsing, then form
        /// creation and either the login-and-wait path or a direct form load.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            if (Program._usingDebugger > 0)
            {
                foreach (string arg in args)
                {
                    // The match is case-insensitive and anywhere in the argument. Only the first
                    // matching argument is used, because of the break.
                    if (arg.ToUpper().Contains("GETCAMS") || arg.ToUpper().Contains("OUTFILE"))
                    {
                        // start this Camera list project from Milestone Station
                        FormMain._getCamListAndExit = true;
                        // Splits on the first colon only, so "OUTFILE:C:\cams.txt" gives "OUTFILE"
                        // and "C:\cams.txt", keeping the drive colon in the file name.
                        string[] swch_val = arg.Split(new char[] { ':' }, 2);
                        if (swch_val.Length > 1)
                        {
                            if (swch_val[1].Length > 0)
                            {
                                FormMain._getCamListToFile = swch_val[1];
                            }
                        }
                        break;
                    }
                }
                if (FormMain._getCamListAndExit)
                {
                    // start this Camera list project from Milestone Station
                    string MLOGIN_ID = "MLOGIN:";
                    foreach (string argv in args)
                    {
                        // The argument needs more than 7 characters after the prefix before it is
                        // parsed at all.
                        if (argv.ToUpper().StartsWith(MLOGIN_ID) && argv.Length > (MLOGIN_ID.Length + 7))
                        {
                            string logonStr = argv.Substring(MLOGIN_ID.Length);
                            // URL:PRT:USR:PWD:"BasicAuthentication"
                            string[] logonAy = logonStr.Split('~');
                            // With fewer than five parts the scan stops, leaving the x_ fields
                            // null and x_mLoginValidEnoughToTry false.
                            if (logonAy.Length < 5) { break; }
                            x_remoteHost = logonAy[0];
                            x_remotePort = logonAy[1];
                            x_user = logonAy[2];
                            x_pass = logonAy[3];
                            x_basicAuth = logonAy[4];
                            // A minimum of 1 means an empty password is rejected.
                            int minLenOfPwd = 1; // is 0 valid

                            x_mLoginValidEnoughToTry = x_mLoginValidEnough(minLenOfPwd);
                            break;
                        }
                    }
                }
            }
            Application.ApplicationExit += new EventHandler(Application_ApplicationExit);
            int argAccessed_fromWherever = 0;
            g_licenseKeyDirectory = _thisBaseDir;
            // Adds a trailing backslash when one is missing, so "C:\app" becomes "C:\app\" and the
            // file name can be appended directly.
            if (!g_licenseKeyDirectory.Substring(g_licenseKeyDirectory.Length - 1).Equals("\\"))
            {
                g_licenseKeyDirectory += "\\";
            }
            EventLog_WriteEntry(2, "MELRAVIA_IM-ACXService", "ServiceMain() IN MELRAVIA_IM-ACX.Program.Main(args[" + args.Length + "]);");
            _preExistingLicFile = File.Exists(g_licenseKeyDirectory + g_licenseKeyFileName);
            EventLog.WriteEntry("MELRAVIA_IM-ACXService", (_preExistingLicFile ? "[YES]" : "[NO]") + " File.Exists(" + g_licenseKeyDirectory + g_licenseKeyFileName + ")");

            string outMessage;
            // Encode mode: args[0] is matched case-insensitively. The result is opened in Notepad
            // only when encodeAllInFile returns a positive count, and the process then returns
            // without starting the service.
            if (args.Length > 0 && args[0].ToUpper().Equals(_tryItEncodeAllInFile.ToUpper()))
            {
                if (args.Length > 1 && args[1].Length > 0)
                    _tryItFileEncodeOne = args[1];
                if (regKey2.encodeAllInFile(_tryItFileEncodeOne, out outMessage, _tryItFileRenameToTemp) > 0)
                {
                    Process cmdLine = new Process();
                    cmdLine.StartInfo.FileName = "Notepad.exe";
                    cmdLine.StartInfo.Arguments = _tryItFileEncodeOne;
                    cmdLine.Start();
                }
                return;
            }
            string[] retAy = null;
            // Check4Trial is consulted only when no license file existed at startup.
            if (!_preExistingLicFile)
            {
                retAy = regKey2.Check4Trial(_tryItFileBuildLic, out outMessage);
            }
            // When the trial data has more than three entries, it replaces args entirely, so the
            // key-generation code below reads it exactly like a command line. Entries 0, 1 and 3
            // are passed to findRegKTrial.
            if (retAy != null && retAy.Length > 3)
            {
                args = new string[retAy.Length];
                for (int i = 0; i < retAy.Length; i++)
                    args[i] = retAy[i];

                regKey2.findRegKTrial(retAy[0], retAy[1], retAy[3]);
            }

            // Tool mode that outputs every trial builder. A thrown exception is shown in a message
            // box, the file opens in Notepad only when the call returned true, and the process
            // returns in every case.
            if (_usingDebugger == _useDebug_TryAllOut || (args.Length > 0 && args[0] == _tryItAllOutPW))
            {
                bool getNextStep = false;
                try
                {
                    getNextStep = regKey2.OutputAllTrialLicBuilders(_tryItFileAllTries);
                }
                catch (Exception ex_)
                {
                    MessageBox.Show(ex_.Message, "Error Outputting All Trial Builders");
                }
                if (getNextStep)
                {
                    Process cmdLine = new Process();
                    cmdLine.StartInfo.FileName = "Notepad.exe";
                    cmdLine.StartInfo.Arguments = _tryItFileAllTries;
                    cmdLine.Start();
                }
                return; // THIS PROJECT is FINISHED!
            }

            // Despite its name, this holds a day count. It stays -1 until key generation or
            // isKeyValidLimit sets it, and a value of 0 or less after validation leads to the
            // invalid-key branch.
            double expDateStr = -1;
            string expDateStr_Str = "Expiration Date Not Found";
            // Progress marker. The final catch logs its value so the failing stage can be located.
            MXSHARE.FOR_MXLIB._ernum = "00100";
            try
            {
                // The SDK environments are initialized only when a license file already existed
                // and no trial license is being set.
                if (!regKey2.nowSettingATrialLicense() && _preExistingLicFile)
                {
                    EventLog_WriteEntry(3, "MELRAVIA_IM-ACXService", "Before: VideoOS.Platform.SDK.Environment.Initialize();");
                    VideoOS.Platform.SDK.Environment.Initialize();
                    EventLog_WriteEntry(5, "MELRAVIA_IM-ACXService", "Before: VideoOS.Platform.SDK.UI.Environment.Initialize();");
                    VideoOS.Platform.SDK.UI.Environment.Initialize();
                    EventLog_WriteEntry(4, "MELRAVIA_IM-ACXService", "Before: VideoOS.Platform.SDK.Export.Environment.Initialize();");
                    VideoOS.Platform.SDK.Export.Environment.Initialize();
                }
                MXSHARE.FOR_MXLIB._ernum = "00105";

                EventLog_WriteEntry(4, "MELRAVIA_IM-ACXService", "Before: g_licenseKeyDirectory = Directory.GetCurrentDirectory();");
                EventLog_WriteEntry(4, "MELRAVIA_IM-ACXService", "(args[" + ((args == null) ? "null" : args.Length.ToString()) + "]) Before: check for custom licenseKeyFileName.");
                // First switch pass: it looks only for /L: among the leading "/" arguments and
                // stops at the first argument without a slash. The later switch loop restarts from
                // zero.
                for (; args != null && args.Length > 0 && argAccessed_fromWherever < args.Length && args[argAccessed_fromWherever].StartsWith("/"); argAccessed_fromWherever++)
                {
                    string arg_toUpper = args[argAccessed_fromWherever].ToUpper();
                    string arg = args[argAccessed_fromWherever];

                    if (arg_toUpper.ToUpper().StartsWith(LICENSEKEY_ID))
                    {
                        // Keeps the original case of the remainder, so "/l:site.lic" gives
                        // "site.lic".
                        g_licenseKeyFileName = arg.Substring(LICENSEKEY_ID.Length);
                    }
                }
                _apTchLicenseFile = g_licenseKeyDirectory + g_licenseKeyFileName;

                // The license file must already exist, even for key generation, which appends to
                // it. If it is missing, the service is stopped.
                if (!File.Exists(_apTchLicenseFile))
                {
                    string source = "MELRAVIA_IM-ACXService";
                    string message = "MXLicenseFile: " + _apTchLicenseFile + " does NOT exist.";
                    writeEventErrorAndStopService(source, message);
                    return;
                }
                EventLog_WriteEntry(2, "MELRAVIA_IM-ACXService", "MXLicenseFile: " + _apTchLicenseFile + " DOES exist.");
                try
                {
                    int atWhich_argv = 0;
                    MXSHARE.FOR_MXLIB._ernum = "00115";
                    // With four or more arguments, a trial in progress can offer to overwrite an
                    // existing license. With fewer, trial mode is cleared.
                    if (args.Length > (atWhich_argv + 3))
                    {  // check if file cmdLic exists
                        // This check uses the bare file name, which is resolved against the
                        // current directory rather than g_licenseKeyDirectory.
                        if (regKey2.nowSettingATrialLicense() && File.Exists(g_licenseKeyFileName))
                        {
                            // Answering No backs up the trial build file and clears trial mode.
                            // Answering Yes backs up the existing license file instead.
                            if (MessageBox.Show("Your Product is ALREADY LICENSED." + Environment.NewLine
                                 + Environment.NewLine + "Would you like to OVERWRITE your Existing License" + Environment.NewLine
                                 + "WITH a " + regKey2.trialDaysAllow + " day TRIAL License?",
                                     "License Option", MessageBoxButtons.YesNo) == DialogResult.No)
                            {
                                SharedFiles.myTools.RenameFileToSafeBackupName("", _tryItFileBuildLic, false);
                                regKey2.setToNotRegKTrial();
                            }
                            else

                                SharedFiles.myTools.RenameFileToSafeBackupName(g_licenseKeyDirectory, g_licenseKeyFileName, false);
                        }
                    }
                    else
                    {
                        regKey2.setToNotRegKTrial();
                    }

                    // Key generation needs at least two arguments, and either args[0] upper-cased
                    // equals regk() or regk_alt(), or a trial is being set.
                    if (args.Length >= (atWhich_argv + 2))
                    {  // check if arg val present
                        if (args[atWhich_argv].ToUpper().Equals(regKey2.regk()) || args[atWhich_argv].ToUpper().Equals(regKey2.regk_alt()) || regKey2.nowSettingATrialLicense())
                        {
                            MXSHARE.FOR_MXLIB._ernum = "00116";
                            // The device count comes from args[2] when present and defaults to 1,
                            // also when args[2] is not an integer.
                            int devicesAllowed = 1;
                            if (args.Length >= (atWhich_argv + 3))
                            {
                                int rndTo = 1;
                                if (Int32.TryParse(args[atWhich_argv + 2], out rndTo))
                                    devicesAllowed = rndTo;
                                else
                                    devicesAllowed = 1;
                            }
                            if (regKey2.nowSettingATrialLicense())
                            {
                                // trialDevicesAllow may change the count through ref. Any text it
                                // returns is shown to the user.
                                string moreAlter = regKey2.trialDevicesAllow(ref devicesAllowed);
                                if (moreAlter != null && moreAlter.Length > 0)
                                    MessageBox.Show(moreAlter, "Devices Allowed Altered");
                            }
                            devicesAllowed.ToString();

                            // Days are 31 when only three arguments are given, trialDaysAllow for
                            // a trial, otherwise args[3] parsed as a double or 30 if it is not
                            // numeric. For example, arguments {word, mac, "4", "90"} give 4
                            // devices and 90 days.
                            expDateStr = 31;
                            if (regKey2.nowSettingATrialLicense())
                            {
                                expDateStr = regKey2.trialDaysAllow;
                            }
                            else if (args.Length >= (atWhich_argv + 4))
                            {
                                double rndTo = 1;
                                if (Double.TryParse(args[atWhich_argv + 3], out rndTo))
                                    expDateStr = rndTo;
                                else
                                    expDateStr = 30;
                            }
                            MXSHARE.FOR_MXLIB._ernum = "00118";
                            if (regKey2.nowSettingATrialLicense())
                            {
                                // The MAC comes from the trial data for a trial, otherwise from
                                // args[1].
                                _macAdrCmdLinParam = regKey2.trialMacAddr;
                            }
                            else
                            {
                                _macAdrCmdLinParam = args[atWhich_argv + 1];
                            }
                            bool expdate_isIndefinite = false;
                            string regKey = regKey2.makeRegistrationKeyLimit(_macAdrCmdLinParam,
                                devicesAllowed, expDateStr, ref expdate_isIndefinite);
                            string printToRegKFile;

                            // The written key line has the form "<mac>:<key>", using the same MAC
                            // source as above.
                            printToRegKFile = ((regKey2.nowSettingATrialLicense()) ? regKey2.trialMacAddr : args[atWhich_argv + 1]) + ":" + regKey;

                            bool appendInstead_noErase = true;
                            // Opens the license file in append mode, so earlier lines stay. The
                            // header lines begin with "'", which the reader below skips.
                            regKey2.openRedirectOutputTo(_apTchLicenseFile, appendInstead_noErase);
                            // A day count of exactly 1564 is written as always active. Any other
                            // count is added to the current local time, and the resulting date is
                            // written in short local format.
                            if (expDateStr == 1564)
                                regKey2Aid._streamWritr.WriteLine("' Expiration Date: (always active)");
                            else
                            {
                                DateTime immmediateWithExpiringDays = System.DateTime.Now.AddDays(expDateStr);
                                string expDateOnly = immmediateWithExpiringDays.ToShortDateString(); // use local culture version
                                regKey2Aid._streamWritr.WriteLine("' Expiration Date: " + expDateOnly);
                            }
                            regKey2Aid._streamWritr.WriteLine("' Maximum Device Mappings: " + devicesAllowed.ToString());

                            // Converts _nonRestrictedMAC to hex without dashes, so bytes 0A-1B
                            // become "0A1B". If the given MAC equals that string, or a trial is
                            // being set, the header says the key works for any MAC.
                            byte[] macByteAy = regKey2.strToByteAy(regKey2._nonRestrictedMAC);
                            string macAddr = BitConverter.ToString(macByteAy).Replace("-", string.Empty);
                            if (_macAdrCmdLinParam.Equals(macAddr) || regKey2.nowSettingATrialLicense())
                                regKey2Aid._streamWritr.WriteLine("' This License Key is valid for any MAC Address.");
                            else
                                regKey2Aid._streamWritr.WriteLine("' PW generated lic key from MAC Address: " + _macAdrCmdLinParam);

                            regKey2Aid._streamWritr.WriteLine(printToRegKFile);
                            regKey2.closeRedirectOutputTo();
                            // Together, these two settings make the rest of Main skip the license
                            // read and validity checks, the switch and port parsing, the login
                            // path and the form load.
                            _licenseKeyGenerated = devicesAllowed;
                            _appExitEarly = true;
                        }
                    }
                    // Scans the file line by line until a valid key is found. Empty lines and
                    // lines starting with "'" are skipped. Each candidate is tried with the new
                    // separator, then the old one, and the separator is reset to new afterwards.
                    if (_licenseKeyGenerated == 0 && File.Exists(_apTchLicenseFile))
                    {
                        EventLog_WriteEntry(3, "MELRAVIA_IM-ACXService", "File.Exists(" + _apTchLicenseFile + ")");
                        MXSHARE.FOR_MXLIB._ernum = "00120";
                        FileStream aFile = new FileStream(_apTchLicenseFile, FileMode.Open);
                        StreamReader sr = new StreamReader(aFile, EncodingUtil._reader_streamEncoding);
                        string eachReadLine = sr.ReadLine();
                        MXSHARE.FOR_MXLIB._ernum = "00120D";
                        while (eachReadLine != null && _invalidLicenseKey)
                        {
                            if (eachReadLine.Length > 0 && eachReadLine.Substring(0, 1) != "'")
                            {
                                MXSHARE.FOR_MXLIB._ernum = "00120E";
                                regKey2._sepChr_toTry = regKey2._sepChrNew;
                                _invalidLicenseKey = !regKey2.isKeyValidLimit(eachReadLine, ref _devicesAllowed, ref expDateStr, ref expDateStr_Str);
                                if (_invalidLicenseKey)
                                {
                                    regKey2._sepChr_toTry = regKey2._sepChrWas;
                                    _invalidLicenseKey = !regKey2.isKeyValidLimit(eachReadLine, ref _devicesAllowed, ref expDateStr, ref expDateStr_Str);
                                }
                                regKey2._sepChr_toTry = regKey2._sepChrNew;
                            }
                            eachReadLine = sr.ReadLine();
                        }
                        MXSHARE.FOR_MXLIB._ernum = "00125";
                        sr.Close();
                        aFile.Close();
                    }
                    else
                    {
                        EventLog_WriteEntry(2, "MELRAVIA_IM-ACXService", "File.DoesNotExist(" + _apTchLicenseFile + ")");
                    }
                }
                catch (Exception ex2)
                {
                    // An exception while setting a trial is shown and ends Main. Any other
                    // exception marks the key invalid, so the check below stops the service.
                    if (regKey2.nowSettingATrialLicense())
                    {
                        MessageBox.Show(ex2.Message, "Error Setting Trial License");
                        return;
                    }
                    else
                        _invalidLicenseKey = true;
                }
                // Stops the service only when no key was generated in this run and no valid key
                // was read.
                if (_licenseKeyGenerated == 0 && _invalidLicenseKey)
                {
                    string source = "MELRAVIA_IM-ACXService";
                    string message = "MXLicenseFile: " + _apTchLicenseFile + " is invalid.";
                    writeEventErrorAndStopService(source, message);
                    return;
                }




                // A valid key with 0 or fewer days left marks the license invalid. The file is
                // rewritten with an instruction line and MAC output, opened without the append
                // flag used earlier, and the run is set to exit early.
                if (expDateStr <= 0)
                {
                    _invalidLicenseKey = true;
                    regKey2.openRedirectOutputTo(_apTchLicenseFile);

                    regKey2Aid._streamWritr.WriteLine("'Send this file to App-Techs to get your License Key.");
                    regKey2.do_MAC_ADDR_Output();
                    regKey2.closeRedirectOutputTo();
                    viewLicKey(true);
                    EventLog_WriteEntry(2, "MX:Program", "Invalid License Key. (" + expDateStr_Str + ")");
                    _appExitEarly = true;
                }
                else
                {
                    _initialLogMessage += "Expiration Date: " + expDateStr_Str + Environment.NewLine;
                    _initialLogMessage += "Maximum Device Mappings: " + _devicesAllowed + Environment.NewLine;
                }
                MXSHARE.FOR_MXLIB._ernum = "00130";

                // Second switch pass, which is skipped after key generation. It ends at the first
                // argument without a slash, leaving the index where positional port arguments
                // begin.
                for (argAccessed_fromWherever = 0; _licenseKeyGenerated == 0 && argAccessed_fromWherever < args.Length && args[argAccessed_fromWherever].StartsWith("/"); argAccessed_fromWherever++)
                {
                    string arg_toUpper = args[argAccessed_fromWherever].ToUpper();
                    string arg = args[argAccessed_fromWherever];

                    if (arg_toUpper.StartsWith(HELP_ID1) || arg_toUpper.StartsWith(HELP_ID2))
                    {
                        _help = false;
                        ArrayList helpAy = FormMain.fillHelpAy();
                        string helpMsg = "";
                        foreach (string eachLine in helpAy)
                            helpMsg += eachLine + Environment.NewLine;
                    }
                    else if (arg_toUpper.ToUpper().StartsWith(NOMILE_ID))
                    {
                        _noMilestone = true;
                    }
                    else if (arg_toUpper.ToUpper().StartsWith(ALARMREM_ID))
                    {
                        // Alarm mode 5 is later passed to openIniFile as a flag and also qualifies
                        // for the login path.
                        iniFileMX._appMode = 5;
                    }
                    else if (arg_toUpper.ToUpper().StartsWith(DMP_Y_ID))
                    {
                        iniFileMX._doorSys = "DMP";
                    }
                    else if (arg_toUpper.ToUpper().StartsWith(DMP_N_ID))
                    {
                        iniFileMX._doorSys = "MELRAVIA";
                    }
                    else if (arg_toUpper.StartsWith(MSGCTRL_ID))
                    {
                        // A bare "/M" sets level 2. "/M3" sets 3. A non-numeric suffix sets 0,
                        // because Int32.TryParse writes 0 on failure.
                        if (arg_toUpper.Length == MSGCTRL_ID.Length)
                        {
                            iniFileMX._logCtrl = 2;
                        }
                        else
                        {
                            Int32.TryParse(arg.Substring(MSGCTRL_ID.Length), out iniFileMX._logCtrl);
                        }
                    }
                    else if (arg_toUpper.ToUpper().StartsWith(INI_ID))
                    {
                        // The ini file name keeps its original case.
                        _inIniFileName = arg.Substring(INI_ID.Length);
                    }
                }
                MXSHARE.FOR_MXLIB._ernum = "00140";
                if (_licenseKeyGenerated == 0 && args.Length > (argAccessed_fromWherever + 2))
                {
                    iniFileMX._lstn_IPBrdg = "localhost";
                    if (!Int32.TryParse(args[argAccessed_fromWherever], out iniFileMX._localPort) || iniFileMX._localPort < 1)
                        iniFileMX._localPort = 85;
                    iniFileMX._remoteHost = args[argAccessed_fromWherever + 1];
                    if (!Int32.TryParse(args[argAccessed_fromWherever + 2], out iniFileMX._remotePort) || iniFileMX._remotePort < 1)
                        iniFileMX._remotePort = 7101;
                }
                else
                {
                    // With fewer positional arguments, or after key generation, fixed local
                    // defaults are used.
                    iniFileMX._lstn_IPBrdg = "localhost";
                    iniFileMX._localPort = 85;
                    iniFileMX._remoteHost = "127.0.0.1";
                    iniFileMX._remotePort = 7101;
                }

                MXSHARE.FOR_MXLIB._ernum = "00150";
                MXSHARE.FOR_MXLIB._ernum = "00155";
                EventLog_WriteEntry(3, "MELRAVIA_IM-ACXService", "Before: formMain = new FormMain();");
                formMain = new FormMain();
                EventLog_WriteEntry(3, "MELRAVIA_IM-ACXService", "After: formMain = new FormMain();");
                if (!_invalidLicenseKey)
                {
                    // The ini file is read only with a valid license, after the command-line port
                    // values above have been set.
                    formMain.openIniFile(_inIniFileName, iniFileMX._appMode == 5);
                    // An empty mUser compares below "!", which selects the login dialog and logs
                    // that the ini credentials need to be set.
                    USE_MIP_LOGINDIALOG = iniFileMX._mUser.CompareTo("!") < 0;
                    if (USE_MIP_LOGINDIALOG)
                    {
                        EventLog_WriteEntry(1, "MELRAVIA_IM-ACXService", "Error(ini mUser and password need set)");
                    }
                }
                MXSHARE.FOR_MXLIB._ernum = "00160";
                if (_EventLogDebugs)
                {
                    EventLog.WriteEntry("MELRAVIA_IM-ACXService", "ServiceMain() Running Form1_Load()MELRAVIA_IM-ACX.Program.mxService_Main();");
                }
                if (!_noMilestone)
                {
                    // The login path applies only to app modes 1 and 5 or the other mode flag
                    // tested here, with a valid license, no key generated in this run, and a
                    // remote method other than 3.
                    if (iniFileMX._appMode == 1 || iniFileMX.is_APPMODE_BOSCH2MILE || iniFileMX._appMode == 5)
                    {
                        if (_licenseKeyGenerated == 0 && !_invalidLicenseKey && USE_MIP_LOGINDIALOG && iniFileMX._remoteMethod != 3)
                        {
                            if (!_appExitEarly)
                            {
                                MXSHARE.FOR_MXLIB._ernum = "00162";
                                // Application.Run blocks until the dialog closes. The dialog
                                // reports its outcome through SetLoginResult.
                                DialogLoginForm dialogLoginForm = new DialogLoginForm(SetLoginResult);
                                MXSHARE.FOR_MXLIB._ernum = "00163";
                                Application.Run(dialogLoginForm);
                                MXSHARE.FOR_MXLIB._ernum = "00165";
                            }
                            // When the dialog was skipped because of _appExitEarly, or the login
                            // failed, Connected is false and Main returns.
                            if (!Connected)
                            {
                                // just release and let main  Service finish out 
                                return;
                            }
                            else
                            {
                                MXSHARE.FOR_MXLIB._ernum = "00170";
                                EventLog_WriteEntry(3, "MELRAVIA_IM-ACXService", "1Before: formMain.Form1_Load(null, null);");
                                formMain.Form1_Load(null, null);

                                EventLog.WriteEntry("MELRAVIA_IM-ACXService", "START: Loop here until shutdown.");

                                // Keeps Main's thread waiting, checking the service shutdown flag
                                // every 800 ms. After the flag is set, it waits about nine more
                                // seconds before returning.
                                while (!Service.MXPBridgeService._shuttingDown)
                                {
                                    System.Threading.Thread.Sleep(800);
                                }

                                EventLog.WriteEntry("MELRAVIA_IM-ACXService", "DONE: Loop here until shutdown.");
                                DateTime now_TimeHere_1 = System.DateTime.Now.AddSeconds(9);
                                while (now_TimeHere_1 > System.DateTime.Now)
                                {
                                    System.Threading.Thread.Sleep(800);
                                }
                                return;
                            }
                        }
                    }
                }
                // Paths that did not use the login dialog load the form directly unless an early
                // exit was requested.
                if (!_appExitEarly)
                {
                    MXSHARE.FOR_MXLIB._ernum = "00180";
                    EventLog_WriteEntry(1, "MELRAVIA_IM-ACXService", "2Before: formMain.Form1_Load(null, null);");
                    formMain.Form1_Load(null, null);
                    MXSHARE.FOR_MXLIB._ernum = "00185";
                }
            }
            catch (Exception eX1)
            {
                // Logs the last _ernum marker together with the message and stack trace at
                // importance 1.
                int sendTeoType = 1;
                string sendTo = "MX:Program";
                EventLog_WriteEntry(sendTeoType, sendTo, "Exception(lineCode:" + MXSHARE.FOR_MXLIB._ernum.ToString() + "): (" + MXSHARE.FOR_MXLIB._ernum + "): " + eX1.Message + eX1.StackTrace);
            }
        }
        /// <summary>
        /// Checks the parts in order and fails on the first bad one. The host must be non-empty,
        /// the port must be an integer from 10 to 500000 (so "80" passes and "5" fails), the user
        /// must be non-empty, and the password must meet the minimum length. The basic-auth flag
        /// must be "true" or "false" in any case.
        /// </summary>
        static bool x_mLoginValidEnough(int minLengthOfPassword)
        {
            bool rtnSuccess = true;
            int portNumByIntVal = -1;
            int port_min = 10;
            int port_max = 500000;
            if (x_remoteHost == null || x_remoteHost.Length < 1)
            {
                rtnSuccess = false;
            }
            else if (x_remotePort == null || x_remotePort.Length < 1 
                || !Int32.TryParse(x_remotePort, out portNumByIntVal) || (portNumByIntVal < port_min || portNumByIntVal > port_max))
            {
                rtnSuccess = false;
            }
            else if (x_user == null || x_user.Length < 1)
            {
                rtnSuccess = false;
            }
            else if (x_pass == null || x_pass.Length < minLengthOfPassword)
            {
                rtnSuccess = false;
            }
            else if (x_basicAuth == null || x_basicAuth.Length < 1 || (x_basicAuth.ToLower() != "true" && x_basicAuth.ToLower() != "false"))
            {
                rtnSuccess = false;
            }
            return rtnSuccess;
        }

        /// <summary>
        /// Callback handed to DialogLoginForm and stored in Connected.
        /// </summary>
        private static void SetLoginResult(bool connected)
        {
            Connected = connected;
        }

        static void viewLicKey(bool renameFile)
        {
        }

        /// <summary>
        /// Has two outputs. The event log gets a debug entry only while _EventLogDebugs is set and
        /// fewer than 5 entries have been written. The log file gets the message when its
        /// importance is at or below FormMain._EvntLog_WriteEntry, so a threshold of 3 accepts
        /// levels 1 to 3.
        /// </summary>
        public static void EventLog_WriteEntry(int mostImportant1_rarest5, string source, string message)
        {
            try
            {
                if (_EventLogDebugs && _EventLogsHere < _EventLogsHereMax)
                {
                    EventLog.WriteEntry(source, message);
                    _EventLogsHere++;
                }
                if (mostImportant1_rarest5 <= FormMain._EvntLog_WriteEntry)
                {
                    MXPBridgeSrvc.RemoveOldLogFiles.BraraTraLOGFILE(
                    true, source, message + Environment.NewLine, "MELRAVIA_IM-ACX",
                    iniFileMX._srvrLogDaysReady, _thisBaseDir, _logFileNameOnly, iniFileMX._srvcLogDays);
                }
            }
            catch (Exception ex_l)
            {
                // Failure entries share the same counter as debug entries. Once it reaches 10, a
                // single service stop is requested.
                if (_EventLogsHere < (_EventLogsHereMax * 2))
                {
                    EventLog.WriteEntry(source, ex_l.Message + "; " + message, EventLogEntryType.Error);
                    _EventLogsHere++;
                }
                else if (!_logFailStopRequested)
                {
                    // The flag is set before the stop call. If the nested EventLog_WriteEntry
                    // inside writeEventErrorAndStopService fails again, it finds the counter at
                    // the limit and the flag set, so it does not recurse.
                    _logFailStopRequested = true;
                    writeEventErrorAndStopService(source, "Stopping service.");
                }
            }
        }

        public static void System_Sleep(int millisecondsTimeout)
        {
            for (int beginNow = 0; beginNow <= millisecondsTimeout; beginNow += 5)
            {
            }
        }

        /// <summary>
        /// Writes an error entry, logs it again at importance 2, then stops the service through its
        /// controller. It returns true only when a controller was obtained.
        /// </summary>
        static bool writeEventErrorAndStopService(string source, string message)
        {
            EventLog.WriteEntry(source, message, EventLogEntryType.Error);
            EventLog_WriteEntry(2, source, message);
            System.ServiceProcess.ServiceController svcControl = Service.MXPBridgeService.thisServiceController();
            if (svcControl != null)
            {
                svcControl.Stop();
                return true;
            }
            else
            {
                EventLog.WriteEntry(source, "Could not reference thisServiceController to Stop this service.", EventLogEntryType.Error);
            }
            return false;
        }
    }
}
