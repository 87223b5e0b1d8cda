/*
 * Starts the bridge application, either as a desktop program or through mxService_Main. It first
 * looks at the command line for a camera-list mode and an optional '~'-separated login. It then
 * makes at most two passes over the license stage. That stage handles the encode and trial-builder
 * tool commands, may write a license file from positional arguments or a trial description, and
 * then checks the license file line by line. After that, Main applies '/' switches and the
 * positional port and host values, then runs the login dialog and the main form. Public static
 * fields carry this startup state to other classes, and EventLog_WriteEntry limits Windows event
 * log writes with a counter and app log writes by an importance level.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using MXSHARE;
using Microsoft.Win32;
using System.ServiceModel;
using K83Rqrd2023Aug4;

namespace MXPBridge
{
    /// <summary>
    /// Static holder for process-wide startup state. Main fills the public fields before FormMain
    /// is created and run, so code reading them later sees the values parsed from the command line
    /// and the license file.
    /// </summary>
    static class Program
    {

        /// <summary>
        /// The logs here maximum.
        /// </summary>
        private const int _EventLogsHereMax = 5;
        /// <summary>
        /// The remote host given with the command line login.
        /// </summary>
        public static string x_remoteHost = null;
        /// <summary>
        /// The x_remote port.
        /// </summary>
        public static string x_remotePort = null;
        /// <summary>
        /// The x_user.
        /// </summary>
        public static string x_user = null;
        /// <summary>
        /// The x_pass.
        /// </summary>
        public static string x_pass = null;
        /// <summary>
        /// The x_basic authentication.
        /// </summary>
        public static string x_basicAuth = null;
        /// <summary>
        /// The x_m login valid enough to try.
        /// </summary>
        public static bool x_mLoginValidEnoughToTry = false;

        /// <summary>
        /// The event logs here.
        /// </summary>
        private static int _EventLogsHere = 0;
        /// <summary>
        /// The this base dir.
        /// </summary>
        public static string _thisBaseDir = System.IO.Directory.GetCurrentDirectory();
        /// <summary>
        /// The pre existing lic file.
        /// </summary>
        private static bool _preExistingLicFile = false;
        /// <summary>
        /// The try it file encode one.
        /// </summary>
        private static string _tryItFileEncodeOne = "trialAcx1.xml";

        /// <summary>
        /// The debug grid flag.
        /// </summary>
        public static int _DBUG_EMLF_GRID = 1;
        /// <summary>
        /// The debug what.
        /// </summary>
        public static int _DBUG_WHAT = 0; // 0 - no debug prompting....
        /// <summary>
        /// Dbugs the specified and with.
        /// </summary>
        /// <param name="andWith_DBUG_WHAT">The debug flags to test.</param>
        /// <returns>true if any of the flags is set, false otherwise.</returns>
        public static bool _dbug(int andWith_DBUG_WHAT)
        {
            // Bitwise test, so several flags can be checked at once. With _DBUG_WHAT = 6 and a
            // mask of 2, 6 & 2 = 2 > 0 gives true. While _DBUG_WHAT keeps its default of 0, every
            // call returns false.
            return (0 < (_DBUG_WHAT & andWith_DBUG_WHAT));
        }
        /// <summary>
        /// mx the service_ main.
        /// </summary>
        public static void mxService_Main()
        {
            // The try keeps any exception thrown out of Main from leaving the service call; it is
            // written to the event log instead.
            try
            {
                System.Diagnostics.EventLog.WriteEntry("MELRAVIA_IM-ACXService", "ServiceMain() IN MELRAVIA_IM-ACX.Program.mxService_Main();");
                // A single empty argument has length 1 and does not start with '/'. Both switch
                // loops therefore stop at index 0, the positional port values take their defaults,
                // and license generation is skipped unless Check4Trial supplies replacement
                // arguments.
                string[] argsx = { "" };
                Main(argsx);
            }
            catch (System.Exception e1)
            {
                // Only the message is logged, not the stack trace.
                System.Diagnostics.EventLog.WriteEntry("MELRAVIA_IM-ACXService", "mxService_Main() Exception: " + e1.Message);
            }
        }
        /// <summary>
        /// The app exit early.
        /// </summary>
        public static bool _appExitEarly = false;
        /// <summary>
        /// The read to end counter.
        /// </summary>
        public static int _readToEndCounter = 0;
        /// <summary>
        /// The excep after.
        /// </summary>
        public static int excepAfter = 0;
        /// <summary>
        /// The initial log message.
        /// </summary>
        public static string _initialLogMessage = "";
        /// <summary>
        /// The devices allowed.
        /// </summary>
        public static int _devicesAllowed = 0;
        /// <summary>
        /// The g license key directory.
        /// </summary>
        private static string g_licenseKeyDirectory = "";
        /// <summary>
        /// The g license key file name.
        /// </summary>
        private static string g_licenseKeyFileName = "im-acx.lic";
        /// <summary>
        /// Passed with _thisBaseDir to the app log writer in EventLog_WriteEntry, so the log sits
        /// beside the license file in the starting directory.
        /// </summary>
        public static string _logFileNameOnly = "im-acxApp.log";
        /// <summary>
        /// The invalid license key.
        /// </summary>
        public static bool _invalidLicenseKey = true;
        /// <summary>
        /// The license key generated.
        /// </summary>
        public static int _licenseKeyGenerated = 0;
        /// <summary>
        /// The form main.
        /// </summary>
        public static FormMain formMain = null;
        /// <summary>
        /// Handles the Application_ ApplicationExit event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        public static void Application_ApplicationExit(object sender, EventArgs e)
        {
            // Subscribed at the start of Main, so the flag is set whichever form's message loop
            // ends the application.
            _ApplicationClosing = true;
        }
        /// <summary>
        /// Recomputed in Main only when the license is valid; together with the app mode it decides
        /// whether the login dialog runs before the main form.
        /// </summary>
        public static bool USE_MIP_LOGINDIALOG = true;
        /// <summary>
        /// Set by the /I: switch with its original case kept and passed to openIniFile; it stays
        /// null when that switch is absent.
        /// </summary>
        public static string _inIniFileName = null;

        #region /somethingCommandLineHandlers...
        /// <summary>
        /// In the shown code this is only ever reset to false, when a help switch is handled.
        /// </summary>
        public static bool _help = false;
        /// <summary>
        /// The no milestone flag.
        /// </summary>
        public static bool _noMilestone = false;
        /// <summary>
        /// The do rqst if right mode completed.
        /// </summary>
        public static bool _doRqstIfRightModeCompleted = false;

        #endregion /somethingCommandLineHandlers...


        #region Multiple-use, within-class filePaths
        /// <summary>
        /// The dmp to pbridge started where.
        /// </summary>
        public static int _dmpToMXPBrigeStartedWhere = _DMP_BEFORE_LocalSrvrPARSER;
        /// <summary>
        /// The dmp to pbridge needs started.
        /// </summary>
        public static bool _dmpToMXPBrigeNeedsStarted;
        /// <summary>
        /// The am p tch license file.
        /// </summary>
        public static string _apTchLicenseFile = "";
        #endregion Multiple-use, within-class filePaths

        #region MainCommandLineParams
        /// <summary>
        /// The MAC address command line parameter.
        /// </summary>
        private static string _macAdrCmdLinParam = "";
        #endregion MainCommandLineParams

        #region help/debugging/cmdLineParams all in 1 LOCATION

        #region help/debugging
        /// <summary>
        /// The event log debugs.
        /// </summary>
        public static bool _EventLogDebugs = false;
        /// <summary>
        /// The _use debug_ off.
        /// </summary>
        public const int _useDebug_OFF = 0;
        /// <summary>
        /// The _use debug_ acm.
        /// </summary>
        public const int _useDebug_ACM = 0;
        /// <summary>
        /// The _use debug_ d m p2 milstn.
        /// </summary>
        public const int _useDebug_DMP2MILSTN = 1;
        /// <summary>
        /// Belongs to the same numbered scale as the other _useDebug_ constants; _usingDebugger
        /// selects one of them.
        /// </summary>
        public const int _useDebug_SMRTCLI2DMP = 2;
        public const int _useDebug_DMP_N = 3;
        /// <summary>
        /// The _use debug_ build30 lic.
        /// </summary>
        public const int _useDebug_Build30Lic = 4;
        /// <summary>
        /// The _use debug_ check for build try.
        /// </summary>
        public const int _useDebug_Check4Trial = 5;
        /// <summary>
        /// The try all out
        /// </summary>
        public const int _useDebug_TryAllOut = 6;

        /// <summary>
        /// The _prompt option to use trial.
        /// </summary>
        private const bool _promptOptionToUseTrial = false;
        /// <summary>
        /// The _using debugger.
        /// </summary>
        public const int _usingDebugger = _useDebug_Check4Trial;
        /// <summary>
        /// The _try it file build lic.
        /// </summary>
        private const string _tryItFileBuildLic = "trialAcx.xml";
        /// <summary>
        /// The _try it file rename to temporary.
        /// </summary>
        private const string _tryItFileRenameToTemp = "trialAcxInternalTemp.xml";
        /// <summary>
        /// The _try it file all tries.
        /// </summary>
        private const string _tryItFileAllTries = "trialAcx9.xml";
        /// <summary>
        /// The _try it all out pw.
        /// </summary>
        private const string _tryItAllOutPW = "triAllmxp";

        /// <summary>
        /// The _try it encode all in file.
        /// </summary>
        private const string _tryItEncodeAllInFile = "triEncode";

        /// <summary>
        /// The _FOR c e_ defaul t_ emails.
        /// </summary>
        public const bool _FORCESEND_DEFAULTEMAILS = false;
        #endregion help/debugging

        #region commandLine/myProtocol
        /// <summary>
        /// The HE l p_ i d1.
        /// </summary>
        public const string HELP_ID1 = "/?";
        /// <summary>
        /// The HE l p_ i d2.
        /// </summary>
        public const string HELP_ID2 = "/HELP";
        /// <summary>
        /// The no mile_ id.
        /// </summary>
        public const string NOMILE_ID = "/NOMILE";
        /// <summary>
        /// The ms g c t r l_ id.
        /// </summary>
        public const string MSGCTRL_ID = "/M";
        /// <summary>
        /// The ala r mrem_ id.
        /// </summary>
        public const string ALARMREM_ID = "/A";
        /// <summary>
        /// The DMP yes id.
        /// </summary>
        public const string DMP_Y_ID = "/DMP:Y";
        /// <summary>
        /// The DMP no id.
        /// </summary>
        public const string DMP_N_ID = "/DMP:N";
        /// <summary>
        /// The license key file id.
        /// </summary>
        public const string LICENSEKEY_ID = "/L:";

        /// <summary>
        /// The ini_ id.
        /// </summary>
        public const string INI_ID = "/I:";

        /// <summary>
        /// Used as the initial value of _dmpToMXPBrigeStartedWhere, which is why it is a
        /// compile-time constant.
        /// </summary>
        public const int _DMP_BEFORE_LocalSrvrPARSER = 1;

        #endregion commandLine/myProtocol

        #endregion help/debugging/cmdLineParams all in 1 LOCATION

        /// <summary>
        /// The main.
        /// </summary>
        /// <param name="args">String[].</param>
        [STAThread]
        static void Main(string[] args)
        {
            foreach (string s in args)
            {
                // A GETCAMS or OUTFILE argument switches to list-cameras-and-exit mode; all text
                // after the first ':' becomes the output file, including any further ':'.
                if (s.ToUpper().Contains("GETCAMS") || s.ToUpper().Contains("OUTFILE"))
                {
                    // Setting the FormMain flag here also enables the MLOGIN scan below, because
                    // that scan runs only in camera-list mode.
                    FormMain._getCamListAndExit = true;
                    string[] filePath_ay = s.Split(new char[] { ':' }, 2);
                    if (filePath_ay.Length > 1)
                    {
                        // An argument such as "GETCAMS:" with nothing after the colon still turns
                        // on the mode but leaves the FormMain output file unchanged.
                        if (filePath_ay[1].Length > 0)
                        {
                            FormMain._getCamListToFile = filePath_ay[1];
                        }
                    }
                    // Only the first matching argument is used; later GETCAMS or OUTFILE arguments
                    // are ignored.
                    break;
                }
            }
            if (FormMain._getCamListAndExit)
            {
                // The argument is upper-cased before the prefix test, so "mlogin:" also matches.
                // The values taken after the prefix keep their original case because the substring
                // comes from s.
                string maxMLoginLit = "MLOGIN:";
                foreach (string s in args)
                {
                    if (s.ToUpper().StartsWith(maxMLoginLit))
                    {
                        // Needs more than 14 characters in all, that is at least 8 after the
                        // 7-character prefix. "MLOGIN:h~99~u~p~true" is 20 characters and passes.
                        if (s.Length > (maxMLoginLit.Length + 7))
                        {
                            string args2 = s.Substring(maxMLoginLit.Length);
                            // Fields are host~port~user~password~basicAuth by position; anything
                            // after the fifth field is ignored.
                            string[] args2_ay = args2.Split('~');
                            if (args2_ay.Length >= 5)
                            {
                                x_remoteHost = args2_ay[0];
                                x_remotePort = args2_ay[1];
                                x_user = args2_ay[2];
                                x_pass = args2_ay[3];
                                x_basicAuth = args2_ay[4];
                                // A minimum of 1 means any non-empty password passes the length
                                // check.
                                int minLengthOfPassword = 1;
                                // The result only records whether the five values look usable; no
                                // connection is attempted here.
                                x_mLoginValidEnoughToTry = x_mLoginValidEnough(minLengthOfPassword);
                            }
                            // The scan stops at the first MLOGIN argument long enough to parse,
                            // even if it had fewer than five fields, so later MLOGIN arguments are
                            // never read.
                            break;
                        }
                    }
                }
            }
            // Subscribed before any Application.Run so that _ApplicationClosing is set whichever
            // message loop ends.
            System.Windows.Forms.Application.ApplicationExit += new System.EventHandler(Application_ApplicationExit);
            // args can be replaced by trial arguments during a pass; this saved reference lets the
            // second pass start again from the real command line.
            string[] argsOriginal = args;
            // The loop runs at most twice. The unconditional break at its end stops after the
            // first pass, unless a license was just generated and the user chose to start now, in
            // which case continue re-reads the new license on pass 2.
            for (int dummyRun = 1; dummyRun <= 2; dummyRun++)
            {

                // Restoring the original arguments makes the second pass treat the command line as
                // a normal start and not as a generation request built from trial values.
                if (dummyRun == 2) args = argsOriginal;

                {
                    g_licenseKeyDirectory = _thisBaseDir;
                    // Makes sure the directory ends with a backslash so that plain concatenation
                    // with the file name forms a path, for example "C:\app" becomes "C:\app\".
                    if (!g_licenseKeyDirectory.Substring(g_licenseKeyDirectory.Length - 1).Equals(@"\"))
                    {
                        g_licenseKeyDirectory += @"\";
                    }
                    EventLog_WriteEntry(2, "MELRAVIA_IM-ACXService", "ServiceMain() IN MELRAVIA_IM-ACX.Program.Main(args["
                        + args.Length + "]);");
                    // Checked again on each pass. This flag decides whether the SDK environments
                    // are initialized and whether Check4Trial is tried at all.
                    _preExistingLicFile = System.IO.File.Exists(g_licenseKeyDirectory + g_licenseKeyFileName);
                    // Fixed at false, so only the first argument can select the encode command.
                    bool returnAlways = false;
                    string progressFilePath;
                    // Case-insensitive match of the first argument to _tryItEncodeAllInFile; this
                    // tool mode returns before any license or UI work.
                    if (returnAlways || ((args.Length > 0) && args[0].ToUpper().Equals(_tryItEncodeAllInFile.ToUpper())))
                    {
                        // An optional second argument replaces the default file name given to
                        // encodeAllInFile, and Notepad opens that same name.
                        if ((args.Length > 1) && (args[1].Length > 0)) _tryItFileEncodeOne = args[1];
                        // Notepad opens only when encodeAllInFile returns a positive count; Main
                        // returns either way.
                        if (regKey2.encodeAllInFile(_tryItFileEncodeOne, out progressFilePath, _tryItFileRenameToTemp) > 0)
                        {
                            System.Diagnostics.Process n1per = new System.Diagnostics.Process
                            {
                                StartInfo = { FileName = "Notepad.exe", Arguments = _tryItFileEncodeOne }
                            };
                            n1per.Start();

                        }
                        return;
                    }
                    // try 2
                    string[] argsTry2 = null;
                    // Check4Trial runs only when no license file exists yet at the default or
                    // previously chosen path.
                    if (!_preExistingLicFile) argsTry2 = regKey2.Check4Trial(_tryItFileBuildLic, out progressFilePath);
                    // A usable trial needs more than three values, matching the four-argument
                    // layout that triggers the overwrite prompt below.
                    if ((argsTry2 != null) && argsTry2.Length > 3)
                    {
                        // The values are copied into a new array, so argsOriginal still refers to
                        // the real command line.
                        args = new string[argsTry2.Length];
                        for (int i = 0; i < argsTry2.Length; i++)
                        {
                            args[i] = argsTry2[i];
                        }
                        // Elements 0, 1 and 3 are passed; element 2 is not used by this call.
                        regKey2.findRegKTrial(argsTry2[0], argsTry2[1], argsTry2[3]);
                    }

                    // Stays at -1 unless generation or the license check sets it; the check after
                    // the license block treats any value of 0 or less as an invalid license.
                    double expirationDate = -1;
                    string expirationDateLbl = "Expiration Date Not Found";
                    // Exact, case-sensitive comparison, unlike the encode command above. This mode
                    // also returns before any license or UI work.
                    if ((args.Length > 0) && (args[0] == _tryItAllOutPW))
                    { // nothing may come before this or be above this ELSE
                        bool onlyIfFalse = false;
                        try
                        {
                            // Notepad opens the output only when this returns true. An exception
                            // is shown in a message box, and Main still returns.
                            onlyIfFalse = regKey2.OutputAllTrialLicBuilders(_tryItFileAllTries);

                        }
                        catch (System.Exception ex)
                        {
                            MessageBox.Show(ex.Message, "Error Outputting All Trial Builders");
                        }
                        if (onlyIfFalse)
                        {
                            System.Diagnostics.Process n1per = new System.Diagnostics.Process
                            {
                                StartInfo = { FileName = "Notepad.exe", Arguments = _tryItFileAllTries }
                            };
                            n1per.Start();

                        }

                        return;
                    }
                    else
                    {
                        // _ernum is a progress marker set before each stage, so the outer catch
                        // can report which stage threw.
                        MXSHARE.FOR_MXLIB._ernum = "00100";
                        try
                        {
                            // The three SDK environments are initialized only when a license file
                            // already existed and no trial license is being set.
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
                            EventLog_WriteEntry(4, "MELRAVIA_IM-ACXService", "(args[" + args?.Length + "]) Before: check for custom licenseKeyFileName.");
                            int i;
                            // Only leading arguments that start with '/' are scanned; the first
                            // argument without it ends the scan. A command line that starts with a
                            // positional value skips every switch.
                            for (i = 0; (i < args.Length) && args[i].StartsWith("/"); i++)
                            {
                                string argUpper = args[i].ToUpper();
                                string arg = args[i];

                                if (argUpper.ToUpper().StartsWith(LICENSEKEY_ID))
                                {
                                    // The file name keeps its original case and is relative to
                                    // g_licenseKeyDirectory; when /L: appears more than once, the
                                    // last one wins.
                                    g_licenseKeyFileName = arg.Substring(LICENSEKEY_ID.Length);
                                }
                            }
                            // This one path is used for writing a generated key, reading keys and
                            // writing the license request.
                            _apTchLicenseFile = g_licenseKeyDirectory + g_licenseKeyFileName;
                            string _KDLimitStr = "?";
                            string expirationDateStr = "?";
                            try
                            {
                                // With i2 at 0, the positional license arguments are args[0]
                                // command, args[1] MAC, args[2] device limit and args[3] days.
                                int i2 = 0;
                                MXSHARE.FOR_MXLIB._ernum = "00115";
                                // More than three arguments can mean a trial overwrite; otherwise
                                // trial state is cleared so a short command line never builds a
                                // trial license.
                                if (args.Length > (i2 + 3))
                                {
                                    // This existence test uses the bare file name, so it resolves
                                    // against the process's current directory, not against
                                    // g_licenseKeyDirectory.
                                    if (regKey2.nowSettingATrialLicense() && System.IO.File.Exists(g_licenseKeyFileName))
                                    {
                                        // No keeps the existing license: the trial description
                                        // file is renamed and trial mode is cleared. Yes renames
                                        // the existing license file so the trial license can take
                                        // its place.
                                        if (MessageBox.Show("Your Product is ALREADY LICENSED."
                                         + System.Environment.NewLine + System.Environment.NewLine
                                         + "Would you like to OVERWRITE your Existing License"
                                         + System.Environment.NewLine
                                         + "WITH a " + regKey2.trialDaysAllow + " day TRIAL License?"
                                        , "License Option", System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.No)
                                        {
                                            SharedFiles.myTools.RenameFileToSafeBackupName("", _tryItFileBuildLic, false);
                                            regKey2.setToNotRegKTrial();
                                        }
                                        else
                                        {
                                            SharedFiles.myTools.RenameFileToSafeBackupName(g_licenseKeyDirectory, g_licenseKeyFileName, false);
                                        }
                                    }
                                }
                                else
                                {
                                    regKey2.setToNotRegKTrial();
                                }
                                if (args.Length >= (i2 + 2))
                                {
                                    // Generation needs at least two arguments and either a first
                                    // argument equal, upper-cased, to regk() or regk_alt(), or
                                    // active trial mode.
                                    if (args[i2].ToUpper().Equals(regKey2.regk()) || args[i2].ToUpper().Equals(regKey2.regk_alt()) || (regKey2.nowSettingATrialLicense()))
                                    {
                                        MXSHARE.FOR_MXLIB._ernum = "00116";
                                        // One device is the default when the third argument is
                                        // missing or not numeric.
                                        int _maxKDuser = 1;

                                        if (args.Length >= (i2 + 3))
                                        {
                                            int RDPLimit = 1;
                                            // For example "25" gives 25 devices, while "abc" falls
                                            // back to 1.
                                            if (Int32.TryParse(args[i2 + 2], out RDPLimit))
                                            {
                                                _maxKDuser = RDPLimit;
                                            }
                                            else _maxKDuser = 1;
                                        }
                                        if (regKey2.nowSettingATrialLicense())
                                        {
                                            // In trial mode this may change _maxKDuser through the
                                            // ref argument. A non-empty returned text is shown so
                                            // the user sees the altered limit.
                                            string alterMaxDevices = regKey2.trialDevicesAllow(ref _maxKDuser);
                                            if ((alterMaxDevices != null) && (alterMaxDevices.Length > 0))
                                            {
                                                MessageBox.Show(alterMaxDevices, "Devices Allowed Altered");
                                            }
                                        }
                                        _KDLimitStr = _maxKDuser.ToString();
                                        // Days come from three sources. With fewer than four
                                        // arguments the default is 31 days. A non-numeric fourth
                                        // argument gives 30. Trial mode always uses
                                        // trialDaysAllow.
                                        double expirationDays = 31;
                                        if (regKey2.nowSettingATrialLicense())
                                        {

                                            expirationDays = regKey2.trialDaysAllow;
                                        }
                                        else if (args.Length >= (i2 + 4))
                                        {
                                            double result = 1;
                                            // Parsed as a double, so fractional days such as "7.5"
                                            // are accepted.
                                            if (double.TryParse(args[i2 + 3], out result))
                                            {
                                                expirationDays = result;
                                            }
                                            else expirationDays = 30;
                                        }
                                        // Copying the days here gives expirationDate a value for
                                        // the checks that follow generation.
                                        expirationDate = expirationDays;
                                        MXSHARE.FOR_MXLIB._ernum = "00118";
                                        if (regKey2.nowSettingATrialLicense())
                                        {
                                            // A trial uses the trial MAC value; otherwise the
                                            // second command-line argument is the MAC.
                                            _macAdrCmdLinParam = regKey2.trialMacAddr;
                                        }
                                        else
                                        {
                                            _macAdrCmdLinParam = args[i2 + 1];
                                        }
                                        bool keysPadded = false;
                                        // Builds the key from the MAC, device limit and days; the
                                        // same key is paired with the MAC into the one license
                                        // line below.
                                        string regkey_GUID_exprDate_newer = regKey2.makeRegistrationKeyLimit(_macAdrCmdLinParam, _maxKDuser, expirationDays, ref keysPadded);
                                        string licKeyIDpair = null;
                                        if (regKey2.nowSettingATrialLicense())
                                        {
                                            // The license line has the form MAC, colon, key, the
                                            // same form the reading loop later validates.
                                            licKeyIDpair = regKey2.trialMacAddr + ":" + regkey_GUID_exprDate_newer;
                                        }
                                        else
                                        {
                                            licKeyIDpair = args[i2 + 1] + ":" + regkey_GUID_exprDate_newer;
                                        }
                                        bool isTRCrossPlat = true;
                                        // Opens the shared writer regKey2Aid._streamWritr on the
                                        // license file. It must be closed before the trial file is
                                        // renamed and before any later pass reads the license.
                                        regKey2.openRedirectOutputTo(_apTchLicenseFile, isTRCrossPlat);
                                        // A days value of exactly 1564 writes "(always active)" in
                                        // place of a date. Any other value gives now plus that
                                        // many days, for example 30 days from today.
                                        if (expirationDays == 1564)
                                        {
                                            expirationDateStr = "(always active)";
                                            // Informational lines start with an apostrophe, and
                                            // the reading loop skips such lines.
                                            regKey2Aid._streamWritr.WriteLine("' Expiration Date: " + "(always active)");
                                        }
                                        else
                                        {
                                            DateTime expireDateTime = DateTime.Now.AddDays(expirationDays);
                                            expirationDateStr = expireDateTime.ToShortDateString();
                                            regKey2Aid._streamWritr.WriteLine("' Expiration Date: " + expireDateTime.ToShortDateString());
                                        }
                                        regKey2Aid._streamWritr.WriteLine("' Maximum Device Mappings: " + _maxKDuser.ToString());
                                        // BitConverter gives dash-separated hex, for example bytes
                                        // 0A,1B become "0A-1B", and the Replace turns it into
                                        // "0A1B" so it can be compared with the MAC argument.
                                        byte[] adrBytes = regKey2.strToByteAy(regKey2._nonRestrictedMAC);
                                        string amLK_macAdrHex = BitConverter.ToString(adrBytes).Replace("-", string.Empty);
                                        // A MAC argument equal to the _nonRestrictedMAC hex, or
                                        // any trial, adds the note that the key fits any MAC
                                        // address.
                                        if (_macAdrCmdLinParam.Equals(amLK_macAdrHex) || (regKey2.nowSettingATrialLicense()))
                                        {
                                            regKey2Aid._streamWritr.WriteLine("' This License Key is valid for any MAC Address.");
                                        }
                                        else
                                        {
                                            regKey2Aid._streamWritr.WriteLine("' PW generated lic key from MAC Address: " + _macAdrCmdLinParam);
                                        }

                                        regKey2Aid._streamWritr.WriteLine(licKeyIDpair);
                                        regKey2.closeRedirectOutputTo();
                                        // After a trial license is written, the trial description
                                        // file is renamed to a backup name.
                                        if (regKey2.nowSettingATrialLicense()) SharedFiles.myTools.RenameFileToSafeBackupName("", _tryItFileBuildLic, false);

                                        string[] msg = { "This free license provided courtesy of MELRAVIA.",  //0
                                        "",
                                        "Application ready for use.",
                                        "",
                                        "Device maximum: " + _KDLimitStr,
                                        "Expiration date: " + expirationDateStr,
                                        "",
                                        "Please restart application to invoke new license."};

                                        // The dialog tells the user a new license was generated
                                        // and lets them start now or later; its _doIt flag is read
                                        // below.
                                        FormStartNowLater lateOption = new FormStartNowLater(msg, "License Generated",
                                            "Start Program", true);
                                        lateOption.ShowDialog(FormMain._this);

                                        bool doIt = lateOption._doIt;
                                        // Start now clears trial mode and begins pass 2 with the
                                        // original arguments, which reads and checks the file just
                                        // written.
                                        if (doIt == true)
                                        {
                                            regKey2.setToNotRegKTrial();
                                            continue;
                                        }
                                        else
                                        {
                                            // A non-zero _licenseKeyGenerated suppresses the
                                            // license read, the switch and port parsing, and the
                                            // login path, and _appExitEarly keeps the main form
                                            // from running.
                                            _licenseKeyGenerated = _maxKDuser;
                                            _appExitEarly = true;
                                        }
                                    }
                                }
                                // The file is read only when nothing was generated in this pass.
                                if ((_licenseKeyGenerated == 0) && System.IO.File.Exists(_apTchLicenseFile))
                                {
                                    EventLog_WriteEntry(3, "MELRAVIA_IM-ACXService", "File.Exists(" + _apTchLicenseFile + ")");

                                    MXSHARE.FOR_MXLIB._ernum = "00120";
                                    System.IO.FileStream licFileStrm = new System.IO.FileStream(_apTchLicenseFile, System.IO.FileMode.Open);
                                    System.IO.StreamReader licF_readr = new System.IO.StreamReader(licFileStrm, EncodingUtil._reader_streamEncoding);
                                    string amLK_inLine = licF_readr.ReadLine();
                                    MXSHARE.FOR_MXLIB._ernum = "00120D";
                                    // Reading stops at the first valid line or at end of file, so
                                    // later lines are not looked at once a key passes.
                                    while ((amLK_inLine != null) && _invalidLicenseKey)
                                    {
                                        // Empty lines and lines starting with an apostrophe, which
                                        // are the written notes, are skipped.
                                        if (amLK_inLine.Length > 0 && (!(amLK_inLine.Substring(0, 1).Equals(@"'"))))
                                        {
                                            MXSHARE.FOR_MXLIB._ernum = "00120E";
                                            // Each line is tried with the new separator and then
                                            // the old one. The separator is reset to new
                                            // afterwards so the next line starts the same way.
                                            regKey2._sepChr_toTry = regKey2._sepChrNew;
                                            // Through ref arguments, a valid key also fills in the
                                            // device count, expirationDate and the date label used
                                            // by the messages below.
                                            _invalidLicenseKey = !(regKey2.isKeyValidLimit(amLK_inLine, ref _devicesAllowed, ref expirationDate, ref expirationDateLbl));
                                            if (_invalidLicenseKey)
                                            {
                                                regKey2._sepChr_toTry = regKey2._sepChrWas;
                                                _invalidLicenseKey = !(regKey2.isKeyValidLimit(amLK_inLine, ref _devicesAllowed, ref expirationDate, ref expirationDateLbl));
                                            }
                                            regKey2._sepChr_toTry = regKey2._sepChrNew;
                                        }
                                        amLK_inLine = licF_readr.ReadLine();
                                    }
                                    MXSHARE.FOR_MXLIB._ernum = "00125";
                                    licF_readr.Close();
                                    licFileStrm.Close();
                                }
                                else
                                {
                                    EventLog_WriteEntry(2, "MELRAVIA_IM-ACXService", "File.DoesNotExist(" + _apTchLicenseFile + ")");
                                }
                            }
                            catch (System.Exception e1)
                            {
                                // A failure while setting a trial is shown to the user and breaks
                                // out of the pass loop, which ends Main.
                                if (regKey2.nowSettingATrialLicense())
                                {
                                    System.Windows.Forms.MessageBox.Show(e1.Message, "Error Setting Trial License");
                                    break;
                                }
                                // Any other failure counts as an invalid license, which leads to
                                // the license request branch below.
                                _invalidLicenseKey = true;
                            }

                            // Visual styles are enabled only on the first pass and before a form
                            // is shown, unless MessageBoxCP.wasCalled is already set.
                            if ((_licenseKeyGenerated == 0) && (!MXPBridge.MessageBoxCP.wasCalled) && (dummyRun == 1))
                            {
                                System.Windows.Forms.Application.EnableVisualStyles();
                                System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
                            }
                            // With nothing generated and no valid key, the license file is
                            // overwritten with a request holding the machine's MAC output. The
                            // file is then opened for the user and the app is marked to exit.
                            if ((_licenseKeyGenerated == 0) && _invalidLicenseKey)
                            {
                                if (_EventLogDebugs)
                                {
                                    System.Diagnostics.EventLog.WriteEntry("MELRAVIA_IM-ACXService", "_invalidLicenseKey: Please view(" + _apTchLicenseFile + ")");
                                }
                                EventLog_WriteEntry(1, "MELRAVIA_IM-ACXService", "_invalidLicenseKey: Please view(" + _apTchLicenseFile + ")");
                                regKey2.openRedirectOutputTo(_apTchLicenseFile);
                                regKey2Aid._streamWritr.WriteLine("'Send this file to App-Techs to get your License Key.");
                                regKey2.do_MAC_ADDR_Output();
                                regKey2.closeRedirectOutputTo();
                                // viewLicKey(true) renames the just-written request file to a
                                // backup name and opens that renamed file in Notepad;
                                // g_licenseKeyFileName takes the new name.
                                viewLicKey(true);
                                System.Windows.Forms.MessageBox.Show("Invalid License Key. The Application will now close.", "_invalidLicenseKey");
                                _appExitEarly = true;
                            }
                            else if (expirationDate <= 0)
                            {
                                _invalidLicenseKey = true;
                                regKey2.openRedirectOutputTo(_apTchLicenseFile);
                                regKey2Aid._streamWritr.WriteLine("'Send this file to App-Techs to get your License Key.");
                                regKey2.do_MAC_ADDR_Output();
                                regKey2.closeRedirectOutputTo();
                                viewLicKey(true);
                                System.Windows.Forms.MessageBox.Show("Invalid License Key. (" + expirationDateLbl + ")", "_invalidLicenseKey");
                                _appExitEarly = true;
                            }
                            else
                            {
                                // For a valid license, the expiration label and device limit go
                                // into _initialLogMessage.
                                _initialLogMessage += "Expiration Date: " + expirationDateLbl + System.Environment.NewLine;
                                _initialLogMessage += "Maximum Device Mappings: " + _devicesAllowed + System.Environment.NewLine;
                            }
                            MXSHARE.FOR_MXLIB._ernum = "00130";
                            // Switches are read again, now for behavior, using the same
                            // leading-'/' rule. When the loop ends, i points at the first
                            // positional argument.
                            for (i = 0; (_licenseKeyGenerated == 0) && (i < args.Length) && args[i].StartsWith("/"); i++)
                            {
                                string argUpper = args[i].ToUpper();
                                string arg = args[i];
                                if (argUpper.StartsWith(HELP_ID1) || argUpper.StartsWith(HELP_ID2))
                                {
                                    // Help text comes from FormMain.fillHelpAy and is shown one
                                    // line per entry in a message box.
                                    _help = false;
                                    ArrayList AMhelpAy = FormMain.fillHelpAy();
                                    string outStrHelp = "";
                                    foreach (string amHelpLn in AMhelpAy) outStrHelp += amHelpLn + System.Environment.NewLine;
                                    MessageBox.Show(outStrHelp,
                                        "MELRAVIA_IM-ACX Command Line Help");
                                }
                                else if (argUpper.ToUpper().StartsWith(NOMILE_ID))
                                {
                                    _noMilestone = true;
                                }
                                else if (argUpper.ToUpper().StartsWith(ALARMREM_ID))
                                { // appMode = 5
                                    // Prefix match, so any argument starting with /A sets app mode
                                    // 5. That mode later makes openIniFile receive true and
                                    // qualifies for the login dialog.
                                    iniFileMX._appMode = 5;
                                }
                                else if (argUpper.ToUpper().StartsWith(DMP_Y_ID))
                                {
                                    // /DMP:Y and /DMP:N set the door system value; the same prefix
                                    // rule applies.
                                    iniFileMX._doorSys = "DMP";
                                }
                                else if (argUpper.ToUpper().StartsWith(DMP_N_ID))
                                {
                                    iniFileMX._doorSys = "MELRAVIA";
                                }

                                else if (argUpper.StartsWith(MSGCTRL_ID))
                                {
                                    // "/M" alone sets log control 2. "/M3" sets 3. A non-numeric
                                    // suffix makes TryParse set the value to 0.
                                    if (argUpper.Length == MSGCTRL_ID.Length)
                                    {
                                        iniFileMX._logCtrl = 2;
                                    }
                                    else
                                    {
                                        Int32.TryParse(argUpper.Substring(MSGCTRL_ID.Length), out iniFileMX._logCtrl);
                                    }
                                }
                                else if (argUpper.ToUpper().StartsWith(INI_ID))
                                {
                                    // The ini file name keeps its original case because it is cut
                                    // from arg, not from the upper-cased copy.
                                    _inIniFileName = arg.Substring(INI_ID.Length);
                                }
                            }
                            MXSHARE.FOR_MXLIB._ernum = "00140";
                            // Three positional values after the switches set local port, remote
                            // host and remote port. For example "/NOMILE 90 host 7000" gives i = 1
                            // and a length of 4, which is greater than 3.
                            if ((_licenseKeyGenerated == 0) && (args.Length > i + 2))
                            {
                                iniFileMX._lstn_IPBrdg = "localhost";
                                // A non-numeric or non-positive local port falls back to 85.
                                if (!Int32.TryParse(args[i + 0], out iniFileMX._localPort) || iniFileMX._localPort < 1)
                                    iniFileMX._localPort = 85;

                                iniFileMX._remoteHost = args[i + 1];
                                // A non-numeric or non-positive remote port falls back to 7101.
                                if (!Int32.TryParse(args[i + 2], out iniFileMX._remotePort) || iniFileMX._remotePort < 1)
                                    iniFileMX._remotePort = 7101;
                            }
                            else
                            {
                                // Without three positional values, or after a license was
                                // generated, the listen and remote settings take fixed local
                                // defaults.
                                iniFileMX._lstn_IPBrdg = "localhost";
                                iniFileMX._localPort = 85;
                                iniFileMX._remoteHost = "127.0.0.1";
                                iniFileMX._remotePort = 7101;
                            }

                            MXSHARE.FOR_MXLIB._ernum = "00150";
                            MXSHARE.FOR_MXLIB._ernum = "00155";
                            EventLog_WriteEntry(3, "MELRAVIA_IM-ACXService", "Before: formMain = new FormMain();");

                            // The main form is created only after the ini fields above are set.
                            formMain = new FormMain();
                            EventLog_WriteEntry(3, "MELRAVIA_IM-ACXService", "After: formMain = new FormMain();");
                            formMain.Text = "MELRAVIA IM-ACX";
                            if (!_invalidLicenseKey)
                            {

                                // The ini file is opened only for a valid license; app mode 5 is
                                // passed as a flag.
                                formMain.openIniFile(_inIniFileName, (iniFileMX._appMode == 5));

                                // An empty _mUser compares less than "!", so an empty user name
                                // keeps the login dialog enabled.
                                USE_MIP_LOGINDIALOG = iniFileMX._mUser.CompareTo("!") < 0;
                            }
                            MXSHARE.FOR_MXLIB._ernum = "00160";
                            if (_EventLogDebugs)
                            {
                                System.Diagnostics.EventLog.WriteEntry("MELRAVIA_IM-ACXService", "ServiceMain() Running Form1_Load()" +
                                    "MELRAVIA_IM-ACX.Program.mxService_Main();");
                            }
                            if (!_noMilestone)
                            {
                                // The login path applies only to app modes 1 and 5 or when the
                                // BOSCH2MILE mode flag is set, and /NOMILE bypasses it entirely.
                                if (iniFileMX._appMode == 1
                                    || (iniFileMX.is_APPMODE_BOSCH2MILE)
                                    || (iniFileMX._appMode == 5))
                                {
                                    // A remote method of 3 skips the login dialog and goes to the
                                    // plain form start below.
                                    if ((_licenseKeyGenerated == 0) && (!_invalidLicenseKey) && USE_MIP_LOGINDIALOG
                                        && (iniFileMX._remoteMethod != 3))
                                    {
                                        if (!_appExitEarly)
                                        {
                                            MXSHARE.FOR_MXLIB._ernum = "00162";
                                            VideoOS.Platform.SDK.UI.LoginDialog.DialogLoginForm form = new VideoOS.Platform.SDK.UI.LoginDialog.DialogLoginForm(SetLoginResult);
                                            MXSHARE.FOR_MXLIB._ernum = "00163";
                                            // The login dialog runs its own message loop, and its
                                            // callback SetLoginResult records whether it
                                            // connected.
                                            System.Windows.Forms.Application.Run(form);
                                            MXSHARE.FOR_MXLIB._ernum = "00165";
                                        }
                                        // The main form runs only after a successful login. The
                                        // break that follows ends the pass either way, so the
                                        // plain form start below is not reached on this path.
                                        if (Connected)
                                        {
                                            MXSHARE.FOR_MXLIB._ernum = "00170";
                                            System.Windows.Forms.Application.Run(formMain);
                                            MXSHARE.FOR_MXLIB._ernum = "00175";
                                        }
                                        break;
                                    }
                                }
                            }

                            // This is the path for a normal start without the login dialog, and it
                            // is skipped when the app is marked to exit early.
                            if (!_appExitEarly)
                            {
                                MXSHARE.FOR_MXLIB._ernum = "00180";
                                System.Windows.Forms.Application.Run(formMain);
                                MXSHARE.FOR_MXLIB._ernum = "00185";
                            }
                        }
                        catch (System.Exception e)
                        {
                            // The message shows the last progress marker and the stack trace,
                            // which points to the failing stage.
                            System.Windows.Forms.MessageBox.Show("Exception(lineCode:" + MXSHARE.FOR_MXLIB._ernum.ToString() + "): (" + MXSHARE.FOR_MXLIB._ernum + "): " +
                                e.Message + e.StackTrace, "Program.Main()");
                        }
                    }
                    // Reached at the end of every pass that did not continue, so a normal start
                    // never makes a second pass.
                    break;
                }
            } // dummyRun
        } // static void Main(string[] args)

        /// <summary>
        /// x_ m login valid enough.
        /// </summary>
        /// <param name="minLengthOfPassword">The min length of password.</param>
        /// <returns>true if the login is worth trying, false otherwise.</returns>
        private static bool x_mLoginValidEnough(int minLengthOfPassword)
        {
            // The checks below run in order, and the first failing field makes the result false.
            bool _ValidEnough = true; // This is "try it to find out" so set to false if your solution is aware, and very sure, it will NOT be valid. (ex need array content length = index value... etc if reading array from index....)
            int portInt = -1;
            int _10 = 10;
            // The port must parse and lie from 10 to 500000 inclusive: "80" passes, while "5" and
            // "abc" fail.
            int _50000 = 500000;
            if ((x_remoteHost == null) || (x_remoteHost.Length < 1))
            {
                _ValidEnough = false;
            }
            else if ((x_remotePort == null) || (x_remotePort.Length < 1) || (!Int32.TryParse(x_remotePort, out portInt)) || (portInt < _10) || (portInt > _50000))
            {
                _ValidEnough = false;
            }
            else if ((x_user == null) || (x_user.Length < 1))
            {
                _ValidEnough = false;
            }
            else if ((x_pass == null) || (x_pass.Length < minLengthOfPassword))
            {
                _ValidEnough = false;
            }
            else if ((x_basicAuth == null) || (x_basicAuth.Length < 1) ||
                ((x_basicAuth.ToLower() != "true") && (x_basicAuth.ToLower() != "false")))
            {
                // basicAuth must be "true" or "false" in any case, for example "TRUE"; any other
                // text fails.
                _ValidEnough = false;
            }
            return _ValidEnough;
        }

        /// <summary>
        /// Sets the login result.
        /// </summary>
        /// <param name="connected">if set to <c>true</c> [connected].</param>
        private static void SetLoginResult(bool connected)
        {
            // Called by the login dialog; Main reads Connected after that dialog's message loop
            // returns.
            Connected = connected;
        }
        private static bool Connected = false;

        /// <summary>
        /// views the key_ file.
        /// </summary>
        /// <param name="renameFile">if set to <c>true</c> [rename file].</param>
        private static void viewLicKey(bool renameFile)
        {
            MXSHARE.FOR_MXLIB._ernum = "00190";
            if (renameFile)
            {
                // The file is renamed and the returned backup name replaces g_licenseKeyFileName,
                // so later uses of the name refer to the renamed file.
                g_licenseKeyFileName = SharedFiles.myTools.RenameFileToSafeBackupName(g_licenseKeyDirectory, g_licenseKeyFileName, false);
            }

            string filepath = g_licenseKeyDirectory + g_licenseKeyFileName;
            // A missing file produces a message box, and nothing is opened.
            if (!System.IO.File.Exists(filepath))
            {
                MessageBox.Show("MXLicenseFile: " + filepath + " does not exist.", "MELRAVIA_IM-ACXService");
                return;
            }
            System.Diagnostics.Process process = new System.Diagnostics.Process
            {
                StartInfo = { FileName = "Notepad.exe", Arguments = filepath }
            };
            process.Start();

        }
        /// <summary>
        /// Audit entry types have larger values, 8 and 16, so they reach the app log only when the
        /// threshold is at least that high.
        /// </summary>
        public static void EventLog_WriteEntry(System.Diagnostics.EventLogEntryType entryType, string source, string message)
        {
            // Error (1), Warning (2) and Information (4) rank on the same scale as the numbers.
            EventLog_WriteEntry((int)entryType, source, message);
        }
        /// <summary>
        /// Event_ log_ writes the entry.
        /// </summary>
        /// <param name="mostImportant1_rarest5">The importance, 1 most important to 5 rarest.</param>
        /// <param name="source">The source.</param>
        /// <param name="message">The message.</param>
        public static void EventLog_WriteEntry(int mostImportant1_rarest5, string source, string message)
        {
            try
            {
                // Direct Windows event log writes need _EventLogDebugs and stop after 5 successful
                // writes in the process.
                if (MXPBridge.Program._EventLogDebugs && MXPBridge.Program._EventLogsHere < _EventLogsHereMax)
                {
                    System.Diagnostics.EventLog.WriteEntry(source, message);
                    MXPBridge.Program._EventLogsHere++;
                }
                // Lower numbers are more important. With a threshold of 3, levels 1 to 3 reach the
                // app log and levels 4 and 5 are dropped.
                if (mostImportant1_rarest5 <= MXPBridge.FormMain._EvntLog_WriteEntry)
                {
                    MXPBridgeSrvc.RemoveOldLogFiles.AppTechLOGFILE(true, source,
                    message + System.Environment.NewLine, "MELRAVIA_IM-ACX",
                    MXPBridge.iniFileMX._srvrLogDaysReady, _thisBaseDir, _logFileNameOnly, MXPBridge.iniFileMX._srvcLogDays);
                }
            }
            catch (System.Exception e1)
            {
                // Failures in either write are logged as errors until the shared counter reaches
                // 10. Successful debug writes count toward that total as well.
                if (MXPBridge.Program._EventLogsHere < (_EventLogsHereMax * 2))
                {
                    System.Diagnostics.EventLog.WriteEntry(source, e1.Message + "; " + message,
                            System.Diagnostics.EventLogEntryType.Error);
                    MXPBridge.Program._EventLogsHere++;
                }
            }
        }
        /// <summary>
        /// System_s the sleep.
        /// </summary>
        /// <param name="millisecondsTimeout">The milliseconds timeout.</param>
        public static void System_Sleep(int millisecondsTimeout)
        {
            System.Threading.Thread.Sleep(millisecondsTimeout);
        }

        /// <summary>
        /// Set by Application_ApplicationExit once the application begins to exit.
        /// </summary>
        public static bool _ApplicationClosing = false;
    }
}
