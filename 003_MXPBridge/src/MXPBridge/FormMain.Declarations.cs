/*
 * Part of the main form: static fields that hold copies of control values and settings, plus
 * handlers that move control input into iniFileMX settings. Among these are the plugin sleep and
 * connect mode, the phone-home alarm interval, the lockdown and user-request options, and the text
 * encoding. It also fills and reads the test-user combo box, whose entries use the form
 * "initials~userId~name". It builds and logs a summary of the Milestone event-control checkboxes.
 * A short-lived "Mappings committed" notice is shown through a one-shot timer. The phone-home
 * group box title is updated from other threads through Invoke.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;
using MXPBridge;
using System.Diagnostics;
using MXPBridge.ACM;

using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace MXPBridge
{
    public partial class FormMain : System.Windows.Forms.Form
    {
        #region "Declarations"

        /// <summary>
        /// checkBoxReqUsersQuick_CheckedChanged reads this flag; while it is false, the checkbox
        /// value is copied with no confirmation prompt, so restoring settings at load shows no
        /// dialog.
        /// </summary>
        public static bool _formMain_LoadComplete = false;

        public static Color _CAMMAP_NOEDIT = Color.FromArgb(239, 239, 239);
        public static int current_comboBxAppMode_Idx = 0;
        public static bool saveIniWithTrue_AppMode_Idx = true;
        public static bool _deviceFindMode = false;
        #region COLORS_n_SIZES

        private static readonly bool USE_MIP_MOST = true;
        private static readonly bool USE_MIP_VIEWER = true;

        /// <summary>
        /// Every value starts at 100 until it is set elsewhere.
        /// </summary>
        public static int _X = 100, _Y = 100, _W = 100, _H = 100;   // form location and size (x,y,w,h)
        public static int _ALRM_PRIORITY = 8;
        public static int _ALRM_STATE = 8;
        public static int _ALRM_GUID = 8;
        public static int _db = 5;
        #endregion

        #region ZK_stuff

        static readonly string ZK_SRVR_PAUSE_TXT = "Pause";
        static readonly string ZK_SRVR_CONTINUE_TXT = "Continue";
        static readonly int ALARMVIEWER_MAXROWCOUNT = 100;

        public static bool _keepInServer = false;
        static bool _serverStillOn = false;
        static bool _keepInForm = true;
        static bool _zkServerPaused = false;
        static DateTime _okToStartServerAfterThisTime = DateTime.Now;

        #endregion // ZK_stuff

        #region ZK_PUSH

        static bool _apReady = false;

        #endregion // ZK_PUSH
        #region ALARM_list_stuff
        private static Color _labelStatWcf_ForeColor = Color.Gray;
        private static DateTime _labelStatWcf_ChangeAtTime = DateTime.Now.AddHours(100);

        #endregion // ALARM_list_stuff

        static int _textbxScrollMode = 0;
        public static System.Threading.Thread splashThread = null;
        public static FormSplash fsplash = null;
        private static float opacityMilSec = 700.0F;  
        private static int opacityInterval = 20;
        public static string _tildaUsers = "";

        public static bool isMelraviaBrand = true;

        private static bool _logNameChangedMoveTo_RemoveOldLogFiles = false;

        public static bool _getCamListAndExit = false;
        public static string _getCamListToFile = "GETCAMS.txt";
        public static bool _checkBoxAllLockDnTemp_Checked = false;
        public static int _comboBoxAllLockDnTemp_SelecteIdx = 3;
        #endregion
        #region Events
        public static string _defualtGuid = "ignoreGuid";
        public static char _guidSeparator = '^';
        public static string _portA2MX = "";
        public static string _portMX2A = "";
        public static string _portSRVCS = "";
        private static string _txtBxListenerPort_Text = "";
        private static bool _txtBxListenerPort_Enabled = true;
        private static string _txtBxRecipientHost_Text = "";
        private static string _txtBxRecipientPort_Text = "";
        private static string _txtBxRecipientUser_Text = "";
        private static string _txtBxRecipientPass_Text = "";
        private static bool _txtBxRecipientPass_Enabled = true;
        private static string _comboBoxDMP_commands_Text = "";
        private static string _textBoxListenerIPDrSys_Text = "";
        private static string _textBoxListenerPortDrSys_Text = "";
        private static string _textBoxListenerIPBrdg_Text = "";
        private static string _textBoxListenerAcctDrSys_Text = "";
        private static string _textBoxAlarmKeywords_Text = "";
        private static string _textBoxEmailUser_Text = "";
        private static string _textBoxEmailSubject_Text = "";
        private static string _textBoxEmailPass_Text = "";
        private static string _textBoxEmailFrom_Text = "";
        private static string _textBoxEmailPort_Text = "";
        private static string _textBoxEmailSrvr_Text = "";
        private static string _textBoxLogMaxBytes_Text = "";
        private static string _textBoxACM_specs_Text = "";
        public static string _textBoxSystemNameSmartCli_Text = "";
        public static string _textBoxListenerPortMELRAVIA_ACM_Text = "";
        private static string _textBoxExpectedAddr_ACM_Text = "";
        private static string _textBoxUserDeepLink_Text = "";
        private static string _textBoxImagePathACM_Text = "";
        private static string _textBoxUpdtDoorsFreq_Text = "";
        private static bool _checkBoxUpdtDoorStatAfterAdmit_Checked = true;
        private static bool _checkBoxUpdtDoorStatNonPureAccess_Checked = true;
        private static string _textBoxDeviceToAdd_Text = "";
        private static string _textBoxMXPBHost_Text = "";
        private static string _textBoxMXPBPort_Text = "";
        private static string __textBoxEventName_Text = "";
        private static string __textBoxEventType_Text = "";
        private static string __textBoxMessage_Text = "";
        private static string _textBoxZKPass_Text = "";
        private static string _textBoxZKUser_Text = "";
        private static string _textBoxZKAddr_Text = "";
        private static string _textBoxZKPollFreq_Text = "";
        private static string _textBoxZKCommand_Text = "";
        private static bool _textBoxZKCommand_Enabled = true;
        private static string _textBoxLog_Text = "";
        private static bool _checkBoxPCLogB_Checked = true;
        private static bool _checkBoxPCLogC_Checked = true;
        private static bool _checkBoxPCLogE_Checked = true;
        private static bool _checkBoxPCLogN_Checked = true;
        private static bool _radioButtonGenAlarm_Checked = true;
        private static bool _radioButtonGenEvent_Checked = true;
        private static bool _radioButtonGenSmart_Checked = true;
        private static bool _checkBoxMatrixOnAlarm_Checked = true;
        public static bool _checkBoxReqUsersQuick_Checked = false;
        private static bool _checkBoxUserCtrlOnAlarm_Checked = true;
        private static bool _checkBoxUserCtrlOnEvent_Checked = true;
        private static bool _checkBoxMatrixOnEvent_Checked = true;
        private static bool _checkBoxBasicAuthentication_Checked = true;
        private static bool _checkBoxAlwaysEvent_Checked = true;
        private static bool _checkBoxZKSource_Checked = true;
        private static bool _chkBxDMRefreshOnStart_Checked = true;
        private static bool _chkBxMatchByCamGuid_Checked = true;
        private static bool _chkBxClearCustomDevNames_Checked = true;
        private static int _comboBxListenAnalyMode_SelectedIdx = 0;
        private static bool _chkBxListenIPv6_Checked = true;
        private static int _comboBxAppMode_SelectedIndex = 2;
        private static int _comboBxLogCtrl_SelectedIndex = 3;
        static string _returnMsg = "";
        // For use in finding share camera item/item holding camera as device
        public static bool _itemIfItemNotFndUSEIT = false;
        public static VideoOS.Platform.Item _itemIfItemNotFound = null;
        public static VideoOS.Platform.Item _itemIfItemNotFound2 = null;
        public static String _itemIfItemNotFound2Src = "?";
        public static String _itemIfItemNotFoundName = "AccessCtrl";
        static readonly bool _dbugMsgBox = false;
        static readonly bool _findDevice_JustFirst = false;
        static readonly bool _findDevice_Selected = true;
        static readonly bool _powerDeletableDevices = false;
        public static string _overRideReadA2MX = null;
        
        #endregion Events

        /// <summary>
        /// 60 * 60 * 24 * 7 evaluates to 604,800 seconds.
        /// </summary>
        public static long _UpdtDoorsFreqSeconds = (60 * 60 * 24 * 7); // once per week (7 days)

        private static object _LockTextBoxLogStatic = new Object();

        /// <summary>
        /// Pairs a log level with its message text; both status lists below hold items of this
        /// type.
        /// </summary>
        private struct formMain_UpdateStatus_Stru
        {
            public formMain_UpdateStatus_Stru(int logLevel, string message) { this.logLevel = logLevel; this.message = message; }
            public int logLevel;
            public string message;
        };
        private static List<formMain_UpdateStatus_Stru> formMain_UpdateStatus_Stack = new List<formMain_UpdateStatus_Stru>();
        private static List<formMain_UpdateStatus_Stru> formMain_UpdateStatus_Proccessing = new List<formMain_UpdateStatus_Stru>();

        private enum Tool { COPY, DONT_COPY, INITIALIZE };

        /// <summary>
        /// The notice is restyled only while timerlSchedMsg is stopped: bold dark green text
        /// reading "Mappings committed". Starting the timer lets timerlSchedMsg_Tick restore the
        /// label later. The settings are saved on every click, whether or not the notice was shown.
        /// </summary>
        public void mxpbListGridDevMap_buttonDeviceUpdt_Click(object sender, EventArgs e)
        {
            if (_this.timerlSchedMsg.Enabled == false)
            {
                _this.labelSchedMsg.BackColor = mxpbListGrid._labelSchedTempBackColor;
                _this.labelSchedMsg.ForeColor = Color.DarkGreen;
                System.Drawing.Font f = _this.labelSchedMsg.Font;
                _this.labelSchedMsg.Font = new Font(f.FontFamily, f.Size, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
                _this.labelSchedMsg.Text = "Mappings committed";
                _this.timerlSchedMsg.Enabled = true;
            }
            buttonSettingsSave_Click(null, null);
        }

        /// <summary>
        /// The result depends only on the ini app-mode flag: "_Allegiant" when
        /// is_APPMODE_BOSCH2MILE is set, otherwise "_Analytics".
        /// </summary>
        public string MilestoneTriggerBaseName()
        {
            int index = comboBxAppMode.SelectedIndex;
            if (iniFileMX.is_APPMODE_BOSCH2MILE)
            {
                return "_Allegiant";
            }
            else
            {
                return "_Analytics";
            }
        }

        /// <summary>
        /// Shows the test dialog only while _showMsg_Test is set. When it is turned off, the method
        /// returns DialogResult.Ignore, so callers can tell that no dialog appeared.
        /// </summary>
        DialogResult msg_Test(string msg)
        {
            if (_showMsg_Test)
            {
                hum_config.OK_dialog OK = new hum_config.OK_dialog("Test", msg, null, "hide these messages", false, MessageBoxButtons.OK);
                var ret = OK.ShowDialog((IWin32Window)_this);
                // Ticking "hide these messages" sets _isChecked, which turns _showMsg_Test off for
                // later calls.
                _showMsg_Test = !OK._isChecked; // will be TRUE if checked
                return ret;
            }
            return DialogResult.Ignore;
        }
        private void comboBoxEncoder_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Reader and writer get the same encoding from one selection. The selected item must
            // be an EncodeStru, or the cast throws.
            EncodingUtil._writer_streamEncoding  = ((EncodeStru)comboBoxEncoder.SelectedItem).encoding;
            EncodingUtil._reader_streamEncoding = ((EncodeStru)comboBoxEncoder.SelectedItem).encoding;

        }
        private void mxShareSerial_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Text that is not a number stores -1 and shows Disabled. A number is always stored, but
        /// only values of 60 or more show Enabled and pass _phHomeReadingLoop to the message
        /// builder; lower values pass false. Example: "45" stores 45 and shows Disabled, while
        /// "120" stores 120 and shows Enabled.
        /// </summary>
        private void textBoxPhHomeSecondsTillAlarm_TextChanged(object sender, EventArgs e)
        {
            int seconds = 0;
            if (int.TryParse(textBoxPhHomeSecondsTillAlarm.Text, out seconds) == false)
            {
                labelPhHomeState.Text = "Disabled";
                iniFileMX._acCtrlCallEverySeconds = -1;
            }
            else
            {
                iniFileMX._acCtrlCallEverySeconds = seconds;
                if (seconds < 60)
                {
                    labelPhHomeState.Text = "Disabled";
                    string newText = localSrvrTCP.build_PendingAlarmMsg(localSrvrTCP._lastTimeACtrlPhonedHome, false);
                    _this.groupBoxPhHome_Text(newText);
                }
                else
                {
                    labelPhHomeState.Text = "Enabled";
                    string newText = localSrvrTCP.build_PendingAlarmMsg(localSrvrTCP._lastTimeACtrlPhonedHome, iniFileMX._phHomeReadingLoop);
                    _this.groupBoxPhHome_Text(newText);
                }
            }

        }

        /// <summary>
        /// Handles updating this form from several threads/places/events
        /// </summary>
        /// <param name="newText"></param>

        public void groupBoxPhHome_Text(string newText)
        {
            // Invoke runs the assignment on the form's UI thread, so this method can be called
            // from any thread. Any exception, such as one raised before the window handle exists,
            // is dropped and the title is left unchanged.
            try
            {
                MethodInvoker mi2 = () => { this.groupBoxPhHome.Text = newText; };
                this.Invoke(mi2);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Renders a flag as "[TRUE]" or "[false]" for the control-settings summary.
        /// </summary>
        static string trueUpper(bool b)
        {
            if (!b) return "[false]";
            return "[TRUE]";
        }
        public static string _milestoneEventControls_Unknown = "control settings unknown";
        /// <summary>
        /// Starts as the "unknown" text until a summary is stored in it.
        /// </summary>
        public static string _milestoneEventControls_Text = _milestoneEventControls_Unknown;

        static public bool _FormMainloadDONE = false;
        static string _UpdateStat_outputMilestoneEvCtrls_lastLogFile = "";
        /// <summary>
        /// Writes the stored control summary to the relay log, split into lines on '~'. The split
        /// character is hidden for this call only and then put back to its default. The dbug value
        /// records the last step reached, so an exception message shows where the failure happened.
        /// </summary>
        public static void UpdateStat_outputMilestoneEvCtrls()
        {
            _UpdateStat_outputMilestoneEvCtrls_lastLogFile.ToUpper().Equals(Program._logFileNameOnly.ToUpper());
            string dbug = "010";
            char chGlue = '~';
            try
            {
                    string oldStr = FormMain._milestoneEventControls_Text;
                dbug = "020";
                WCFServer.mxWcfSrvrHost._xRelay._UpdateStatSplitShowSplitChar = false;
                dbug = "030";
                WCFServer.mxWcfSrvrHost._xRelay.UpdateStatSplit((int)XRelay.XLogLevel.Always, "Milestone Event Controls", oldStr, chGlue);
                dbug = "040";
                WCFServer.mxWcfSrvrHost._xRelay._UpdateStatSplitShowSplitChar = WCFServer.mxWcfSrvrHost._xRelay._UpdateStatSplitShowSplitCharDefault;
                dbug = "050";
                _UpdateStat_outputMilestoneEvCtrls_lastLogFile = Program._logFileNameOnly;
                // The request flag is cleared only after the write succeeds, so a failure leaves
                // the request standing.
                MXPBridgeSrvc.RemoveOldLogFiles._UpdateStat_outputMilestoneEvCtrls_Needed = false;
            }
            catch (System.Exception ex)
            {
                // The dbug code in this message tells which of the steps above threw.
                WCFServer.mxWcfSrvrHost._xRelay.UpdateStatLine((int)XRelay.XLogLevel.Always, "MilestnSelectedCtrlsLog(" + dbug + ").exception: " + ex.Message);
            }

        }

        /// <summary>
        /// Returns the stored summary text. It does not rebuild from the checkboxes;
        /// milestoneEventControls_TextWorker does that.
        /// </summary>
        public string milestoneEventControls_Text
        {
            get
            {
                return FormMain._milestoneEventControls_Text;
            }
        }
        /// <summary>
        /// Builds one string of section headers and flag entries joined by splitChar, using the
        /// static copies of the radio buttons, checkboxes and keyword text. With '~' it begins "===
        /// Generate~radio_GenAlarm.[TRUE]~radio_GenEvent.[false]...". If building throws, it logs
        /// "dbug:1990" and returns the "control settings unknown" text.
        /// </summary>
        public string milestoneEventControls_TextWorker(char splitChar)
        {
            string outStr = "control settings unknown";
            try
            {
                outStr =
                "=== Generate" + splitChar + "radio_GenAlarm." + trueUpper(this.radioButtonGenAlarm_Checked) +
                splitChar + "radio_GenEvent." + trueUpper(this.radioButtonGenEvent_Checked) +
                splitChar + "radio_GenKeyword." + trueUpper(this.radioButtonGenSmart_Checked) +
                splitChar + "--- Alarm keywords are: " + this.textBoxAlarmKeywords_Text +
                splitChar + "ckBox_AlwaysEvent." + trueUpper(this.checkBoxAlwaysEvent_Checked) +
                splitChar + "=== Fire Matrix" + splitChar + "ckBox_MatrixOnAlarm." + trueUpper(this.checkBoxMatrixOnAlarm_Checked) +
                splitChar + "ckBox_MatrixOnEvent." + trueUpper(this.checkBoxMatrixOnEvent_Checked) +
                splitChar + "=== Trigger User-defined Events" + splitChar + "ckBox_UserCtrlOnAlarm." + trueUpper(this.checkBoxUserCtrlOnAlarm_Checked) +
                splitChar + "ckBox_UserCtrlOnEvent." + trueUpper(this.checkBoxUserCtrlOnEvent_Checked)
                ;
            }
            catch (System.Exception ex)
            {
                WCFServer.mxWcfSrvrHost._xRelay.UpdateStatLine((int)XRelay.XLogLevel.Normal, "dbug:1990");
            }
             if (outStr == null) return "(returnString == null)";

            return outStr;
        }



        private void buttonTestsDisconnect85_Click(object sender, EventArgs e)
        {
        }
        private void buttonTestsDisconnect86_Click(object sender, EventArgs e)
        {
        }
        private void buttonTestsDisconnect85and86_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Sets the override marker to "SET_SLEEPMSEC", stores the new value in
        /// iniFileMX._pluginSleep, shows it as "Currently: &lt;value&gt;" and clears the input box.
        /// </summary>
        public void set_pluginMillisecondsSleep(int milliseconds)
        {
            _overRideReadA2MX = "SET_SLEEPMSEC";
            iniFileMX._pluginSleep = milliseconds;
            labelPluginSleep.Text = "Currently: " + iniFileMX._pluginSleep.ToString();
            textBoxPluginSleep.Text = "";

        }
        /// <summary>
        /// Like the sleep setter, but uses the "SET_CONNECTMODE" marker and updates no controls.
        /// </summary>
        public void set_pluginConnectMode(int pluginConnectMode)
        {
            _overRideReadA2MX = "SET_CONNECTMODE";
            iniFileMX._pluginConnectMode = pluginConnectMode;
        }

        /// <summary>
        /// Only text that parses as an int is applied; other text is ignored with no message.
        /// Negative numbers parse and are passed on.
        /// </summary>
        private void buttonPluginSleepUse_Click(object sender, EventArgs e)
        {
            int milliseconds = 0;
            if (int.TryParse(textBoxPluginSleep.Text, out milliseconds) == true)
            {
                set_pluginMillisecondsSleep(milliseconds);
            }

        }

        private void textBoxPluginSleep_TextChanged(object sender, EventArgs e)
        {

        }
        private void buttonTestMsgFromFile_Click(object sender, EventArgs e)
        {
        }

        #region Keep-these-primiary-tested-stable-functions
        private void _mxpbListGridDevMap_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// One-shot: the timer stops itself on the first tick, then restores the label's color,
        /// font and text from the values saved in mxpbListGrid.
        /// </summary>
        private void timerlSchedMsg_Tick(object sender, EventArgs e)
        {
            timerlSchedMsg.Enabled = false;
            _this.labelSchedMsg.BackColor = mxpbListGrid._labelSchedMsgBackColor;
            _this.labelSchedMsg.ForeColor = Color.Black;
            _this.labelSchedMsg.Font = mxpbListGrid._labelSchedMsgFont;
            _this.labelSchedMsg.Text = mxpbListGrid._labelSchedMsgText;
        }

        /// <summary>
        /// Warns only when the checkbox becomes unchecked; checking it shows nothing.
        /// </summary>
        private void checkBox1_CheckStateChanged(object sender, EventArgs e)
        {
            if (chkBxUpdtDoorStatAfterAdmit_Checked == false)
            {
                MessageBox.Show("If not checked then it's recommened" + Environment.NewLine +
                    "to have a 'Status polling frequency' greater than zero.");
            }

        }

        private void buttonTestSendMsgToOutput_Click(object sender, EventArgs e)
        {
            _testCmd = "This is a test message from IM-ACX.";
        }

        private void checkBoxShowPassw_CheckedChanged(object sender, EventArgs e)
        {
            // Flips the masking of the ACM recipient password on each change.
            textBoxRecipientPassACM.UseSystemPasswordChar = (textBoxRecipientPassACM.UseSystemPasswordChar == false) ? true : false;
        }

        /// <summary>
        /// After load, unchecking is accepted at once, while checking asks the user to confirm. If
        /// the answer is No, the checkbox is set back to false. That change raises this handler
        /// again, and because Checked is now false it takes the unchecked branch.
        /// </summary>
        private void checkBoxReqUsersQuick_CheckedChanged(object sender, EventArgs e)
        {
            if (_formMain_LoadComplete == false)
            {
                _checkBoxReqUsersQuick_Checked = checkBoxReqUsersQuick.Checked;
            }
            else
            {
                if (checkBoxReqUsersQuick.Checked == false)
                {
                    _checkBoxReqUsersQuick_Checked = checkBoxReqUsersQuick.Checked;
                }
                else if (DialogResult.Yes == MessageBox.Show("Does your Security System support getting user details on the first request?", "Question", MessageBoxButtons.YesNo))
                {
                    _checkBoxReqUsersQuick_Checked = checkBoxReqUsersQuick.Checked;
                }
                else
                {
                    _checkBoxReqUsersQuick_Checked = checkBoxReqUsersQuick.Checked = false;
                }

            }
        }

        /// <summary>
        /// Items have the form "initials~userId~name". Index 0 or 1 is chosen by the Melravia
        /// initials setting. The "~~Blank (default)" item gives an empty string for either choice.
        /// </summary>
        private void comboBoxSendUserIDAsTest_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Split always returns at least one element, so items[0] exists. Example:
            // "JD~1234~John Doe" gives "JD" with the initials setting on, and "1234" with it off.
            string[] items = comboBoxSendUserIDAsTest.Text.Split('~');
            if (MXPBridge.ACM.Melravia_AC._USEOLDINITALS4idInitials)
            {
                _comboBoxSendUserIDAsTest_Text = items[0];
            }
            else
            {
                _comboBoxSendUserIDAsTest_Text = (items.Length > 1) ? items[1] : "";
            }
        }

        /// <summary>
        /// Does the same parsing as the selection handler, so typed text is handled too.
        /// </summary>
        private void comboBoxSendUserIDAsTest_TextChanged(object sender, EventArgs e)
        {
            string[] items = comboBoxSendUserIDAsTest.Text.Split('~');
            if (MXPBridge.ACM.Melravia_AC._USEOLDINITALS4idInitials)
            {
                _comboBoxSendUserIDAsTest_Text = items[0];
            }
            else
            {
                _comboBoxSendUserIDAsTest_Text = (items.Length > 1) ? items[1] : "";
            }
        }
        /// <summary>
        /// Holds the initials or user id taken from the combo box text, depending on the Melravia
        /// initials setting.
        /// </summary>
        public static string _comboBoxSendUserIDAsTest_Text = "";

        /// <summary>
        /// Has the same signature as fillComboBoxSendUserIDAsTest, so that method can be passed
        /// where this delegate type is needed.
        /// </summary>
        public delegate string FillComboBoxSendUserIDAsTestDelegate(List<acmUser> users);
        /// <summary>
        /// Clears the list, adds the blank entry first, then adds at most 40 users as
        /// "initials~userId~first last". Null names become empty. Example: first name "Ann", last
        /// name null, id "7" gives "A~7~Ann ". Any exception is dropped, keeping the items added so
        /// far. The return value is always "&lt;?&gt;|".
        /// </summary>
        public string fillComboBoxSendUserIDAsTest(List<acmUser> users)
        {
            int maxUserCount = 40;
            try
            {
                comboBoxSendUserIDAsTest.Items.Clear();
                comboBoxSendUserIDAsTest.Items.Add("~~Blank (default)");
                for (int k = 0; (k < users.Count) && (k < maxUserCount); k++)
                {
                    string userInitial = getInitial(users[k].firstName) + getInitial(users[k].lastName);
                    comboBoxSendUserIDAsTest.Items.Add(userInitial + "~" + users[k].userIdString + "~" + (users[k].firstName ?? "") + " " + (users[k].lastName ?? ""));
                }
            }
            catch (System.Exception ex)
            {
                ;
            }
            return "<?>|";
        }
        /// <summary>
        /// Returns the first character, or an empty string for a null or empty name.
        /// </summary>
        private string getInitial(string name)
        {
            if ((name != null) && (name.Length > 0)) return name.Substring(0, 1);
            return "";
        }

        /// <summary>
        /// The static copy is updated only when focus leaves the box, not on each keystroke.
        /// </summary>
        private void textBoxSystemNameSmartCli_Leave(object sender, EventArgs e)
        {
            _textBoxSystemNameSmartCli_Text = textBoxSystemNameSmartCli.Text;
        }

        /// <summary>
        /// When user requests are ignored, the quick-request option is disabled, because it has no
        /// effect then.
        /// </summary>
        private void checkBoxACMIgnoreReqUsers_CheckedChanged(object sender, EventArgs e)
        {
            iniFileMX._ignoreReqUsers = checkBoxACMIgnoreReqUsers.Checked;
            checkBoxReqUsersQuick.Enabled = !iniFileMX._ignoreReqUsers;
        }

        private void checkBoxIgnoreREX_CheckedChanged(object sender, EventArgs e)
        {
            iniFileMX._ignoreREX = checkBoxIgnoreREX.Checked;
        }

        /// <summary>
        /// Rebuilds the items from the static string list only when the counts differ. Lists of
        /// equal length but different contents are left as they are.
        /// </summary>
        private void comboBoxSendUserIDAsTest_Click(object sender, EventArgs e)
        {
            if (comboBoxSendUserIDAsTest.Items.Count != _comboBoxSendUserIDAsTest_StringList.Count)
            {
                comboBoxSendUserIDAsTest.Items.Clear();
                for (int k = 0; k < _comboBoxSendUserIDAsTest_StringList.Count; k++)
                {
                    comboBoxSendUserIDAsTest.Items.Add(_comboBoxSendUserIDAsTest_StringList[k]);
                }
            }
        }

        /// <summary>
        /// The lockdown duration combo box can be used only while the checkbox is ticked.
        /// </summary>
        private void checkBoxAllLockDnTemp_CheckedChanged(object sender, EventArgs e)
        {
            _checkBoxAllLockDnTemp_Checked = checkBoxAllLockDnTemp.Checked;
            comboBoxAllLockDnTemp.Enabled = checkBoxAllLockDnTemp.Checked;
        }

        private void comboBoxAllLockDnTemp_SelectedIndexChanged(object sender, EventArgs e)
        {
            _comboBoxAllLockDnTemp_SelecteIdx = comboBoxAllLockDnTemp.SelectedIndex;
        }

        /// <summary>
        /// Source entries that comboBoxSendUserIDAsTest_Click copies into the combo box.
        /// </summary>
        public static List<string> _comboBoxSendUserIDAsTest_StringList = new List<string>();

        public static bool _buttonReqUsersAborted = false;

        #endregion
        static bool _waitingToStartServiceChannel = false;
        /// <summary>
        /// Holds EventLogEntryType.Information as an int.
        /// </summary>
        public static int _EvntLog_WriteEntry = (int)EventLogEntryType.Information;


    }
}
