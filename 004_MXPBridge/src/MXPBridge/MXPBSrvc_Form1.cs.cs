/*
 * Connects incoming keywords to a VideoOS video management server through the MIP SDK, using a
 * class that implements ISynchronizeInvoke itself instead of deriving from Form. Every setting
 * lives in a static field behind a property named after a control, and Form1_Load fills these from
 * iniFileMX. Form1_Load then gives an XRelay a set of delegates back into this class, logs in,
 * rebuilds the device map, starts the relay and opens the WCF service channel. Keywords come back
 * through event_SendToEventSrvr or alarm_SendToEventSrvr, which look up an Item in the device-map
 * grid, post an event or alarm, and fire matching matrix, trigger-event and preset items found by
 * walking the configuration tree. The relay reads settings and requests actions by number through
 * formMain_getInt and formMain_getStr, and it logs through formMain_UpdateStatus. The shared _item
 * field carries the resolved item from the send methods into the tree walkers, so the walkers only
 * have a target after a send has set it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;
using System.Media;
using System.IO;
using System.Management;
using System.Xml;

using VideoOS.Platform;
using VideoOS.Platform.Util;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.Data;

using MXPBridgeSrvc;
using MXPBridge;
using MXSHARE;
using MXPBridge.Service;
using SharedFiles;

namespace MXPBridge
{
    /// <summary>
    /// Synchronization comes from the class itself: InvokeRequired is always true, and Invoke runs
    /// the delegate on the caller's thread while holding _sync. Calls the XRelay marshals "to the
    /// form" are therefore serialized against each other rather than moved to another thread.
    /// </summary>
    public class FormMain : System.ComponentModel.ISynchronizeInvoke
    {
        #region Data Members
        public int _ACMConnetErrorCount = 0;
        /// <summary>
        /// Row colours in the device-map grid. Rows loaded from the ini keep _CAMMAP_INI, and both
        /// lookups skip them. buttonRefreshMilestoneCams_Click paints a row _CAMMAP_FOUND when it
        /// matches a live camera, and gives each added camera a _CAMMAP_NEW row. Only rows
        /// recolored this way can resolve to an Item.
        /// </summary>
        public System.Drawing.Color _CAMMAP_INI = System.Drawing.Color.Salmon;
        public System.Drawing.Color _CAMMAP_NEW = System.Drawing.Color.Khaki;
        public System.Drawing.Color _CAMMAP_FOUND = System.Drawing.Color.LightGreen;
        public static System.Drawing.Color _CAMMAP_NOEDIT = System.Drawing.Color.FromArgb(239, 239, 239);
        #endregion Data Members
        /// <summary>
        /// Device-map grid that keywords are resolved against. GetRow returns, by ref, a row's
        /// status text and colour, camera name, device name, GUID, debounce seconds, event number,
        /// a flag and its associated Item object. It returns false once the row index passes the
        /// end, which is how every search loop here stops.
        /// </summary>
        public mxpbListGrid _mxpbListGridDevMap = new mxpbListGrid();
        #region Constants
        /// <summary>
        /// Millisecond pauses: 70 around each trigger message, 100 while polling the WCF host
        /// state, 250 per tick of the delayed restart countdown, 4000 after a failed WCF start and
        /// 9000 after the relay is started in Form1_Load.
        /// </summary>
        private const int slp_70 = 70;
        private const int slp_100 = 100;
        private const int slp_250 = 250;
        private const int slp_400 = 400;
        private const int slp_4000 = 4000;
        private const int slp_9000 = 9000;
        #endregion Constants

        /// <summary>
        /// Set only at the very end of Form1_Load. The early exits and the alarm-reminder return
        /// leave it false, and retryOnce_outputMilestoneEvCtrls checks the sibling flag
        /// _FormMainloadDONE before doing anything.
        /// </summary>
        public static bool _formMain_LoadComplete = false;
        private MXPBridge.ACM.Melravia_AC _About = new MXPBridge.ACM.Melravia_AC("", 0, null, "", "");
        public static int current_comboBxAppMode_Idx = 0;
        public static bool saveIniWithTrue_AppMode_Idx = true;
        /// <summary>
        /// False equals _device_BY_WHOLE_STR. The send methods pass it to the lookup, and on
        /// failure their message reports "byWholeString" when it is false and "byKeyword" when it
        /// is true.
        /// </summary>
        public static bool _deviceFindMode = false;
        private System.Collections.ObjectModel.Collection<EmailTimer> emailTimerCn = new System.Collections.ObjectModel.Collection<EmailTimer>();
        private bool _needs_moveDownDmpGrpBxLoc = true;
        private const bool _DOALL_UserCtrlCommands = true;
        private const bool _DOALL_MatrixCommands = true;
        private const bool _hardFix20150213 = false;
        private const bool CLEAR = true;
        private const bool DONT_CLEAR = false;
        /// <summary>
        /// These field initializers split the ini's tilde-joined alarm lists when the object is
        /// built. fillFromIni_ensureAyLens splits them again into its ref parameters and pads the
        /// shorter lists to the user count.
        /// </summary>
        private string[] aUserAy = iniFileMX._alarmUsers.Split(MXSHARE.FOR_ACM._TILDE_CHR);
        private string[] aeAy = iniFileMX._alarmEmails.Split(MXSHARE.FOR_ACM._TILDE_CHR);
        private string[] asAy = iniFileMX._alarmSends.Split(MXSHARE.FOR_ACM._TILDE_CHR);
        private string[] afAy = iniFileMX._alarmSend1sts.Split(MXSHARE.FOR_ACM._TILDE_CHR);
        private string[] anAy = iniFileMX._alarmSendNexts.Split(MXSHARE.FOR_ACM._TILDE_CHR);
        private bool allowStartOnce = true;
        /// <summary>
        /// Both true, so the early returns in mipsdk_login and findItem_byKeyWord_NoExtraDigits are
        /// not taken, and Form1_Load's login check depends only on the license flags.
        /// </summary>
        private static readonly bool USE_MIP_MOST = true;
        private static readonly bool USE_MIP_VIEWER = true;
        /// <summary>
        /// Last window position and size, copied in FormMain_LocationChanged.
        /// </summary>
        public static int _X = 100, _Y = 100, _W = 100, _H = 100;
        public static int _ALRM_PRIORITY = 8;
        public static int _ALRM_STATE = 8;
        public static int _ALRM_GUID = 8;
        public const int _LOGLVL_DBUG_MultiNORMALRESET = 3;
        public const int _LOGLVL_DBUG_deviceFindByMapping = 4;
        public const string _CAMMAP_INI_STR = "ini";
        public const string _CAMMAP_NEW_STR = "new";
        public const string _CAMMAP_FOUND_STR = "found";
        public static int _db = 5;
        private static readonly string ZK_SRVR_PAUSE_TXT = "Pause";
        private static readonly string ZK_SRVR_CONTINUE_TXT = "Continue";
        private static readonly int ALARMVIEWER_MAXROWCOUNT = 100;
        public static bool _keepInServer = false;
        private static bool _serverStillOn = false;
        private static bool _keepInForm = true;
        private static bool _zkServerPaused = false;
        /// <summary>
        /// Pushed 30 seconds ahead whenever the relay asks formMain_getInt for ID 12.
        /// </summary>
        private static DateTime _okToStartServerAfterThisTime = DateTime.Now;
        private MipFindItem _mipFndItm;
        private static bool _apReady = false;
        private static Color _labelStatWcf_ForeColor = Color.Gray;
        private static DateTime _labelStatWcf_ChangeAtTime = DateTime.Now.AddHours(100);
        private const int _textbxScrollOriginal = 0;
        private const int _textbxScrollAutoScrollOffsetByHght = 1;
        private const int _textbxScrollAutoScrollOffsetByLen = 2;
        private static int _textbxScrollMode = _textbxScrollOriginal;
        private const int _SERVICE_HARDCODE_comboBxAppMode_SelectedIndex = 2;
        private const int _eventOriginal = 0;
        private const int _eventAnalyticBoAndrs = 1;
        private const int _eventAnalyticDJG = 2;
        private const int FOR_ALARM = 1;
        private const int FOR_EVENT = 2;
        public static Thread splashThread = null;
        static public string _tildaUsers = "";
        public static bool isMelraviaBrand = true;
        /// <summary>
        /// Created in InitializeComponent with a 10 s interval. Its Tick handler stops it and
        /// restarts the WCF service channel, the same steps threadToStartSrvcChannel runs after its
        /// own wait.
        /// </summary>
        private System.Windows.Forms.Timer timerStartSrvcChannel;
        public FillComboBoxSendUserIDAsTestDelegate fillComboBoxSendUserIDAsTestDelegate;
        public delegate String FillComboBoxSendUserIDAsTestDelegate(List<MXPBridge.ACM.acmUser> users);
        /// <summary>
        /// Action for selections_deviceMappping. COPY writes the grid's columns into the ini and
        /// the schedule file, INITIALIZE fills the grid from the ini, and DONT_COPY does neither.
        /// </summary>
        private enum Tool
        {
            COPY = 0,
            DONT_COPY = 1,
            INITIALIZE = 2,
        }
        /// <summary>
        /// Lock object that Invoke holds for the whole delegate call, so two relay callbacks never
        /// run at the same time through this object.
        /// </summary>
        private readonly object _sync;
        /// <summary>
        /// Assigned first in the constructor, so static members and other classes can reach this
        /// instance. selections_deviceMappping writes through _this._ini.
        /// </summary>
        public static FormMain _this;
        /// <summary>
        /// Created by openIniFile. The device-map columns are stored and read through it under the
        /// keys devMapCol1, devMapCol2, devMapColGuid, devMapColDBMSec and devMapColDBEvent.
        /// </summary>
        public iniFileMX _ini;
        private static bool _logNameChangedMoveTo_RemoveOldLogFiles = false;
        public static bool _getCamListAndExit = false;
        public static string _getCamListToFile = "GETCAMS.txt";
        public static bool _checkBoxAllLockDnTemp_Checked = false;
        public static int _comboBoxAllLockDnTemp_SelecteIdx = 3;
        private const int _matchPartialName = 0;
        private const int _matchFullName = 1;
        private const int _matchGuid = 2;
        private const int _matchTestBothGuidAndFullName = 3;
        /// <summary>
        /// Every schedule line written to a file ends with _guidSeparator followed by a GUID.
        /// saveDefualtScheduleFile uses _defualtGuid for every line, and saveColumnToFile passes
        /// the separator to the grid.
        /// </summary>
        public static string _defualtGuid = "ignoreGuid";
        public static char _guidSeparator = '^';
        /// <summary>
        /// Derived together from the listener port text by set_portL_portR_portS_ReturnPortL: A2MX
        /// is the port itself, MX2A is one higher and SRVCS is two higher.
        /// </summary>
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
        static bool _checkBoxUpdtDoorStatAfterAdmit_Checked = true;
        static bool _checkBoxUpdtDoorStatNonPureAccess_Checked = true;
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
        private bool skipACallTo_checkBoxZKSource_CheckedChanged = false;
        private static int _comboBxAppMode_SelectedIndex = 2;
        private static int _comboBxLogCtrl_SelectedIndex = 3;
        private int showDeviceLimitExceeded = 3;
        private int _foundAndSubmitted = 1;
        private System.Uri _serverUri;
        /// <summary>
        /// Item resolved by the most recent event or alarm send. The PREPOS, matrix and
        /// trigger-event walkers read _item.FQID and _item's children instead of their camera
        /// parameter, so they act on whatever the last send chose.
        /// </summary>
        VideoOS.Platform.Item _item = null;
        VideoOS.Platform.Item _itemFromButton = null;
        private int _foundNone = 0;
        /// <summary>
        /// Cleared at the start of each send and used as the prefix of the failure text returned
        /// when no item is found.
        /// </summary>
        private static string _returnMsg = "";
        /// <summary>
        /// Fallback items used when the grid gives no match. _itemIfItemNotFound is used only while
        /// _itemIfItemNotFndUSEIT is true, while _itemIfItemNotFound2 is used whenever it is set.
        /// The alarm path labels the first with _itemIfItemNotFoundName and the second with
        /// _itemIfItemNotFound2Src.
        /// </summary>
        public static bool _itemIfItemNotFndUSEIT = false;
        public static VideoOS.Platform.Item _itemIfItemNotFound = null;
        public static VideoOS.Platform.Item _itemIfItemNotFound2 = null;
        public static string _itemIfItemNotFound2Src = "?";
        public static string _itemIfItemNotFoundName = "AccessCtrl";
        private static readonly bool _dbugMsgBox = false;
        private bool _readyToTest_tabPageAppCtrlMELRAVIA_Text = false;
        private System.Xml.XmlDocument _doc2 = new System.Xml.XmlDocument();
        private System.Guid _MXPBButtonOptionsDialog = new System.Guid("2f4ba800-010b-4af1-b26b-605762aba35a");
        private System.Windows.Forms.DataGridViewRow _selectedRow;
        /// <summary>
        /// The two filter handles are unregistered in OnClose only when non-null, so closing works
        /// whether or not they were ever registered.
        /// </summary>
        private VideoOS.Platform.Proxy.AlarmClient.AlarmClientManager _alarmClientManager;
        private VideoOS.Platform.Messaging.MessageCommunication _messageCommunication;
        private object _objCFilter_NewAlarm = null;
        private object _objCFilter_ChangedEvent = null;
        private static readonly bool _findDevice_JustFirst = false;
        private static readonly bool _findDevice_Selected = true;
        private static readonly bool _powerDeletableDevices = false;
        private System.Xml.XmlNode _opConfig1;
        private System.Xml.XmlNode _opConfig2;
        private System.Xml.XmlNode _tcpCamerasNode;
        /// <summary>
        /// Command string set by the request buttons and the plugin setters, for example
        /// "&lt;reqDoors&gt;|" or "SET_SLEEPMSEC".
        /// </summary>
        public static string _overRideReadA2MX = null;
        /// <summary>
        /// Default of 604800 seconds, which is seven days and also the upper clamp in
        /// getTxtBxUpdtDoorsFreq. Form1_Load replaces it with the clamped ini value.
        /// </summary>
        public static long _UpdtDoorsFreqSeconds = 7 * 24 * 60 * 60;
        /// <summary>
        /// Door name placed inside the UNLOCK and RESETNORMAL test commands.
        /// </summary>
        public string _testDoor = "Main Entrance Reader";
        private bool _ignoreCheckBoxChange = false;
        /// <summary>
        /// Instance locks for log text; the static one also guards the queued status lists in
        /// formMain_UpdateStatus.
        /// </summary>
        private object _LockTextBoxLog = new object();
        private object _LockTextBoxLogFile = new object();
        static private object _LockTextBoxLogStatic = new object();
        private bool _ServiceChannelNeverStarted = true;
        /// <summary>
        /// One queued log entry: its level and its text.
        /// </summary>
        private struct formMain_UpdateStatus_Stru
        {
            public int logLevel;
            public string message;
            public formMain_UpdateStatus_Stru(int logLevel, string message)
            {
                this.logLevel = logLevel;
                this.message = message;
            }
        }
        /// <summary>
        /// Queue and working list for log entries that formMain_UpdateStatus handles under
        /// _LockTextBoxLogStatic.
        /// </summary>
        private static List<formMain_UpdateStatus_Stru> formMain_UpdateStatus_Stack = new List<formMain_UpdateStatus_Stru>();
        private static List<formMain_UpdateStatus_Stru> formMain_UpdateStatus_Proccessing = new List<formMain_UpdateStatus_Stru>();

        private const string _xmlFilenameForMXPBConfig = "MXPBConfig.xml";
        private const string _xmlFilenameForMXPBUsers = "MXPBUsers.xml";
        /// <summary>
        /// Values compared with _deviceFindMode when composing the failure text of the send
        /// methods.
        /// </summary>
        public const bool _device_BY_SUB_STR = true;
        public const bool _device_BY_WHOLE_STR = false;
        public const bool _deviceFindByMapping = true;
        public const bool RUNBYCTRL_NOTBYINI = false;
        public XRelay _xRelay = null;
        private Thread _threadToStartSrvcChannel = null;
        private static bool _waitingToStartServiceChannel = false;
        public static int _EvntLog_WriteEntry = 4;
        public static string _milestoneEventControls_Unknown = "control settings unknown";
        public static string _milestoneEventControls_Text = _milestoneEventControls_Unknown;
        public static long _TICKS_PER_SECOND;
        /// <summary>
        /// Positions of the five alarm-recipient lists (user, email, send flag, first delay, next
        /// delay), in the same order that fillFromIni_ensureAyLens splits them.
        /// </summary>
        public const int _USER_USER = 0;
        public const int _USER_EMAIL = 1;
        public const int _USER_SEND = 2;
        public const int _USER_FIRST = 3;
        public const int _USER_NEXT = 4;
        private const int _buttonStart_Click_Place = 1;
        public string _testCmd = "";

        /// <summary>
        /// Reads the email port from its text. When the text is not an integer the value is 25, so
        /// "abc" gives 25 and "587" gives 587. The setter stores the decimal text.
        /// </summary>
        public int textBxEmailPort
        {
            get { int iRet; if (!int.TryParse(textBoxEmailPort_Text, out iRet)) iRet = 25; return iRet; }
            set { textBoxEmailPort_Text = value.ToString(); }
        }

        public static bool _FormMainloadDONE = false;
        private static string _UpdateStat_outputMilestoneEvCtrls_lastLogFile = "";

        /// <summary>
        /// _this is assigned before anything else so static helpers can reach the instance during
        /// construction. The _ernum markers 10000 and 10005 bracket InitializeComponent, so an
        /// error code shows whether the failure came before or after it.
        /// </summary>
        public FormMain()
        {
            _this = this;
            _sync = new System.Object();
            _mipFndItm = new MipFindItem(); MXSHARE.FOR_MXLIB._ernum = "10000";
            InitializeComponent();
            MXSHARE.FOR_MXLIB._ernum = "10005";

        }//FormMain()
        /// <summary>
        /// Only builds the restart timer and wires its Tick handler. It does not start the timer.
        /// </summary>
        private void InitializeComponent()
        {
            this.timerStartSrvcChannel = new System.Windows.Forms.Timer();
            this.timerStartSrvcChannel.Interval = 10000;
            this.timerStartSrvcChannel.Tick += new System.EventHandler(this.timerStartSrvcChannel_Tick);
        }
        /// <summary>
        /// Queues the call on the thread pool. The work item stores Invoke's return value in
        /// AsyncState and any exception in result.Exception, then sets IsCompleted. The result
        /// object is returned at once, before the delegate has run.
        /// </summary>
        public IAsyncResult BeginInvoke(Delegate method, object[] args)
        {
            SimpleAsyncResult result = new SimpleAsyncResult();
            ThreadPool.QueueUserWorkItem(new WaitCallback(delegate(object state)
            {
                result.AsyncWaitHandle = new ManualResetEvent(false);
                try
                {
                    result.AsyncState = Invoke(method, args);
                }
                catch (Exception ex)
                {
                    result.Exception = ex;
                }
                result.IsCompleted = true;
            }));
            return result;
        }//BeginInvoke()
        /// <summary>
        /// Returns the delegate's return value from AsyncState. An exception captured by
        /// BeginInvoke is not rethrown here; it stays on the result object.
        /// </summary>
        public object EndInvoke(IAsyncResult result)
        {
            if (!result.IsCompleted)
            {
                result.AsyncWaitHandle.WaitOne();
            }
            return result.AsyncState;
        }//EndInvoke()
        /// <summary>
        /// DynamicInvoke runs the delegate on the calling thread. Any exception from the delegate
        /// reaches the caller wrapped in a TargetInvocationException, and the lock is released
        /// either way.
        /// </summary>
        public object Invoke(Delegate method, object[] args)
        {
            lock (_sync)
            {
                return method.DynamicInvoke(args);
            }
        }//Invoke()
        /// <summary>
        /// Always true, so callers that honour ISynchronizeInvoke always route through Invoke or
        /// BeginInvoke and take the _sync lock.
        /// </summary>
        public bool InvokeRequired
        {
            get { return true; }
        }
        private static void splashScreen(object milSec)
        {
        }//splashScreen()
        /// <summary>
        /// Startup sequence. The relay is created first because setRadioEventGenMode and the login
        /// report through it. Settings are then copied from iniFileMX into the static properties,
        /// the device map is built, the relay is started and the server is started after a fixed
        /// wait. Alarm-reminder mode (app mode 5) stops before the relay is started.
        /// </summary>
        public void Form1_Load(object sender, System.EventArgs e)
        {
            EncodingUtil.initEncodeStruList(1);

            Program.EventLog_WriteEntry(3, "Form1_Load", "Before if (Program._appExitEarly[" + Program._appExitEarly.ToString() + "])");
            // When Program flagged an early exit, the load logs to the Windows event log and exits
            // before any relay, login or settings work.
            if (Program._appExitEarly)
            {
                System.Diagnostics.EventLog.WriteEntry("MELRAVIA_IM-ACXService", "ServiceMain() '_appExitEarly'MELRAVIA_IM-ACX.Program.mxService_Main();");
                Application.Exit();
                return;
            }
            Program.EventLog_WriteEntry(4, "Form1_Load", "Before _xRelay = new XRelay(....)");
            // The delegates are passed in this order: status logging, server-live check,
            // server-status setter, form-live check, ZK command text, ZK pause flag, ZK
            // user/password lookup, numeric setting lookup, event send, alarm send and string
            // setting lookup. Each one calls back into this class, so the relay reaches the form
            // only through them.
            _xRelay = new XRelay(this, this
                , delegate(int dbug, String message)
                {
                    formMain_UpdateStatus(dbug, message);
                }
                , delegate(String dummy)
                {
                    return formMain_serverIsLive();
                }
                , delegate(bool stillOn)
                {
                    formMain_setServerStatus(stillOn);
                }
                , delegate(String dummy)
                {
                    return formMain_formIsLive();
                }
                , delegate(String dummy)
                {
                    return textBoxZKCommand_Text;
                }
                , delegate(String dummy)
                {
                    return _zkServerPaused;
                }
                , delegate(String UorP)
                {
                    // Only the first character decides: "u" or "U" returns the ZK user and any
                    // other first character returns the ZK password. UorP must be at least one
                    // character long, because Substring(0, 1) throws on an empty string.
                    return UorP.Substring(0, 1).ToUpper().Equals("U") ? iniFileMX._zkLUser : iniFileMX._zkLPass;
                }
                , delegate(int intID)
                {
                    return formMain_getInt(intID);
                }
                , delegate(string keywordWithTrailingNumber, string eventType, string message, string eventName, DateTime timestamp)
                {
                    return event_SendToEventSrvr(keywordWithTrailingNumber, eventType, message, eventName, timestamp);
                }
                , delegate(string keywordWithTrailingNumber, string eventType, string message, string eventName, DateTime timestamp)
                {
                    return alarm_SendToEventSrvr(keywordWithTrailingNumber, eventType, message, eventName, timestamp);
                }
                , delegate(int strID)
                {
                    return formMain_getStr(strID);
                }
                );
            Program.EventLog_WriteEntry(3, "Form1_Load", "After _xRelay = new XRelay(....)");

            // The message-box helper and the WCF host get the same relay before login, so status
            // lines they produce go to the same sink as the form's own.
            MessageBoxCP._XRelay = _xRelay;
            WCFServer.mxWcfSrvrHost._xRelay = _xRelay;
            Program._dmpToMXPBrigeNeedsStarted = MXSHARE.FOR_MXLIB.isDMP2MILST();

            MXSHARE.FOR_MXLIB._ernum = "11000";
            Program.EventLog_WriteEntry(3, "Form1_Load", "Before mipsdk_login(" + ((Program._licenseKeyGenerated == 0 && !Program._invalidLicenseKey) && (USE_MIP_MOST || USE_MIP_VIEWER)).ToString() + ")");
            // Login is attempted only when no license key was generated and the key is not
            // invalid. The same condition, inverted, makes the load exit a few steps later.
            if (Program._licenseKeyGenerated == 0 && !Program._invalidLicenseKey
                && (USE_MIP_MOST || USE_MIP_VIEWER))
            {
                Program.EventLog_WriteEntry(3, "Form1_Load", "Before2 mipsdk_login(" + ((iniFileMX._appMode == 1 || iniFileMX._appMode == 3 || iniFileMX._appMode == 5) && (!Program.USE_MIP_LOGINDIALOG) && !Program._noMilestone).ToString() + ")");
                // Login runs only for app modes 1, 3 and 5, when no login dialog is used and the
                // VideoOS server is not disabled. Otherwise the reason is written to the event log
                // with each term of the condition shown as True or False.
                if ((iniFileMX._appMode == 1 || iniFileMX._appMode == 3 || iniFileMX._appMode == 5)
                    && (!Program.USE_MIP_LOGINDIALOG) && !Program._noMilestone)
                {
                    string host = iniFileMX._remoteHost;
                    string port = iniFileMX._remotePort.ToString();
                    string usr = iniFileMX._mUser;
                    string pass = iniFileMX._mPass;
                    bool basic = iniFileMX._basicAuth;
                    // Values from Program override the ini credentials. If x_basicAuth is not
                    // "true" or "false", bool.TryParse sets basic to false, replacing the ini
                    // value rather than keeping it.
                    if (Program.x_mLoginValidEnoughToTry)
                    {
                        host = Program.x_remoteHost;
                        port = Program.x_remotePort;
                        usr = Program.x_user;
                        pass = Program.x_pass;
                        bool.TryParse(Program.x_basicAuth, out basic);
                    }
                    // A failed login is reported but does not stop the load. Later lookups then
                    // find no configuration items, and the sends return their failure text.
                    if (!mipsdk_login(host, usr, pass, basic, port))
                    {
                        _xRelay.UpdateStatLine(1, "Milestone login FAILED");
                        Program.EventLog_WriteEntry(1, "MELRAVIA_IM-ACXService", "Milestone login FAILED");
                    }
                    else
                    {
                        _xRelay.UpdateStatLine(1, "Milestone login SUCCESSFUL");
                    }
                }
                else
                {
                    Program.EventLog_WriteEntry(1, "mipsdk_login()", "ERROR_Mile2: ((iniFileMX._appMode ==["
                                           + (iniFileMX._appMode == 1 || iniFileMX._appMode == 3).ToString()
                                           + "] iniFileMX._APPMODE_ISON2MILE || iniFileMX._appMode ==["
                                           + (iniFileMX._appMode == 5).ToString()
                                           + "] iniFileMX._APPMODE_ALARMREM) && (!Program.USE_MIP_LOGINDIALOG)["
                                           + (!Program.USE_MIP_LOGINDIALOG).ToString()
                                           + "] && (!Program._noMilestone)["
                                           + (!Program._noMilestone).ToString()
                                           + "])");
                }
            }
            else
            {
                Program.EventLog_WriteEntry(1, "mipsdk_login()", "ERROR_Mile1: (Program._licenseKeyGenerated == 0["
                                               + (Program._licenseKeyGenerated == 0).ToString()
                                               + "] && (!Program._invalidLicenseKey)["
                                               + (!Program._invalidLicenseKey).ToString()
                                               + "] && (USE_MIP_MOST["
                                               + USE_MIP_MOST.ToString()
                                               + "] || USE_MIP_VIEWER["
                                               + USE_MIP_VIEWER.ToString()
                                               + "]))");
            }
            Program.EventLog_WriteEntry(5, "Form1_Load", "After mipsdk_login()");

            // Modes 1 and 3, and the ACM check, use the i2m window geometry; every other mode uses
            // the s2i geometry.
            if (iniFileMX._appMode == 1 || iniFileMX._appMode == 3 || MXSHARE.FOR_MXLIB.isACM(40001))
            {
                sizeAndPositionApp(iniFileMX._i2mSWidth, iniFileMX._i2mSHeight, iniFileMX._i2mLX, iniFileMX._i2mLY);
            }
            else
            {
                sizeAndPositionApp(iniFileMX._s2iSWidth, iniFileMX._s2iSHeight, iniFileMX._s2iLX, iniFileMX._s2iLY);
            }
            // A generated or invalid license key ends the load here, after the geometry is applied
            // but before any settings are copied.
            if (Program._licenseKeyGenerated > 0 || Program._invalidLicenseKey)
            {
                Program.EventLog_WriteEntry(1, "Form1_Load", "line(366) Application.Exit();");
                Application.Exit();
                return;
            }
            else
            {
                if (Program._initialLogMessage.Length > 0)
                {
                    textBoxLog_Text += Program._initialLogMessage + Environment.NewLine;
                }
            }

            // The _ernum values are progress codes. Each step overwrites the code, so an error
            // report shows the last stage reached. Some steps append the app-mode index in
            // brackets, for example "11040a[2]".
            MXSHARE.FOR_MXLIB._ernum = "11020";

            MXSHARE.FOR_MXLIB._ernum = "11040";
            chkBxListenIPv6_Checked = iniFileMX._localIPv6;
            MXSHARE.FOR_MXLIB._ernum = MXSHARE.FOR_MXLIB._ernum + "a[" + iniFileMX._appMode_iniBackup.ToString() + "]";
            // Taken from the ini backup of the app mode. setAppModeLabels later in this method
            // overwrites it with 2.
            comboBxAppMode_SelectedIndex = iniFileMX._appMode_iniBackup;
            MXSHARE.FOR_MXLIB._ernum = MXSHARE.FOR_MXLIB._ernum + "b[" + iniFileMX._appMode_iniBackup.ToString() + "]";
            current_comboBxAppMode_Idx = comboBxAppMode_SelectedIndex;
            saveIniWithTrue_AppMode_Idx = true;
            textBoxListenerIPBrdg_Text = iniFileMX._lstn_IPBrdg;
            // Assigning the listener port also recalculates portL, portR and portS from it.
            txtBxListenerPort_Text = iniFileMX._localPort.ToString();
            textBoxListenerPortMELRAVIA_ACM_Text = iniFileMX._acListenPort.ToString();

            textBoxSystemNameSmartCli_Text = _textBoxSystemNameSmartCli_Text = iniFileMX._systemName;
            textBoxListenerAcctDrSys_Text = iniFileMX._lstn_AcctDSys;
            textBoxListenerIPDrSys_Text = iniFileMX._lstn_IPdSys;
            textBoxListenerPortDrSys_Text = iniFileMX._lstn_PortDSys.ToString();

            txtBxRecipientHost_Text = iniFileMX._remoteHost;
            txtBxRecipientPort_Text = iniFileMX._remotePort.ToString();
            setRadioEventGenMode(iniFileMX._remoteMethod);

            MXSHARE.FOR_MXLIB._ernum = "11040-f";
            comboBxLogCtrl_SelectedIndex = iniFileMX._logCtrl;
            textBoxZKAddr_Text = iniFileMX._zkAddr;
            textBoxZKPollFreq_Text = iniFileMX._zkPollFrq.ToString();
            checkBoxZKSource_Checked = iniFileMX._zkOn;
            textBoxZKCommand_Text = iniFileMX._zkCommand;
            textBoxZKUser_Text = iniFileMX._zkLUser;
            textBoxZKPass_Text = iniFileMX._zkLPass;
            checkBoxReqUsersQuick_Checked = iniFileMX._reqUsersQuick;
            // Replaces an old deep-link base with the current one. The test string drops its first
            // five characters, the "http:" scheme, so a stored link with the same host and port
            // under either scheme is caught. A suffix in the old login form is replaced in the
            // same way.
            if (iniFileMX._DeepLink.Contains("http://localhost:8091/".Substring(Math.Min(5, "http://localhost:8091/".Length))))
                iniFileMX._DeepLink = "https://portal.example/#braratras/";
            if (iniFileMX._DeepLinkSUFX.Contains("login?requestedAction=modifyPerson[AMP]uniqueId=[USERID]"))
                iniFileMX._DeepLinkSUFX = "users/users/[USERID]";
            checkBoxMatrixOnAlarm_Checked = iniFileMX._matrixAlarm;
            checkBoxMatrixOnEvent_Checked = iniFileMX._matrixEvent;
            checkBoxUserCtrlOnAlarm_Checked = iniFileMX._userCtlAlarm;
            checkBoxUserCtrlOnEvent_Checked = iniFileMX._userCtlEvent;
            checkBoxBasicAuthentication_Checked = iniFileMX._basicAuth;
            textBoxExpectedAddr_ACM_Text = iniFileMX._plugin_IP;
            textBoxUpdtDoorsFreq_Text = iniFileMX._Freq_ReqDoors;
            chkBxUpdtDoorStatAfterAdmit_Checked = iniFileMX._UpdtDoor_OnAdmit;
            chkBxUpdtDoorStatNonPureAccess_Checked = iniFileMX._UpdtDoor_OnNonPA;
            textBoxImagePathACM_Text = iniFileMX._ImgPath;
            textBoxUserDeepLink_Text = iniFileMX._DeepLink;
            MXSHARE.FOR_MXLIB._ernum = "11040-i";
            MXSHARE.FOR_MXLIB._ernum = "11040-j";
            // Clamps the stored door-status frequency and writes the clamped text back before it
            // becomes the active seconds value.
            _UpdtDoorsFreqSeconds = getTxtBxUpdtDoorsFreq();
            checkBoxAlwaysEvent_Checked = iniFileMX._alwaysEvent;
            textBoxAlarmKeywords_Text = iniFileMX._alarmKeys;
            txtBxRecipientUser_Text = iniFileMX._mUser;
            txtBxRecipientPass_Text = iniFileMX._mPass;

            // setAppModeLabels sets the app-mode index to 2 whatever mode it is given. This must
            // happen before selections_deviceMappping, which fills the grid only when it sees
            // index 2 or the other mode conditions.
            setAppModeLabels(getTrueAppMode());
            MXSHARE.FOR_MXLIB._ernum = "11040-k";

            // Fills the device-map grid from the ini columns without clearing it first. Every row
            // starts with the _CAMMAP_INI colour until a refresh confirms it.
            selections_deviceMappping(false, Tool.INITIALIZE);

            MXSHARE.FOR_MXLIB._ernum = "11040-m";
            // In modes 1 and 3 the grid is reconciled with live cameras at startup when the
            // refresh flag is set, which is the default. Otherwise only the non-editable columns
            // are greyed.
            if (iniFileMX._appMode == 1 || iniFileMX._appMode == 3)
            {
                MXSHARE.FOR_MXLIB._ernum = "11060-g";
                if (chkBxDMRefreshOnStart_Checked)
                {
                    buttonRefreshMilestoneCams_Click(null, null);
                }
                else
                    _mxpbListGridDevMap.greyNonEditColumns();
                MXSHARE.FOR_MXLIB._ernum = "11060-i";

                MXSHARE.FOR_MXLIB._ernum = "11060-k";
            }
            MXSHARE.FOR_MXLIB._ernum = "11040";
            // Marks the server as wanted. formMain_serverIsLive reports true only while both this
            // and _keepInForm are set.
            _keepInServer = true;
            Program.EventLog_WriteEntry(2, "MELRAVIA_IM-ACXService", "_keepInServer set to [" + _keepInServer.ToString() + "];");
            MXSHARE.FOR_MXLIB._ernum = "11050";
            // Alarm-reminder mode returns here, so the relay is never started, the WCF channel is
            // not opened and both load-complete flags stay false.
            if (iniFileMX._appMode == 5)
            {
                lock (_LockTextBoxLog)
                {
                    addToTextBoxLog("Sending Alarm Reminders ..." + System.Environment.NewLine);
                }
                return;
            }

            // The relay is started, then the loading thread blocks for 9 s before checking
            // _keepInServer. A stop requested during that window, through formMain_getInt 20 or
            // 32, leads to buttonStop_Click instead of buttonStart_Click.
            _xRelay.StartProcess();
            Thread.Sleep(slp_9000);
            if (_keepInServer)
            {
                Program.EventLog_WriteEntry(2, "MELRAVIA_IM-ACXService", "Before buttonStart_Click(sender, e);1");
                buttonStart_Click(sender, e);
            }
            else
                buttonStop_Click(sender, e);

            showSelectedSource();
            _apReady = true;
            MXSHARE.FOR_MXLIB._ernum = "11060";
            // Bit flags for readiness: this sets 4 and buttonStart_Click sets 2, so after a full
            // load with a start both are present (value at least 6).
            iniFileMX._mxIsReady |= 4;
            // buttonStart_Click may already have opened the channel under its own ACM check.
            // startWcfSrvcChannel returns at once when the host state is already 2.
            if (MXSHARE.FOR_MXLIB.isACM(40020))
            {
                startWcfSrvcChannel();
            }

            MXSHARE.FOR_MXLIB._ernum = "11060-c";
            MXSHARE.FOR_MXLIB._ernum = "11060-e";
            MXSHARE.FOR_MXLIB._ernum = "11060-l";
            comboBxListenAnalyMode_SelectedIdx = iniFileMX._analyMode;
            // Chooses the fallback item for events with no mapped device. The name passed in is
            // first overwritten with "AcsCtl" by the callee and replaced only when an item name
            // matches exactly.
            _itemIfItemNotFound = getAnItemToAssocWithNoPhoneHomeAlarms("almostAnything", ref _itemIfItemNotFoundName);

            // Snapshot of the generate, matrix and trigger-event switches as one '~'-joined
            // string, used later by UpdateStat_outputMilestoneEvCtrls.
            _milestoneEventControls_Text = milestoneEventControls_TextWorker('~');

            _FormMainloadDONE = true;
            _formMain_LoadComplete = true;
        }//Form1_Load
        /// <summary>
        /// Searches input-event items, then server items, for a case-insensitive name match. With
        /// no match it returns the first server if any exist, then the first camera, else null.
        /// Example: with "almostAnything" and no such name, the first server is returned and
        /// itemNameToPlaceInAlarm stays "AcsCtl".
        /// </summary>
        private VideoOS.Platform.Item getAnItemToAssocWithNoPhoneHomeAlarms(string EventNameToTryToFind, ref string itemNameToPlaceInAlarm)
        {
            itemNameToPlaceInAlarm = "AcsCtl";
            bool useNoAcmItem = true;
            List<VideoOS.Platform.Item> inevents = VideoOS.Platform.Configuration.Instance.GetItemsByKind(VideoOS.Platform.Kind.InputEvent);
            for (int row = 0; row < inevents.Count; row++)
            {
                if (inevents[row].Name.ToUpper().Equals(EventNameToTryToFind.ToUpper()))
                {
                    if (useNoAcmItem)
                    {
                        itemNameToPlaceInAlarm = inevents[row].Name;
                        return inevents[row];
                    }
                }
            }
            // The server search reuses the list variable, so the fallback just below returns the
            // first server item, not the first input event.
            inevents = VideoOS.Platform.Configuration.Instance.GetItemsByKind(VideoOS.Platform.Kind.Server);
            for (int row = 0; row < inevents.Count; row++)
            {
                if (inevents[row].Name.ToUpper().Equals(EventNameToTryToFind.ToUpper()))
                {
                    if (useNoAcmItem)
                    {
                        itemNameToPlaceInAlarm = inevents[row].Name;
                        return inevents[row];
                    }
                }
            }
            if (inevents.Count > 0)
            {
                return inevents[0];
            }
            // Cameras are the last resort. The ref name stays "AcsCtl" for both fallbacks.
            inevents = VideoOS.Platform.Configuration.Instance.GetItemsByKind(VideoOS.Platform.Kind.Camera);
            if (inevents.Count > 0)
            {
                return inevents[0];
            }
            return null;
        }
        public void setNonAcmLabel(int idx, string val, Color bColor, Color fColor)
        {
        }//setNonAcmLabel()

        /// <summary>
        /// Returns early unless the app-mode index is 2, or, for other modes, the ACM check is
        /// false and the mode is analytics-to-server or index 3. Any exception inside is swallowed,
        /// so a null _ini or a grid error leaves the grid as it was.
        /// </summary>
        private void selections_deviceMappping(bool clear, Tool t)
        {
            bool acmDeviceMapping = comboBxAppMode_SelectedIndex == 2;
            if (!acmDeviceMapping)
            {
                if (MXSHARE.FOR_MXLIB.isACM(14000) || (isAnalyticsToMilestone() <= 0 && comboBxAppMode_SelectedIndex != 3)) return;
            }
            try
            {
                if (clear)
                {
                    _mxpbListGridDevMap.dataGridViewNames.Clear();
                }
                // COPY stores grid columns 1 to 5 as '~'-joined ini strings, then writes schedule
                // column 8, keyed by the GUID in column 3, to the default schedule file.
                if (t == Tool.COPY)
                {
                    _ini.setStr("devMapCol1", _mxpbListGridDevMap.getListString('~', 1));
                    _ini.setStr("devMapCol2", _mxpbListGridDevMap.getListString('~', 2));
                    _ini.setStr("devMapColGuid", _mxpbListGridDevMap.getListString('~', 3));
                    _ini.setStr("devMapColDBMSec", _mxpbListGridDevMap.getListString('~', 4));
                    _ini.setStr("devMapColDBEvent", _mxpbListGridDevMap.getListString('~', 5));
                    saveColumnToFile(8, 3, _this._ini.INI_SCHEDULE_DEFAULT_NAME);
                }
                else if(t == Tool.INITIALIZE)
                {
                    // The fill defaults are "0.0" for debounce seconds and "0" for the event
                    // number, used where the stored lists are shorter. The last argument is passed
                    // to fillListBox as given.
                    if (isAnalyticsToMilestone() > 0 || acmDeviceMapping || comboBxAppMode_SelectedIndex == 3)
                    {
                        _mxpbListGridDevMap.fillListBox("Status", _CAMMAP_INI_STR, _CAMMAP_INI, "Milestone Camera"
                        , _ini.getStr("devMapCol1"), "Analytics Device Name", _ini.getStr("devMapCol2")
                        , "Milestone GUID", _ini.getStr("devMapColGuid")
                        , "Incoming Debounce Period (Seconds)", _ini.getStr("devMapColDBMSec"), "0.0"
                        , "Triggering Event Number", _ini.getStr("devMapColDBEvent"), "0"
                        , '~',"110100");
                    }
                    // Runs on every INITIALIZE, even when the grid was not filled, with -1 as the
                    // row argument.
                    _mxpbListGridDevMap.updateActiveSchedule(-1);
                }
            }
            catch (Exception) { }
        }//selections_deviceMappping()
        /// <summary>
        /// Writes numDefualtRowsToAdd identical lines. Each line is seven tilde-separated runs of
        /// 'Y' followed by the separator and the default GUID, so every line ends with
        /// "^ignoreGuid". A count of 0 writes an empty file, and a negative count throws when the
        /// array is created.
        /// </summary>
        public void saveDefualtScheduleFile(int numDefualtRowsToAdd, string outFilename)
        {
            string[] outFile = new string[numDefualtRowsToAdd];
            int row;
            for (row = 0; row < numDefualtRowsToAdd; row++)
                outFile[row] = "YYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYY~"
                    + "YYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYY~"
                    + "YYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYY~"
                    + "YYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYY~"
                    + "YYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYY~"
                    + "YYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYY~"
                    + "YYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYY"
                    + _guidSeparator.ToString() + _defualtGuid;
            File.WriteAllLines(outFilename, outFile);
        }
        /// <summary>
        /// The grid returns one line per row for the given column, joined to that row's GUID column
        /// by the separator. File.WriteAllLines replaces any existing file.
        /// </summary>
        public void saveColumnToFile(int colNum, int guidColNum, string outFilename)
        {
            string[] outFile = _mxpbListGridDevMap.getListStringAy(colNum, guidColNum, _guidSeparator.ToString());
            File.WriteAllLines(outFilename, outFile);
        }//void saveColumnToFile(
        /// <summary>
        /// Alarm-reminder mode in the ini always wins; otherwise the app-mode combo index is used,
        /// and after Form1_Load that index is 2.
        /// </summary>
        public static int getTrueAppMode()
        {
            return (iniFileMX._appMode == 5) ? 5
            : comboBxAppMode_SelectedIndex;
        }
        /// <summary>
        /// Short mode tag for the relay. Index 2 has no case, so with the index that Form1_Load
        /// sets this returns "UNKNWN" unless the ini mode is 5.
        /// </summary>
        public static string mode()
        {
            switch (getTrueAppMode())
            {
                case 5: return "ALARMREM";
                case 0: return FOR_MXLIB.isDMP() ? "SC2D" : "SC2I";
                case 1: return FOR_MXLIB.isDMP() ? "D2M" : "I2M";
                case 3: return "B2M";
                case 4: return "ZK";
            }
            return "UNKNWN";
        }

        /// <summary>
        /// Reading and writing both normalize the port text through
        /// set_portL_portR_portS_ReturnPortL, so the stored value is always the integer form and
        /// the three derived ports stay in step with it.
        /// </summary>
        static public string txtBxListenerPort_Text
        {
            get
            {
                _txtBxListenerPort_Text = set_portL_portR_portS_ReturnPortL(_txtBxListenerPort_Text);
                return _txtBxListenerPort_Text;
            }
            set { _txtBxListenerPort_Text = set_portL_portR_portS_ReturnPortL(value); }
        }//txtBxListenerPort_Text()
        /// <summary>
        /// Parses the text with 85 passed as the fallback, then derives the other two ports.
        /// Example: "90" gives "90", "91" and "92"; text strToInt cannot parse gives "85", "86" and
        /// "87".
        /// </summary>
        static private string set_portL_portR_portS_ReturnPortL(string txtBxListenerPortText)
        {
            int portA2Mx = SharedFiles.myTools.strToInt(txtBxListenerPortText, 85);
            _portA2MX = portA2Mx.ToString();
            int tportMX2a = portA2Mx + 1;
            _portMX2A = tportMX2a.ToString();
            int tportSRVCS = portA2Mx + 2;
            _portSRVCS = tportSRVCS.ToString();
            return _portA2MX;
        }//set_portL_portR_portS_ReturnPortL()
        public bool txtBxListenerPort_Enabled
        {
            get
            {
                _txtBxListenerPort_Text = set_portL_portR_portS_ReturnPortL(_txtBxListenerPort_Text);
                return _txtBxListenerPort_Enabled;
            }
            set { _txtBxListenerPort_Enabled = value; }
        }//txtBxListenerPort_Enabled()
        /// <summary>
        /// Each getter assigns the port property to itself to recalculate the derived ports, then
        /// returns its own value.
        /// </summary>
        static public string portL
        {
            get
            {
                txtBxListenerPort_Text = txtBxListenerPort_Text;
                return _portA2MX;
            }
        }
        static public string portR
        {
            get
            {
                txtBxListenerPort_Text = txtBxListenerPort_Text;
                return _portMX2A;
            }
        }
        static public string portS
        {
            get
            {
                txtBxListenerPort_Text = txtBxListenerPort_Text;
                // Falls back to "87", which is two above the default listener port of 85.
                if (_portSRVCS == null || _portSRVCS.Length < 1) _portSRVCS = "87";
                return _portSRVCS;
            }
        }
        public string txtBxRecipientHost_Text
        {
            get { return _txtBxRecipientHost_Text; }
            set { _txtBxRecipientHost_Text = value; }
        }
        public string txtBxRecipientPort_Text
        {
            get { return _txtBxRecipientPort_Text; }
            set { _txtBxRecipientPort_Text = value; }
        }
        public string txtBxRecipientUser_Text
        {
            get { return _txtBxRecipientUser_Text; }
            set { _txtBxRecipientUser_Text = value; }
        }
        public string txtBxRecipientPass_Text
        {
            get { return _txtBxRecipientPass_Text; }
            set { _txtBxRecipientPass_Text = value; }
        }
        public bool txtBxRecipientPass_Enabled
        {
            get { return _txtBxRecipientPass_Enabled; }
            set { _txtBxRecipientPass_Enabled = value; }
        }
        static public string comboBoxDMP_commands_Text
        {
            get { return _comboBoxDMP_commands_Text; }
            set { _comboBoxDMP_commands_Text = value; }
        }
        static public string textBoxListenerIPDrSys_Text
        {
            get { return _textBoxListenerIPDrSys_Text; }
            set { _textBoxListenerIPDrSys_Text = value; }
        }
        public string textBoxListenerPortDrSys_Text
        {
            get { return _textBoxListenerPortDrSys_Text; }
            set { _textBoxListenerPortDrSys_Text = value; }
        }
        static public string textBoxListenerIPBrdg_Text
        {
            get { return _textBoxListenerIPBrdg_Text; }
            set { _textBoxListenerIPBrdg_Text = value; }
        }
        static public string textBoxListenerAcctDrSys_Text
        {
            get { return _textBoxListenerAcctDrSys_Text; }
            set { _textBoxListenerAcctDrSys_Text = value; }
        }
        static public string textBoxAlarmKeywords_Text
        {
            get { return _textBoxAlarmKeywords_Text; }
            set { _textBoxAlarmKeywords_Text = value; }
        }
        public string textBoxEmailUser_Text
        {
            get { return _textBoxEmailUser_Text; }
            set { _textBoxEmailUser_Text = value; }
        }
        public string textBoxEmailSubject_Text
        {
            get { return _textBoxEmailSubject_Text; }
            set { _textBoxEmailSubject_Text = value; }
        }
        public string textBoxEmailPass_Text
        {
            get { return _textBoxEmailPass_Text; }
            set { _textBoxEmailPass_Text = value; }
        }
        public string textBoxEmailFrom_Text
        {
            get { return _textBoxEmailFrom_Text; }
            set { _textBoxEmailFrom_Text = value; }
        }
        public string textBoxEmailPort_Text
        {
            get { return _textBoxEmailPort_Text; }
            set { _textBoxEmailPort_Text = value; }
        }
        public string textBoxEmailSrvr_Text
        {
            get { return _textBoxEmailSrvr_Text; }
            set { _textBoxEmailSrvr_Text = value; }
        }
        public string textBoxLogMaxBytes_Text
        {
            get { return _textBoxLogMaxBytes_Text; }
            set { _textBoxLogMaxBytes_Text = value; }
        }
        public string textBoxACM_specs_Text
        {
            get { return _textBoxACM_specs_Text; }
            set { _textBoxACM_specs_Text = value; }
        }
        static public string textBoxSystemNameSmartCli_Text
        {
            get { return _textBoxSystemNameSmartCli_Text; }
            set { _textBoxSystemNameSmartCli_Text = value; }
        }//textBoxSystemNameSmartCli_Text()
        static public string textBoxListenerPortMELRAVIA_ACM_Text
        {
            get { return _textBoxListenerPortMELRAVIA_ACM_Text; }
            set { _textBoxListenerPortMELRAVIA_ACM_Text = value; }
        }//textBoxListenerPortMELRAVIA_ACM_Text()
        static public string textBoxExpectedAddr_ACM_Text
        {
            get { return _textBoxExpectedAddr_ACM_Text; }
            set { _textBoxExpectedAddr_ACM_Text = value; }
        }//textBoxExpectedAddr_ACM_Text()
        static public string textBoxUserDeepLink_Text
        {
            get { return _textBoxUserDeepLink_Text; }
            set { _textBoxUserDeepLink_Text = value; }
        }//textBoxUserDeepLink_Text()
        static public string textBoxImagePathACM_Text
        {
            get { return _textBoxImagePathACM_Text; }
            set { _textBoxImagePathACM_Text = value; }
        }//textBoxImagePathACM_Text()
        public string textBoxUpdtDoorsFreq_Text
        {
            get { return _textBoxUpdtDoorsFreq_Text; }
            set { _textBoxUpdtDoorsFreq_Text = value; }
        }//textBoxUpdtDoorsFreq_Text()
        public bool chkBxUpdtDoorStatAfterAdmit_Checked
        {
            get { return _checkBoxUpdtDoorStatAfterAdmit_Checked; }
            set { _checkBoxUpdtDoorStatAfterAdmit_Checked = value; }
        }//chkBxUpdtDoorStatAfterAdmit_Checked()
        public bool chkBxUpdtDoorStatNonPureAccess_Checked
        {
            get { return _checkBoxUpdtDoorStatNonPureAccess_Checked; }
            set { _checkBoxUpdtDoorStatNonPureAccess_Checked = value; }
        }//chkBxUpdtDoorStatNonPureAccess_Checked()
        public string textBoxDeviceToAdd_Text
        {
            get
            {
                return _textBoxDeviceToAdd_Text;
            }
            set
            {
                _textBoxDeviceToAdd_Text = value;
            }
        }
        public string textBoxMXPBHost_Text
        {
            get
            {
                return _textBoxMXPBHost_Text;
            }
            set
            {
                _textBoxMXPBHost_Text = value;
            }
        }
        public string textBoxMXPBPort_Text
        {
            get
            {
                return _textBoxMXPBPort_Text;
            }
            set
            {
                _textBoxMXPBPort_Text = value;
            }
        }
        public string _textBoxEventName_Text
        {
            get
            {
                return __textBoxEventName_Text;
            }
            set
            {
                __textBoxEventName_Text = value;
            }
        }
        public string _textBoxEventType_Text
        {
            get
            {
                return __textBoxEventType_Text;
            }
            set
            {
                __textBoxEventType_Text = value;
            }
        }
        public string _textBoxMessage_Text
        {
            get
            {
                return __textBoxMessage_Text;
            }
            set
            {
                __textBoxMessage_Text = value;
            }
        }
        public string textBoxZKPass_Text
        {
            get
            {
                return _textBoxZKPass_Text;
            }
            set
            {
                _textBoxZKPass_Text = value;
            }
        }
        public string textBoxZKUser_Text
        {
            get
            {
                return _textBoxZKUser_Text;
            }
            set
            {
                _textBoxZKUser_Text = value;
            }
        }
        static public string textBoxZKAddr_Text
        {
            get
            {
                return _textBoxZKAddr_Text;
            }
            set
            {
                _textBoxZKAddr_Text = value;
            }
        }
        static public string textBoxZKPollFreq_Text
        {
            get
            {
                return _textBoxZKPollFreq_Text;
            }
            set
            {
                _textBoxZKPollFreq_Text = value;
            }
        }
        public string textBoxZKCommand_Text
        {
            get
            {
                return _textBoxZKCommand_Text;
            }
            set
            {
                _textBoxZKCommand_Text = value;
            }
        }
        public bool textBoxZKCommand_Enabled
        {
            get
            {
                return _textBoxZKCommand_Enabled;
            }
            set
            {
                _textBoxZKCommand_Enabled = value;
            }
        }
        public bool chkBxDebug_Checked
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        static public string textBoxLog_Text
        {
            get
            {
                return _textBoxLog_Text;
            }
            set
            {
            }
        }
        public bool checkBoxPCLogB_Checked
        {
            get
            {
                return _checkBoxPCLogB_Checked;
            }
            set
            {
                _checkBoxPCLogB_Checked = value;
            }
        }
        public bool checkBoxPCLogC_Checked
        {
            get
            {
                return _checkBoxPCLogC_Checked;
            }
            set
            {
                _checkBoxPCLogC_Checked = value;
            }
        }
        public bool checkBoxPCLogE_Checked
        {
            get
            {
                return _checkBoxPCLogE_Checked;
            }
            set
            {
                _checkBoxPCLogE_Checked = value;
            }
        }
        public bool checkBoxPCLogN_Checked
        {
            get
            {
                return _checkBoxPCLogN_Checked;
            }
            set
            {
                _checkBoxPCLogN_Checked = value;
            }
        }
        /// <summary>
        /// The three generate-mode flags are set as a group. Setting one to true clears the other
        /// two. Setting one to false sets the other two to true, so only assign true to select a
        /// mode.
        /// </summary>
        static public bool radioButtonGenAlarm_Checked
        {
            get
            {
                return _radioButtonGenAlarm_Checked;
            }
            set
            {
                _radioButtonGenAlarm_Checked = value;
                _radioButtonGenEvent_Checked = !value;
                _radioButtonGenSmart_Checked = !value;
            }
        }
        static public bool radioButtonGenEvent_Checked
        {
            get
            {
                return _radioButtonGenEvent_Checked;
            }
            set
            {
                _radioButtonGenAlarm_Checked = !value;
                _radioButtonGenEvent_Checked = value;
                _radioButtonGenSmart_Checked = !value;
            }
        }
        static public bool radioButtonGenSmart_Checked
        {
            get
            {
                return _radioButtonGenSmart_Checked;
            }
            set
            {
                _radioButtonGenAlarm_Checked = !value;
                _radioButtonGenEvent_Checked = !value;
                _radioButtonGenSmart_Checked = value;
            }
        }
        static public bool checkBoxMatrixOnAlarm_Checked
        {
            get
            {
                return _checkBoxMatrixOnAlarm_Checked;
            }
            set
            {
                _checkBoxMatrixOnAlarm_Checked = value;
            }
        }
        static public bool checkBoxReqUsersQuick_Checked
        {
            get
            {
                return _checkBoxReqUsersQuick_Checked;
            }
            set
            {
                _checkBoxReqUsersQuick_Checked = value;
            }
        }
        static public bool checkBoxUserCtrlOnAlarm_Checked
        {
            get
            {
                return _checkBoxUserCtrlOnAlarm_Checked;
            }
            set
            {
                _checkBoxUserCtrlOnAlarm_Checked = value;
            }
        }
        static public bool checkBoxUserCtrlOnEvent_Checked
        {
            get
            {
                return _checkBoxUserCtrlOnEvent_Checked;
            }
            set
            {
                _checkBoxUserCtrlOnEvent_Checked = value;
            }
        }
        static public bool checkBoxMatrixOnEvent_Checked
        {
            get
            {
                return _checkBoxMatrixOnEvent_Checked;
            }
            set
            {
                _checkBoxMatrixOnEvent_Checked = value;
            }
        }
        public bool checkBoxBasicAuthentication_Checked
        {
            get
            {
                return _checkBoxBasicAuthentication_Checked;
            }
            set
            {
                _checkBoxBasicAuthentication_Checked = value;
            }
        }
        static public bool checkBoxAlwaysEvent_Checked
        {
            get
            {
                return _checkBoxAlwaysEvent_Checked;
            }
            set
            {
                _checkBoxAlwaysEvent_Checked = value;
            }
        }
        public bool checkBoxZKSource_Checked
        {
            get
            {
                return _checkBoxZKSource_Checked;
            }
            set
            {
                _checkBoxZKSource_Checked = value;
            }
        }
        public bool chkBxDMRefreshOnStart_Checked
        {
            get
            {
                return _chkBxDMRefreshOnStart_Checked;
            }
            set
            {
                _chkBxDMRefreshOnStart_Checked = value;
            }
        }
        public bool chkBxMatchByCamGuid_Checked
        {
            get
            {
                return _chkBxMatchByCamGuid_Checked;
            }
            set
            {
                _chkBxMatchByCamGuid_Checked = value;
            }
        }
        public bool chkBxClearCustomDevNames_Checked
        {
            get
            {
                return _chkBxClearCustomDevNames_Checked;
            }
            set
            {
                _chkBxClearCustomDevNames_Checked = value;
            }
        }
        public int comboBxListenAnalyMode_SelectedIdx
        {
            get
            {
                return _comboBxListenAnalyMode_SelectedIdx;
            }
            set
            {
                _comboBxListenAnalyMode_SelectedIdx = value;
            }
        }//comboBxListenAnalyMode_SelectedIdx
        public bool chkBxListenIPv6_Checked
        {
            get
            {
                return _chkBxListenIPv6_Checked;
            }
            set
            {
                _chkBxListenIPv6_Checked = value;
            }
        }
        static public int comboBxAppMode_SelectedIndex
        {
            get
            {
                return _comboBxAppMode_SelectedIndex;
            }
            set
            {
                _comboBxAppMode_SelectedIndex = value;
            }
        }
        static public int comboBxLogCtrl_SelectedIndex
        {
            get
            {
                return _comboBxLogCtrl_SelectedIndex;
            }
            set
            {
                _comboBxLogCtrl_SelectedIndex = value;
            }
        }
        /// <summary>
        /// Packs the four log checkboxes into eight Y/N characters at positions 0, 1, 3 and 7; the
        /// other positions are always "N". Example: B and E checked gives "YNNYNNNN". The setter
        /// reads those four positions, so the value it is given must be at least eight characters
        /// long.
        /// </summary>
        public string checkBoxPCLogsYN
        {
            get
            {
                return (checkBoxPCLogB_Checked ? "Y" : "N") + (checkBoxPCLogC_Checked ? "Y" : "N") + "N" + (checkBoxPCLogE_Checked ? "Y" : "N") + "NNN" + (checkBoxPCLogN_Checked ? "Y" : "N");
            }
            set
            {
                string tString = value;
                checkBoxPCLogB_Checked = tString.Substring(0, 1).Equals("Y");
                checkBoxPCLogC_Checked = tString.Substring(1, 1).Equals("Y");
                checkBoxPCLogE_Checked = tString.Substring(3, 1).Equals("Y");
                checkBoxPCLogN_Checked = tString.Substring(7, 1).Equals("Y");
            }
        }//checkBoxPCLogsYN()
        /// <summary>
        /// Lines of command-line help: switches for the ini and license file names, message level
        /// and alarm-reminder mode, and the positional ports and host.
        /// </summary>
        public static System.Collections.ArrayList fillHelpAy()
        {
            return new System.Collections.ArrayList() {
            "MELRAVIA_IM-ACX.exe /OPTIONS LocalServerPort MilestoneHostIPAddress MilestoneHostPort",
            "/A Alarm Reminders mode.",
            "/M3 shows all messages. /M0 shows least messages.",
            "/i:optionalIniName - if no path then current directory.",
            "/L:optionalLicenseFile - do not specify path.",
            "LocalServerPort = the local server's listening port",
            "MilestoneHostIPAddress = recipientIP_Name",
            "MilestoneHostPort = recipientIP_Port"};
        }
        public void addToTextBoxLog(string message)
        {
        }
        public void sizeAndPositionApp(int width,int height,int x,int y)
        {
        }
        /// <summary>
        /// Maps the radio group to the relay's numbering: ini mode 0 always gives 3; otherwise
        /// alarm gives 0, event gives 1, and anything else gives 2 for keyword-based generation.
        /// formMain_getInt(2) returns this.
        /// </summary>
        private static int getRadioEventGenMode()
        {
            return getRadioEventGenMode(iniFileMX._appMode);
        }
        private static int getRadioEventGenMode(int appMode)
        {
            if (appMode == 0) return 3;
            if (radioButtonGenAlarm_Checked)
                return 0;
            if (radioButtonGenEvent_Checked)
                return 1;
            return 2;
        }
        /// <summary>
        /// Any value other than 0 or 1, including values out of range, selects keyword mode. Each
        /// choice is logged at level _db through the relay, so the relay must exist before this
        /// runs.
        /// </summary>
        private void setRadioEventGenMode(int remoteMethod)
        {
            if (remoteMethod == 0)
            {
                _xRelay.UpdateStatLine(_db, "Sets radioButtonGenAlarm_Checked = true; setRadioEventGenMode(" + remoteMethod.ToString() + ")");
                radioButtonGenAlarm_Checked = true;
            }
            else if (remoteMethod == 1)
            {
                _xRelay.UpdateStatLine(_db, "Sets radioButtonGenEvent_Checked = true; setRadioEventGenMode(" + remoteMethod.ToString() + ")");
                radioButtonGenEvent_Checked = true;
            }
            else
            {
                _xRelay.UpdateStatLine(_db, "Sets radioButtonGenSmart_Checked = true; setRadioEventGenMode(" + remoteMethod.ToString() + ")");
                radioButtonGenSmart_Checked = true;
            }
        }//setRadioEventGenMode()
        /// <summary>
        /// Whatever apMode it is given, the app-mode index ends at 2 and the recipient password
        /// field is enabled.
        /// </summary>
        private void setAppModeLabels(int apMode)
        {
            txtBxRecipientPass_Enabled = true;
            _readyToTest_tabPageAppCtrlMELRAVIA_Text = true;
            comboBxAppMode_SelectedIndex = 2;
        }
        /// <summary>
        /// Returns 1 only when the ini app mode is 1. selections_deviceMappping uses it as a
        /// count-like test (greater than 0).
        /// </summary>
        private int isAnalyticsToMilestone()
        {
            if (iniFileMX._appMode != 1) return 0;
            return 1;
        }
        /// <summary>
        /// iniFileMX receives the error text by ref, starting as "mxIsService", and may replace it.
        /// The result is kept in _ini for the device-map columns.
        /// </summary>
        public void openIniFile(string inIniFileName, bool emailSenderMode)
        {
            Program.EventLog_WriteEntry(2, "MX", "Doing openIniFile(" + inIniFileName + ", " + emailSenderMode.ToString() + ")");

            MXSHARE.FOR_MXLIB._ernum = "12000"; string iniDirInputError = "mxIsService";
            _ini = new iniFileMX(inIniFileName, emailSenderMode, ref iniDirInputError);
        }//openIniFile()
        private void showSelectedSource()
        {
        }//showSelectedSource()
        public void getAppSizeAndPosition()
        {
        }//getAppSizeAndPosition()
        public void saveAppSizeAndPosition()
        {
            if (Program._appExitEarly) return;
        }//saveAppSizeAndPosition()
        private void buttonSettingsSave2_Click(object sender, EventArgs e)
        {
            buttonSettingsSave_Click(sender, e);
        }
        private void buttonSettingsSave_Click(object sender, EventArgs e)
        {
        }//buttonSettingsSave_Click()
        /// <summary>
        /// Re-splits all five recipient lists, then pads any list shorter than the user list:
        /// emails get a placeholder address, the send flag becomes "False", the first delay 0.5 and
        /// the next delay 12. Example: users "a~b~c" with emails "x" gives three emails, the first
        /// "x". Longer lists are left as they are.
        /// </summary>
        private void fillFromIni_ensureAyLens(ref string[] aUserAy, ref string[] aEmailAy
            , ref string[] aSendAy, ref string[] aSend1stAy, ref string[] aSendNextAy)
        {
            aUserAy = iniFileMX._alarmUsers.Split(FOR_ACM._TILDE_CHR);
            aEmailAy = iniFileMX._alarmEmails.Split(FOR_ACM._TILDE_CHR);
            aSendAy = iniFileMX._alarmSends.Split(FOR_ACM._TILDE_CHR);
            aSend1stAy = iniFileMX._alarmSend1sts.Split(FOR_ACM._TILDE_CHR);
            aSendNextAy = iniFileMX._alarmSendNexts.Split(FOR_ACM._TILDE_CHR);
            int f = 0; string[] a;
            // Splitting the user list again yields a new array of the right length; its first
            // entries are then overwritten with the existing values, and the rest get defaults.
            // The float defaults use the current culture, so 0.5 may be written as "0,5".
            if (aEmailAy.Length < aUserAy.Length)
            {
                a = iniFileMX._alarmUsers.Split(FOR_ACM._TILDE_CHR);
                for (f = 0; f < aEmailAy.Length; f++) a[f] = aEmailAy[f];
                while (f < aUserAy.Length) a[f++] = "youremail@xyz.com";
                aEmailAy = a;
            }
            if (aSendAy.Length < aUserAy.Length)
            {
                a = iniFileMX._alarmUsers.Split(FOR_ACM._TILDE_CHR);
                for (f = 0; f < aSendAy.Length; f++) a[f] = aSendAy[f];
                while (f < aUserAy.Length) a[f++] = (false).ToString();
                aSendAy = a;
            }
            if (aSend1stAy.Length < aUserAy.Length)
            {
                a = iniFileMX._alarmUsers.Split(FOR_ACM._TILDE_CHR);
                for (f = 0; f < aSend1stAy.Length; f++) a[f] = aSend1stAy[f];
                while (f < aUserAy.Length) a[f++] = (0.5f).ToString();
                aSend1stAy = a;
            }
            if (aSendNextAy.Length < aUserAy.Length)
            {
                a = iniFileMX._alarmUsers.Split(FOR_ACM._TILDE_CHR);
                for (f = 0; f < aSendNextAy.Length; f++) a[f] = aSendNextAy[f];
                while (f < aUserAy.Length) a[f++] = (12f).ToString();
                aSendNextAy = a;
            }
        }//fillFromIni_ensureAyLens()
        /// <summary>
        /// Defaults depend on the ZK checkbox. With it set, only the ZK address, poll frequency and
        /// command change. Otherwise the listener port becomes 85, which moves the derived ports to
        /// 86 and 87, and modes 1 and 3 also get default credentials. Both branches reset the
        /// recipient host, port 7101, keyword mode and the FAIL/REJECT keywords.
        /// </summary>
        private void buttonSettingsDefaults_Click(object sender, EventArgs e)
        {
            if (checkBoxZKSource_Checked)
            {
                textBoxZKAddr_Text = "10.11.11.175:81";
                textBoxZKPollFreq_Text = (1000).ToString();
                textBoxZKCommand_Text = "/iaccess/ProcessAccData/?type=all&logid=0&step=100";
            }
            else
            {
                txtBxListenerPort_Text = (85).ToString();
                textBoxListenerPortMELRAVIA_ACM_Text = (1225).ToString();
                chkBxListenIPv6_Checked = false;
                if (iniFileMX._appMode == 1 || iniFileMX._appMode == 3)
                {
                    txtBxRecipientUser_Text = "admin";
                    txtBxRecipientPass_Text = "apassword";
                }
            }
            txtBxRecipientHost_Text = "127.0.0.1";
            txtBxRecipientPort_Text = (7101).ToString();
            setRadioEventGenMode(2);
            textBoxAlarmKeywords_Text = "FAIL,REJECT";
        }//buttonSettingsDefaults_Click()
        /// <summary>
        /// Restores the same fields from the ini values in memory, split by the ZK checkbox in the
        /// same way as the defaults. Nothing is reread from disk.
        /// </summary>
        private void buttonSettingsUndo_Click(object sender, EventArgs e)
        {
            if (checkBoxZKSource_Checked)
            {
                textBoxZKAddr_Text = iniFileMX._zkAddr;
                textBoxZKPollFreq_Text = iniFileMX._zkPollFrq.ToString();
                textBoxZKCommand_Text = iniFileMX._zkCommand;
                textBoxZKUser_Text = iniFileMX._zkLUser;
                textBoxZKPass_Text = iniFileMX._zkLPass;
            }
            else
            {
                textBoxListenerIPBrdg_Text = iniFileMX._lstn_IPBrdg;
                txtBxListenerPort_Text = iniFileMX._localPort.ToString();
                textBoxListenerPortMELRAVIA_ACM_Text = iniFileMX._acListenPort.ToString();
                textBoxListenerAcctDrSys_Text = iniFileMX._lstn_AcctDSys;
                textBoxListenerIPDrSys_Text = iniFileMX._lstn_IPdSys;
                textBoxListenerPortDrSys_Text = iniFileMX._lstn_PortDSys.ToString();

                chkBxListenIPv6_Checked = iniFileMX._localIPv6;
                if (iniFileMX._appMode == 1 || iniFileMX._appMode == 3)
                {
                    txtBxRecipientUser_Text = iniFileMX._mUser;
                    txtBxRecipientPass_Text = iniFileMX._mPass;
                }
            }
            txtBxRecipientHost_Text = iniFileMX._remoteHost;
            txtBxRecipientPort_Text = iniFileMX._remotePort.ToString();
            setRadioEventGenMode(iniFileMX._remoteMethod);
            textBoxAlarmKeywords_Text = iniFileMX._alarmKeys;
        }//buttonSettingsUndo_Click()
        /// <summary>
        /// Static so the numeric relay requests can call it without an instance. Clearing
        /// _keepInServer makes formMain_serverIsLive false from then on.
        /// </summary>
        private static void buttonStop_Click(object sender, EventArgs e)
        {
            Program._dmpToMXPBrigeNeedsStarted = MXSHARE.FOR_MXLIB.isDMP2MILST();
            _keepInServer = false;
        }
        /// <summary>
        /// Alarm-reminder mode skips the server start. Every other mode marks the server wanted
        /// and, under the ACM check, sends the plugin sleep setting before opening the WCF channel.
        /// </summary>
        private void buttonStart_Click(object sender, EventArgs e)
        {
            if (iniFileMX._appMode != 5)
            {
                _keepInServer = true;
                Program.EventLog_WriteEntry(2, "MELRAVIA_IM-ACXService", "In buttonStart_Click(_keepInServer==" + _keepInServer.ToString() + ")");
                if (MXSHARE.FOR_MXLIB.isACM(40021))
                {
                    set_pluginMillisecondsSleep(iniFileMX._pluginSleep);
                    Program.EventLog_WriteEntry(3, "MELRAVIA_IM-ACXService", "Before startWcfSrvcChannel(null, null);");
                    startWcfSrvcChannel();
                }
            }
            // Set in every mode, including alarm-reminder mode.
            iniFileMX._mxIsReady |= 2;
        }//buttonStart_Click()
        private void checkBoxZKSource_CheckedChanged(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Returns true only when both registration and login succeed. On success the configuration
        /// is loaded so that later item lookups have data, and status code 900 with "M_ON" or
        /// "M_OFF" is sent so formMain_UpdateStatus logs the server state.
        /// </summary>
        public bool mipsdk_login(string remoteHost, string user, string pass, bool basicAuthentication
  , string recipientPort)
        {
            MXSHARE.FOR_MXLIB._ernum = "14000";
            if (!USE_MIP_MOST && !USE_MIP_VIEWER) return false;
            // The address is always built with the http scheme from host and port text. A host or
            // port that does not form a valid URI throws here, before the try block.
            _serverUri = new System.Uri("http://" + remoteHost + ":" + recipientPort);

            bool isLoggedInToMilestone = true;
            string authenticationType = basicAuthentication ? "Basic" : "Negotiate";
            // Basic authentication is used when asked for; otherwise Negotiate. The credentials
            // are registered for the URI before Login is attempted.
            VideoOS.Platform.SDK.Environment.AddServer(_serverUri
                , VideoOS.Platform.Login.Util.BuildCredentialCache(_serverUri, user, pass, authenticationType)
                , false);
            try
            {
                VideoOS.Platform.SDK.Environment.Login(_serverUri, false);
            }
            catch (VideoOS.Platform.SDK.Platform.ServerNotFoundMIPException)
            {
                isLoggedInToMilestone = false;
            }
            catch (VideoOS.Platform.SDK.Platform.InvalidCredentialsMIPException)
            {
                isLoggedInToMilestone = false;
            }
            catch (Exception)
            {
                isLoggedInToMilestone = false;
            }
            // Every exception type from Login ends in the same false result. The first two catches
            // only name the expected failures.
            if (isLoggedInToMilestone)
            {
                _xRelay.UpdateStatus(900, "M_ON");
                VideoOS.Platform.SDK.Environment.LoadConfiguration(_serverUri);
            }
            else
            {
                _xRelay.UpdateStatus(900, "M_OFF");
            }
            return isLoggedInToMilestone;
        }//mipsdk_login()
        /// <summary>
        /// Walks every grid row in order, skipping rows still coloured _CAMMAP_INI. An exact,
        /// case-sensitive device-name match returns at once. Camera-name matches are remembered,
        /// and the last one wins if no device name matches. Example: row 0 has camera "Lobby", row
        /// 1 has device "Lobby"; searching "Lobby" returns row 1's Item.
        /// </summary>
        public VideoOS.Platform.Item findCamByXmlDeviceCamGuidOrFullName(string substr
                                    , bool findBySubstr , int matchGuidOrFullName, ref int devicesNotTested)
        {
            VideoOS.Platform.Item item = null;

            string statX = "";
            string deviceX = "";
            string camX = "";
            string guidX = "";
            Color statXColor = Color.Black;
            object objX = null;

            int row = 0;
            string r2b = "";
            string r2e = "";
            bool r2bool6 = true;
            // The debounce, event and flag columns are read into locals here because this lookup
            // only needs the Item.
            while (_mxpbListGridDevMap.GetRow(row, ref statX, ref statXColor, ref camX, ref deviceX, ref guidX, ref r2b, ref r2e, ref r2bool6, ref objX))
            {
                _xRelay.UpdateStatLine(4, "SEARCHING: " + substr + ".Equals(" + deviceX + ") && !statXColor.Equals(_CAMMAP_INI)[" + (!statXColor.Equals(_CAMMAP_INI)).ToString() + "]");
                if (substr.Equals(deviceX) && !statXColor.Equals(_CAMMAP_INI))
                {//highest priority match = configured device name.
                    item = (VideoOS.Platform.Item)objX;
                    return item;
                }
                // Does not return, so a later row's device-name match can still take priority over
                // this camera match.
                if (substr.Equals(camX) && !statXColor.Equals(_CAMMAP_INI))
                {//lowest priority match = camera name
                    item = (VideoOS.Platform.Item)objX;
                }
                row++;
            }
            return item;
        }//findCamByXmlDeviceCamGuidOrFullName()
        /// <summary>
        /// Same priority rules as findCamByXmlDeviceCamGuidOrFullName, but it also returns the
        /// row's debounce seconds, event number and flag through the ref parameters. Verbose
        /// tracing runs only when doLog(5) allows it.
        /// </summary>
        public VideoOS.Platform.Item deviceFindByMapping(string substr
            , ref string dbMSec, ref string dbEvnt, ref bool colBool6, ref int scheduleRow)
        {
            if (doLog(5))
            {
                formMain_UpdateStatus(3, " starting.devX.deviceFindByMapping(" + substr + ")" + Environment.NewLine);
            };
            VideoOS.Platform.Item item = null;
            string statX = "";
            string deviceX = "";
            string camX = "";
            string guidX = "";
            Color statXColor = Color.Black;
            object objX = null;

            int row = 0;
            if (doLog(5))
                formMain_UpdateStatus(3, " b4while." + "row" + row.ToString() + ".devX.deviceFindByMapping(" + substr + ")" + Environment.NewLine);
            while (_mxpbListGridDevMap.GetRow(row, ref statX, ref statXColor, ref camX, ref deviceX, ref guidX, ref dbMSec, ref dbEvnt, ref colBool6, ref objX))
            {
                if (doLog(5))
                    formMain_UpdateStatus(3, " inwhile." + "row" + row.ToString() + "; "
                        + "statX:" + statX + " camX:" + camX + " devX:" + deviceX + " guidX:" + guidX + " dbMSec:" + dbMSec + " dbEvnt:" + dbEvnt + " bool6:" + colBool6 + Environment.NewLine);

                // Updated for each row visited. On a device-name match it holds that row's index;
                // otherwise it ends at the last row examined.
                scheduleRow = row;
                _xRelay.UpdateStatLine(4, "SEARCHING: " + substr + ".Equals(" + deviceX + ") && !statXColor.Equals(_CAMMAP_INI)[" + (!statXColor.Equals(_CAMMAP_INI)).ToString() + "]");
                if (substr.Equals(deviceX) && !statXColor.Equals(_CAMMAP_INI))
                {//highest priority match = configured device name.
                    item = (VideoOS.Platform.Item)objX;
                    if (doLog(5)) formMain_UpdateStatus(3, " found.devX.deviceFindByMapping(" + substr + "), return(objX "
                        + ((objX == null) ? "==" : "!=") + " null)" + Environment.NewLine);
                    return item;
                }
                if (substr.Equals(camX) && !statXColor.Equals(_CAMMAP_INI))
                {//lowest priority match = camera name
                    item = (VideoOS.Platform.Item)objX;
                    if (doLog(_LOGLVL_DBUG_deviceFindByMapping))
                        formMain_UpdateStatus(3, " found.camX.deviceFindByMapping(" + substr + "), return(objX "
                            + ((objX == null) ? "==" : "!=") + " null)" + Environment.NewLine);
                }
                row++;
            }
            return item;
        }//deviceFindByMapping()
        /// <summary>
        /// Tests only items at the fourth level of the hierarchy (top items, then three levels of
        /// children) and returns the first whose name passes keyWordFound_NoExtraDigits for the
        /// keyword.
        /// </summary>
        public VideoOS.Platform.Item findItem_byKeyWord_NoExtraDigits(string substr)
        {
            if (!USE_MIP_MOST) return null;
            List<VideoOS.Platform.Item> level = VideoOS.Platform.Configuration.Instance.GetItems();
            foreach (VideoOS.Platform.Item servers in level)
            {
                List<VideoOS.Platform.Item> maybeItems = servers.GetChildren();
                foreach (VideoOS.Platform.Item maybeItem in maybeItems)
                {
                    List<VideoOS.Platform.Item> musbeItem = maybeItem.GetChildren();
                    foreach (VideoOS.Platform.Item mustbeItem in musbeItem)
                    {
                        List<VideoOS.Platform.Item> finalItem = mustbeItem.GetChildren();
                        foreach (VideoOS.Platform.Item item in finalItem)
                        {
                            if (_mipFndItm.keyWordFound_NoExtraDigits(item.Name, substr)) return item;
                        }
                    }
                }
            }
            return null;
        }//findItem_byKeyWord_NoExtraDigits
        public string noNull(string str)
        {
            if (str == null) return "";
            return str;
        }//noNull
        private object NewAlarmMessageHandler(VideoOS.Platform.Messaging.Message message, FQID dest, FQID source)
        {

            return null;
        }
        #region OnChangedEvent
        private object ChangedEventMessageHandler(VideoOS.Platform.Messaging.Message message, FQID dest, FQID source)
        {
            return null;
        }//ChangedEventMessageHandler
        /// <summary>
        /// Marks the application as closing, unregisters whichever message filters were registered,
        /// then removes every server from the SDK environment.
        /// </summary>
        private void OnClose(Object sender, EventArgs e)
        {
            Program._ApplicationClosing = true;
            if (_objCFilter_NewAlarm != null)
            {
                _messageCommunication.UnRegisterCommunicationFilter(_objCFilter_NewAlarm);
            }
            if (_objCFilter_ChangedEvent != null)
            {
                _messageCommunication.UnRegisterCommunicationFilter(_objCFilter_ChangedEvent);
            }
            VideoOS.Platform.SDK.Environment.RemoveAllServers();
        }//OnClose
        #region sendCommands
        /// <summary>
        /// Resolves the keyword to an Item, falling back to the alternate items, and posts an
        /// analytics event to the server. It then runs the preset, matrix and trigger-event
        /// follow-ups. It returns "successful", or a failure text naming the keyword and the search
        /// mode when no item is available.
        /// </summary>
        public string event_SendToEventSrvr(string keywordWithTrailingNumber
            , string eventType, string message, string eventName, DateTime timestamp)
        {
            _returnMsg = "";
            int doIt = 1; //controlls if anything actually transmitted to Milestone
            int devicesNotTested = 0;
            _item = findCamByXmlDeviceCamGuidOrFullName(keywordWithTrailingNumber
                                        , _deviceFindMode, _matchTestBothGuidAndFullName, ref devicesNotTested);
            if (devicesNotTested > 0 && showDeviceLimitExceeded > 0)
            {
                showDeviceLimitExceeded--;
                MessageBox.Show("Your configuration has " + devicesNotTested.ToString()
                    + " devices not licensed." + Environment.NewLine
                    + "Contact App-Techs to increase licensed devices," + Environment.NewLine
                    + "or remove excess from configuration, and re-export" + Environment.NewLine
                    + "to the MELRAVIA_IM-ACX directory."
                    , "Device Count Exceeds License"
                    , MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            // Fallback order: the first fallback only while its use flag is set, then the second
            // whenever it exists.
            if (_item == null && _itemIfItemNotFound != null && _itemIfItemNotFndUSEIT)
            {
                _item = _itemIfItemNotFound;
            }
            else if (_item == null && _itemIfItemNotFound2 != null)
            {
                _item = _itemIfItemNotFound2;
            }
            if (_item == null)
            {
                return _returnMsg + ": with ('" + keywordWithTrailingNumber + "', " + ((_deviceFindMode == _device_BY_SUB_STR) ? "byKeyword" : "byWholeString") + ")";
            }

            // The source name joins item, message, event name and type with " * ". Example: "Door
            // 3 * FAIL * Badge * Access".
            EventSource data = new EventSource();
            data.FQID = _item.FQID;
            string itemName = _item.Name;
            data.Name = itemName + " * " + message + " * "
                    + eventName + " * " + eventType;
            string descr = "";
            EventHeader head = new EventHeader();
            head.ID = Guid.NewGuid();
            head.Class = "NewEventToRule";
            head.Type = eventName;
            // A timestamp within 9 seconds of DateTime.MinValue, which covers default(DateTime),
            // is replaced by the current time.
            head.Timestamp = (timestamp > DateTime.MinValue.AddSeconds(9)) ? timestamp : DateTime.Now;
            head.Message = "MELRAVIA_IM-ACX" + descr;
            head.Name = eventName;
            head.Source = data;
            head.CustomTag = eventType;
            head.PriorityName = "PriorityName";
            head.Version = "Version";
            // doIt is 1, equal to _foundAndSubmitted, so the event is always sent once an item has
            // been resolved.
            if (doIt == _foundAndSubmitted)
            {
                AnalyticsEvent ev = new AnalyticsEvent();
                ev.EventHeader = head;
                ev.Location = message;
                VideoOS.Platform.EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message("Server.NewEventCommand") { Data = ev });
            }

            // Runs after the event is posted and reads _item, which this method has just set.
            process_LcmAndPrepos();

            return "successful";
        }//event_SendToEventSrvr()
        /// <summary>
        /// Clears the parsed command fields, runs a PREPOS command if one is pending, then fires
        /// the "_Event" matrix and trigger-event tags when their checkboxes are set. Because alarms
        /// call this too, an alarm can fire both its "_Alarm" tags and these "_Event" tags.
        /// </summary>
        private void process_LcmAndPrepos()
        {
            localSrvrTCP._Bosch.MonitorOrPosition = "";
            localSrvrTCP._Bosch.CameraNum = "";
            localSrvrTCP._Bosch.Command = "";
            localSrvrTCP._Bosch.CameraName = "";
            bool foundBoschPrepos = false;
            // The PREPOS block runs only when the trimmed, upper-cased full command starts with
            // "PREPOS", which also rules out "LCM". A pending LCM command is therefore skipped
            // here.
            if (!foundBoschPrepos
                &&!localSrvrTCP._BoschFullCommand.TrimStart().ToUpper().StartsWith("LCM"))
                if(!foundBoschPrepos
                    && localSrvrTCP._BoschFullCommand.TrimStart().ToUpper().StartsWith("PREPOS"))
                {
                // Splits on single spaces: token 0 is the command, token 1 the camera number and
                // token 2 the position. Example: "PREPOS 4 2" gives command "PREPOS", camera "4"
                // and position "2". Double spaces create empty tokens and shift the fields.
                string[] cmds = localSrvrTCP._BoschFullCommand.Split(' ');
                if (cmds.Length > 2)
                    localSrvrTCP._Bosch.MonitorOrPosition = cmds[2].Trim();
                else
                    localSrvrTCP._Bosch.MonitorOrPosition = "";
                if (cmds.Length > 1)
                    localSrvrTCP._Bosch.CameraNum = cmds[1].Trim();
                else
                    localSrvrTCP._Bosch.CameraNum = "";
                if (cmds.Length > 0)
                    localSrvrTCP._Bosch.Command = cmds[0].Trim();
                else
                    localSrvrTCP._Bosch.Command = "";
                localSrvrTCP._Bosch.CameraName = localSrvrTCP._BoschItemName;

                if (sendBoschPREPOS(localSrvrTCP._Bosch.CameraName, localSrvrTCP._Bosch.MonitorOrPosition) == _foundAndSubmitted)
                {
                    _xRelay.UpdateStatLine(3, "PREPOS: MELRAVIA_IM-ACX" + MilestoneTriggerBaseName() + "_PREPOS_Event submitted.");
                }
                if (chkBxDebug_Checked)
                {
                    MessageBox.Show("Event has triggered PREPOS");
                }
                // Clears the pending command so the same PREPOS runs only once.
                localSrvrTCP._BoschFullCommand = "";
            }

            // The tag is the fixed prefix plus MilestoneTriggerBaseName() plus "_Event"; the
            // matrix walker matches it against names case-insensitively.
            if (checkBoxMatrixOnEvent_Checked)
            {
                _xRelay.UpdateStatLine(3, "2.Looking for Matrix containing: MELRAVIA_IM-ACX" + MilestoneTriggerBaseName() + "_Event");
                if (sendMatrixCommands("MELRAVIA_IM-ACX" + MilestoneTriggerBaseName() + "_Event") == _foundAndSubmitted)
                {
                    _xRelay.UpdateStatLine(3, "Matrix: MELRAVIA_IM-ACX" + MilestoneTriggerBaseName() + "_Event submitted.");
                }
                if (chkBxDebug_Checked)
                {
                    MessageBox.Show("Event has triggered the Matrix view in the Smart-Client");
                }
            }
            if (checkBoxUserCtrlOnEvent_Checked)
            {
                if (sendUserCtrlCommands("MELRAVIA_IM-ACX" + MilestoneTriggerBaseName() + "_Event") == _foundAndSubmitted)
                {
                    _xRelay.UpdateStatLine(3, "User-defined Event: MELRAVIA_IM-ACX" + MilestoneTriggerBaseName() + "_Event submitted.");
                }
            }
        }//process_LcmAndPrepos
        /// <summary>
        /// Walks the system-defined camera hierarchy from each top camera item, stopping at the
        /// first one that reports submitted. Errors are logged with the current _ernum, and the
        /// method then returns whatever it had before the error.
        /// </summary>
        private int sendBoschPREPOS(string cameraName, string possitionNumber)
        {
            int foundAndCalled = _foundNone;
            string moreDetail = "9999";
            formMain_UpdateStatus(3, "In: sendBoschPREPOS(" + cameraName + ", " + possitionNumber.ToString() + ")"
                       + Environment.NewLine);
            try
            {
                List<VideoOS.Platform.Item> maybeServers
                    = VideoOS.Platform.Configuration.Instance.GetItemsByKind(VideoOS.Platform.Kind.Camera
                    , VideoOS.Platform.ItemHierarchy.SystemDefined);
                foreach (VideoOS.Platform.Item maybeCameraItem in maybeServers)
                {
                    foundAndCalled = traverseTryingToCallBoschPREPOS(maybeCameraItem, _item.FQID, cameraName, possitionNumber);
                    if (foundAndCalled == _foundAndSubmitted) break;
                }
            }
            catch (Exception ex)
            {
                _xRelay.UpdateStatLine(1, "Error(lineCode:" + MXSHARE.FOR_MXLIB._ernum + "): BoschPREPOS trigger error("
                            + moreDetail + ":" + ex.Data.ToString() + "): " + ex.Message);
            }
            return foundAndCalled;
        }//int sendBoschPREPOS
        /// <summary>
        /// Walks every system-defined matrix root and does not stop early, so the result reflects
        /// only the last root walked. Errors, such as a null _item, are logged and return
        /// _foundNone.
        /// </summary>
        private int sendMatrixCommands(string matrixTag)
        {
            int foundAndCalled = _foundNone;
            string moreDetail = "9999";
            try
            {
                List<VideoOS.Platform.Item> maybeServers
                    = VideoOS.Platform.Configuration.Instance.GetItemsByKind(VideoOS.Platform.Kind.Matrix
                    , VideoOS.Platform.ItemHierarchy.SystemDefined);
                foreach (VideoOS.Platform.Item maybeMtxItem in maybeServers)
                {
                    foundAndCalled = traverseTryingToCallMatrix(maybeMtxItem, _item.FQID, matrixTag);
                }
            }
            catch (Exception ex)
            {
                _xRelay.UpdateStatLine(1, "Error(lineCode:" + MXSHARE.FOR_MXLIB._ernum + "): Matrix trigger error("
                            + moreDetail + ":" + ex.Data.ToString() + "): " + ex.Message);
            }
            return foundAndCalled;
        }//sendMatrixCommands()
        /// <summary>
        /// Same walk as sendMatrixCommands but over TriggerEvent items, passing that kind on so the
        /// walker can check it.
        /// </summary>
        private int sendUserCtrlCommands(string UserCtrlTag)
        {
            int foundAndCalled = _foundNone;
            string moreDetail = "9999";
            try
            {
                Guid UserCtrlGuid = VideoOS.Platform.Kind.TriggerEvent;
                List<VideoOS.Platform.Item> maybeServers
                    = VideoOS.Platform.Configuration.Instance.GetItemsByKind(UserCtrlGuid
                    , VideoOS.Platform.ItemHierarchy.SystemDefined);
                foreach (VideoOS.Platform.Item maybeUsrCtlItem in maybeServers)
                {
                    foundAndCalled = traverseTryingToCallUserCtrl(maybeUsrCtlItem, _item.FQID, UserCtrlTag, UserCtrlGuid);
                }
            }
            catch (Exception ex)
            {
                _xRelay.UpdateStatLine(1, "Error(lineCode:" + MXSHARE.FOR_MXLIB._ernum + "): UserCtrl trigger error("
                            + moreDetail + ":" + ex.Data.ToString() + "): " + ex.Message);
            }
            return foundAndCalled;
        }//sendUserCtrlCommands()
        #endregion
        /// <summary>
        /// Depth-first: children are searched before the item itself, stopping at the first
        /// submitted child. A camera whose name contains cameraName, ignoring case, qualifies; an
        /// empty cameraName matches the first camera reached.
        /// </summary>
        public int traverseTryingToCallBoschPREPOS(VideoOS.Platform.Item maybeCameraItem
            , FQID cameraFQID, string cameraName, string possitionNumber)
        {
            int foundAndCalled = _foundNone;
            if (maybeCameraItem.HasChildren != VideoOS.Platform.HasChildren.No)
            {
                List<VideoOS.Platform.Item> items = maybeCameraItem.GetChildren();
                foreach (VideoOS.Platform.Item item in items)
                {
                    foundAndCalled = traverseTryingToCallBoschPREPOS(item, _item.FQID, cameraName, possitionNumber);
                    if (foundAndCalled == _foundAndSubmitted) break;
                }
            }
            {   //now check item itself
                // Checked only when no child already submitted, so at most one camera per branch
                // runs the preset.
                if (foundAndCalled != _foundAndSubmitted
                    && maybeCameraItem.FQID.Kind == VideoOS.Platform.Kind.Camera
                    && maybeCameraItem.Name.ToUpper().Contains(cameraName.ToUpper())
                )
                {
                    Thread.Sleep(slp_70);
                    _xRelay.UpdateStatLine(4, "About to attempt PREPOS..."
                        + _item.Name + " " + localSrvrTCP._Bosch.MonitorOrPosition);
                    // The preset is looked up among the children of _item, the item the send
                    // resolved, not among the matched camera's children. The first child whose
                    // trimmed name equals the position, ignoring case, gets the trigger command.
                    List<VideoOS.Platform.Item> itemChildren = _item.GetChildren();
                    foreach (VideoOS.Platform.Item itemChild in itemChildren)
                    {
                        if (itemChild != null 
                            && itemChild.Name.Trim().ToUpper().Equals(localSrvrTCP._Bosch.MonitorOrPosition.Trim().ToUpper()))
                        {
                            VideoOS.Platform.Messaging.Message message = new VideoOS.Platform.Messaging.Message(VideoOS.Platform.Messaging.MessageId.Control.TriggerCommand);
                            VideoOS.Platform.EnvironmentManager.Instance.SendMessage(message, itemChild.FQID);
                            _xRelay.UpdateStatLine(3, "Ran Preset: '" + _item.Name + "' " + itemChild.Name);
                            break;
                        }
                    }//foreach itemChild
                    Thread.Sleep(slp_70);
                    // Counts as submitted once a camera matched, even when no preset child carried
                    // the position name.
                    foundAndCalled = _foundAndSubmitted;
                }
            }
            return foundAndCalled;
        }//traverseTryingToCallBoschPREPOS
        /// <summary>
        /// Depth-first over a matrix subtree. All children are visited without a break, so the
        /// value carried into the item's own check is that of the last child. The trigger message
        /// carries the camera FQID, taken from _item, and is sent to the matrix item.
        /// </summary>
        public int traverseTryingToCallMatrix(VideoOS.Platform.Item maybeMtxItem
            , FQID cameraFQID, string matrixTag)
        {
            int foundAndCalled = _foundNone;
            if (maybeMtxItem.HasChildren != VideoOS.Platform.HasChildren.No)
            {
                List<VideoOS.Platform.Item> items = maybeMtxItem.GetChildren();
                foreach (VideoOS.Platform.Item item in items)
                {
                    // Each child's walk overwrites the result, so an earlier child's success can
                    // be replaced by a later child's _foundNone.
                    foundAndCalled = traverseTryingToCallMatrix(item, _item.FQID, matrixTag);
                }
            }
            { //now check item itself
                // This value only chooses which log line to write; the same condition is tested
                // again below to fire the trigger.
                bool found = foundAndCalled != _foundAndSubmitted
                    && maybeMtxItem.FQID.Kind == VideoOS.Platform.Kind.Matrix
                    && maybeMtxItem.Name.ToUpper().Contains(matrixTag.ToUpper());
                if (found)
                {
                    _xRelay.UpdateStatLine(3, "Firing Matrix \""
                        + maybeMtxItem.Name + "\"");
                }
                else
                {
                    _xRelay.UpdateStatLine(4, "["
                        + found.ToString() + "]" + "(" + foundAndCalled + " != " + _foundAndSubmitted + " && "
                        + (maybeMtxItem.FQID.Kind == VideoOS.Platform.Kind.Matrix).ToString() + " && "
                        + maybeMtxItem.Name + ".Contains(" + matrixTag + "))"
                        );
                }

                // A matrix qualifies when its kind is Matrix and its name contains the tag,
                // case-insensitively. Example: the tag "MELRAVIA_IM-ACX_Analytics_Alarm" matches a
                // matrix named "Lobby MELRAVIA_IM-ACX_Analytics_Alarm".
                if (foundAndCalled != _foundAndSubmitted
                    && maybeMtxItem.FQID.Kind == VideoOS.Platform.Kind.Matrix
                    && maybeMtxItem.Name.ToUpper().Contains(matrixTag.ToUpper())
                )
                {
                    Thread.Sleep(slp_70);
                    VideoOS.Platform.EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(
                        VideoOS.Platform.Messaging.MessageId.Control.TriggerCommand, cameraFQID), maybeMtxItem.FQID);
                    Thread.Sleep(slp_70);
                    foundAndCalled = _foundAndSubmitted;
                }
            }
            return foundAndCalled;
        }//traverseTryingToCallMatrix
        /// <summary>
        /// Same traversal as the matrix walker, but an item qualifies when its kind equals
        /// guidNeeded and its name contains the tag, ignoring case. It receives the same trigger
        /// message with the camera FQID.
        /// </summary>
        public int traverseTryingToCallUserCtrl(VideoOS.Platform.Item maybeUsrCtlItem
            , FQID cameraFQID, string userCtrlTag, Guid guidNeeded)
        {
            int foundAndCalled = _foundNone;
            if (maybeUsrCtlItem.HasChildren != VideoOS.Platform.HasChildren.No)
            {
                List<VideoOS.Platform.Item> items = maybeUsrCtlItem.GetChildren();
                foreach (VideoOS.Platform.Item item in items)
                {
                    foundAndCalled = traverseTryingToCallUserCtrl(item, _item.FQID, userCtrlTag, guidNeeded);
                }
            }
            { //  now check item itself
                if (foundAndCalled != _foundAndSubmitted
                    && maybeUsrCtlItem.FQID.Kind == guidNeeded
                    && maybeUsrCtlItem.Name.ToUpper().Contains(userCtrlTag.ToUpper())
                )
                {
                    Thread.Sleep(slp_70);
                    VideoOS.Platform.EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(
                        VideoOS.Platform.Messaging.MessageId.Control.TriggerCommand, cameraFQID), maybeUsrCtlItem.FQID);
                    Thread.Sleep(slp_70);
                    foundAndCalled = _foundAndSubmitted;
                }
            }
            return foundAndCalled;
        }//traverseTryingToCallUserCtrl
        /// <summary>
        /// Posts a new alarm instead of an analytics event. The lookup, fallbacks and failure text
        /// follow event_SendToEventSrvr, but a device-licence warning goes to the status line
        /// instead of a message box. _lineTag01 marks each stage so a fault can be placed.
        /// </summary>
        public string alarm_SendToEventSrvr(string keywordWithTrailingNumber, string eventType, string message, string eventName, DateTime timestamp)
        {

            _returnMsg = "";
            int devicesNotTested = 0;
            
            // Progress tags read by XRelay; each assignment marks the stage reached before the
            // next call.
            XRelay._lineTag01 = "B4FindCam";
            _item = findCamByXmlDeviceCamGuidOrFullName(keywordWithTrailingNumber
                                                    , _deviceFindMode, _matchTestBothGuidAndFullName, ref devicesNotTested);
            
            XRelay._lineTag01 = "A4FindCam1";
            if (devicesNotTested > 0 && showDeviceLimitExceeded > 0)
            {
                showDeviceLimitExceeded--;
                _xRelay.UpdateStatLine(1, "Device Count Exceeds License. Your configuration has " + devicesNotTested.ToString()
                    + " devices not licensed." + Environment.NewLine
                    + "Contact App-Techs to increase licensed devices," + Environment.NewLine
                    + "or remove excess from configuration, and re-export" + Environment.NewLine
                    + "to the MELRAVIA_IM-ACX directory.");
            }
            XRelay._lineTag01 = "A4FindCam2";
            string itemSrcDescription = "Normal_ItemSrc";
            // The fallback used is recorded in itemSrcDescription, which becomes the source
            // description and decides the display name and whether the matrix fires.
            if (_item == null && _itemIfItemNotFound != null && _itemIfItemNotFndUSEIT)
            {
                _item = _itemIfItemNotFound;
                itemSrcDescription = "Alt1_ItemSrc";
            }
            else if (_item == null && _itemIfItemNotFound2 != null)
            {
                _item = _itemIfItemNotFound2;
                itemSrcDescription = "Alt2_ItemSrc:" + _itemIfItemNotFound2Src;
            }
            if (_item == null)
            {
                return _returnMsg + ":(_item == null): with ('" + keywordWithTrailingNumber + "', " + ((_deviceFindMode == _device_BY_SUB_STR) ? "byKeyword" : "byWholeString") + ")";
            }

            XRelay._lineTag01 = "A4FindCam3";
            // Alarms on the first fallback show its configured name instead of the item's own
            // name.
            string itemName1 = (itemSrcDescription == "Alt1_ItemSrc") ? _itemIfItemNotFoundName: _item.Name;
            EventSource data = new EventSource();
            data.FQID = _item.FQID;
            data.Name = itemName1 + " * " + message + " * "
                    + eventName + " * " + eventType;
            data.Description = itemSrcDescription;
            XRelay._lineTag01 = "A4FindCam4";
            EventHeader head = new EventHeader();
            head.ID = Guid.NewGuid();
            head.Class = "NewEventToRule";
            // Unlike events, the header type is fixed and the header message is the incoming
            // message text; eventName goes only into Name.
            head.Type = "MXPBridge";
            head.Timestamp = (timestamp > DateTime.MinValue.AddSeconds(9)) ? timestamp : DateTime.Now;
            head.Message = message;
            head.Name = eventName;
            head.Source = data;
            head.CustomTag = eventType;
            head.PriorityName = "PriorityName";
            head.Version = "Version";

            XRelay._lineTag01 = "A4FindCam5";
            // Category, description and state are fixed strings; the state is "New".
            Alarm alarm = new Alarm();
            alarm.EventHeader = head;
            alarm.Location = message;
            alarm.CategoryName = "CategoryName";
            alarm.Description = "Description";
            alarm.StateName = "New";
            XRelay._lineTag01 = "A4FindCam6";
            VideoOS.Platform.EnvironmentManager.Instance.SendMessage
                (new VideoOS.Platform.Messaging.Message("Server.NewAlarmCommand") { Data = alarm });
            XRelay._lineTag01 = "A4FindCam7";

            // The matrix is not fired when the general fallback item is used, because it may not
            // be a camera. User-defined events still fire.
            if (checkBoxMatrixOnAlarm_Checked && itemSrcDescription != "Alt1_ItemSrc")
            {
                XRelay._lineTag01 = "A4FindCam8";
                _xRelay.UpdateStatLine(3, "1.Looking for Matrix containing: MELRAVIA_IM-ACX" + MilestoneTriggerBaseName() + "_Alarm");
                if (sendMatrixCommands("MELRAVIA_IM-ACX" + MilestoneTriggerBaseName() + "_Alarm") == _foundAndSubmitted)
                {
                    _xRelay.UpdateStatLine(3, "Matrix: MELRAVIA_IM-ACX" + MilestoneTriggerBaseName() + "_Alarm submitted.");
                }
                if (chkBxDebug_Checked)
                {
                    _xRelay.UpdateStatLine(1, "Alarm has triggered the Matrix view in the Smart-Client");
                }
            }
            // Trigger events fire on alarms even when the first fallback item was used.
            if (checkBoxUserCtrlOnAlarm_Checked)
            {
                XRelay._lineTag01 = "A4FindCam8uc";
                if (sendUserCtrlCommands("MELRAVIA_IM-ACX" + MilestoneTriggerBaseName() + "_Alarm") == _foundAndSubmitted)
                {
                    _xRelay.UpdateStatLine(3, "User-defined Event: MELRAVIA_IM-ACX" + MilestoneTriggerBaseName() + "_Alarm submitted.");
                }
            }

            XRelay._lineTag01 = "A4FindCam9";

            // Also fires the "_Event" tags and any pending PREPOS, as the event path does.
            process_LcmAndPrepos();

            return "successful";
        }//alarm_SendToEventSrvr()
        #endregion sendCommands
        #region stub
        /// <summary>
        /// Clearing _keepInForm makes both the server-live and the form-live checks false. The WCF
        /// host is then stopped, then the server. OnClose is skipped after an early exit.
        /// </summary>
        public void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            _keepInForm = false;
            buttonDoorWcfSrvcStop_Click(null, null);
            buttonStop_Click(null, null);
            if (!Program._appExitEarly)
                OnClose(sender, e);
        }//Form1_FormClosing()
        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {

        }//Form1_FormClosed()
        private void textBoxRemoteHost_TextChanged(object sender, EventArgs e)
        {

        }//textBoxRemoteHost_TextChanged()
        private void buttonConfigReadIn_Click(object sender, EventArgs e)
        {
            loadConfiguration();
        }//buttonConfigReadIn_Click()

        private void loadConfiguration()
        {

        }//loadConfiguration()
        private void labelFontLink_Click(object sender, EventArgs e)
        {

        }//labelFontLink_Click()  
        /// <summary>
        /// Keeps the last position and size in the static fields. sender must be a Form, because it
        /// is cast directly.
        /// </summary>
        private void FormMain_LocationChanged(object sender, EventArgs e)
        {
            if (Program._appExitEarly) return;
            _X = ((Form)sender).Location.X;
            _Y = ((Form)sender).Location.Y;
            _W = ((Form)sender).Size.Width;
            _H = ((Form)sender).Size.Height;
        }//FormMain_LocationChanged()
        /// <summary>
        /// Both splitter handlers save geometry only in alarm-reminder mode.
        /// </summary>
        private void splitContainerAlarmRem1_SplitterMoved(object sender, SplitterEventArgs e)
        {
            if (iniFileMX._appMode == 5) saveAppSizeAndPosition();
        }//splitContainerAlarmRem1_SplitterMoved()
        private void splitContainerAlarmRem2_SplitterMoved(object sender, SplitterEventArgs e)
        {
            if (iniFileMX._appMode == 5) saveAppSizeAndPosition();
        }//splitContainerAlarmRem2_SplitterMoved()
        /// <summary>
        /// Writes the text to the log at level 1 and returns Cancel without showing anything, so
        /// callers always take their cancel path.
        /// </summary>
        public System.Windows.Forms.DialogResult MessageBox_Show(string text)
        {
            formMain_UpdateStatus(1, text);
            return System.Windows.Forms.DialogResult.Cancel;
        }
        public System.Windows.Forms.DialogResult MessageBoxOKCancel_Show(string text, string caption)
        {
            formMain_UpdateStatus(1, text);
            return System.Windows.Forms.DialogResult.Cancel;
        }
        private void checkBoxB4_CheckedChanged(object sender, EventArgs e)
        {
        }//checkBoxB4_CheckedChanged()
        #endregion stub
        /// <summary>
        /// The loop runs at most once (i and d both start at 1) and not at all when the host state
        /// is already 2. After a successful start it polls every 100 ms for up to 1 s while the
        /// state is 1. A failed start reports "WCF_OFF", resets the state to 0 and waits 4 s.
        /// </summary>
        private void startWcfSrvcChannel()
        {
            // Only a host state of 2 skips the attempt.
            for (int i = 1, d = 1; WCFServer.mxWcfSrvrHost._wcfServiceState != 2 && d <= i; d++)
            {
                DateTime now;
                DateTime stopTime;
                Thread.Sleep(slp_100);
                if (WCFServer.mxWcfSrvrHost.runMxWcfSrvrHostThread())
                {
                    now = DateTime.Now;
                    stopTime = now.AddMilliseconds(1000);
                    // Leaves early once the state moves away from 1, or after one second.
                    while (stopTime > DateTime.Now && WCFServer.mxWcfSrvrHost._wcfServiceState == 1)
                    {
                        Thread.Sleep(slp_100);
                    }
                }
                else
                {
                    // Code 900 is the status channel, which formMain_UpdateStatus handles
                    // separately from log levels.
                    _xRelay.UpdateStatus(900, "WCF_OFF");
                    WCFServer.mxWcfSrvrHost._wcfServiceState = 0;
                    Thread.Sleep(slp_4000);
                }
            }
        }//startWcfSrvcChannel()
        /// <summary>
        /// Static so formMain_getInt 29 and Form1_FormClosing can stop the host without an
        /// instance.
        /// </summary>
        private static void buttonDoorWcfSrvcStop_Click(object sender, EventArgs e)
        {
            WCFServer.mxWcfSrvrHost.stopMxWcfSrvrHostThread();
        }//buttonDoorWcfSrvcStop_Click()
        /// <summary>
        /// Builds a one-line test command from pipe-separated bracketed fields. Example at
        /// 14:05:09: "&lt;LOGON&gt;&lt;u&gt;&lt;p&gt;|&lt;UNLOCK&gt;&lt;Main Entrance
        /// Reader&gt;|&lt;date,14:05:09&gt;|".
        /// </summary>
        private void buttonTestUnlock_Click(object sender, EventArgs e)
        {
            _testCmd = "<LOGON><u><p>|<UNLOCK><"
                + _testDoor + ">|<" + timeStamp() + ">|";
        }//buttonTestUnlock_Click()
        private void buttonTestLock_Click(object sender, EventArgs e)
        {
            _testCmd = "<LOGON><u><p>|<RESETNORMAL><"
                + _testDoor + ">|<" + timeStamp() + ">|";
        }//buttonTestLock_Click();
        /// <summary>
        /// Short date in the current culture, a comma, then 24-hour time.
        /// </summary>
        private string timeStamp()
        {
            DateTime dt = DateTime.Now;
            return dt.ToShortDateString() + "," + dt.ToString("HH:mm:ss");
        }//timeStamp()
        /// <summary>
        /// Each request button replaces _overRideReadA2MX with its command, so only the last
        /// request before it is read takes effect.
        /// </summary>
        private void buttonReqUsers_Click(object sender, EventArgs e)
        {
            _overRideReadA2MX = "<reqUsers>|";
        }//buttonReqUsers_Click()

        private void toolStripSplitButton1_ButtonClick(object sender, EventArgs e)
        {

        }

        private void buttonReqDoors_Click(object sender, EventArgs e)
        {
            _overRideReadA2MX = "<reqDoors>|";
        }//buttonReqDoors_Click()
        private void buttonToggleTest1_Click(object sender, EventArgs e)
        {
            _overRideReadA2MX = "<TellPluginToggleTest1>|";
        }//buttonToggleTest1_Click()
        /// <summary>
        /// Parses the text with 15 as the fallback, then clamps: 0 or less becomes 0, 1 to 14
        /// become 15, and anything above 604800 (seven days) becomes 604800. Example: "10" returns
        /// 15 and rewrites the text to "15".
        /// </summary>
        public long getTxtBxUpdtDoorsFreq()
        {
            int freq = SharedFiles.myTools.strToInt(textBoxUpdtDoorsFreq_Text, 15);
            if (freq <= 0)
                freq = 0;
            else if (freq < 15)
                freq = 15;
            else if (freq > (1 * 60 * 60 * 24 * 7))
                freq = (1 * 60 * 60 * 24 * 7);
            string newText = freq.ToString();
            // The text is rewritten only when its trimmed form differs from the result, so " 20 "
            // returns 20 and keeps its spaces.
            if (!newText.Equals(textBoxUpdtDoorsFreq_Text.Trim()))
                textBoxUpdtDoorsFreq_Text = newText;
            return freq;
        }//getTxtBxUpdtDoorsFreq()
        private void textBoxUpdtDoorsFreq_Leave(object sender, EventArgs e)
        {
            _UpdtDoorsFreqSeconds = getTxtBxUpdtDoorsFreq();
        }//textBoxUpdtDoorsFreq_Leave()
        /// <summary>
        /// Only the text changes here; _UpdtDoorsFreqSeconds picks up 180 when the box is left.
        /// </summary>
        private void textBoxUpdtDoorsFreq_DoubleClick(object sender, EventArgs e)
        {
            textBoxUpdtDoorsFreq_Text = "180";
        }//textBoxUpdtDoorsFreq_DoubleClick()
        /// <summary>
        /// Clamps the log size to 1000 through 32767, with 17000 as the parse fallback. Example:
        /// "50000" becomes "32767" and "200" becomes "1000".
        /// </summary>
        private void textBoxLogMaxBytes_Leave(object sender, EventArgs e)
        {
            int newVal = SharedFiles.myTools.strToInt(textBoxLogMaxBytes_Text, 17000);
            if (newVal > 32767)
            {
                newVal = 32767;
            }
            if (newVal < 1000)
            {
                newVal = 1000;
            }
            // Compares against the parsed value, not the text. Text that cannot be parsed gives
            // 17000 both times and is left as typed.
            if (newVal != SharedFiles.myTools.strToInt(textBoxLogMaxBytes_Text, 17000))
                textBoxLogMaxBytes_Text = newVal.ToString();
        }//textBoxLogMaxBytes_Leave()
        private void textBoxLogMaxBytes_DoubleClick(object sender, EventArgs e)
        {
            textBoxLogMaxBytes_Text = (17000).ToString();
        }//textBoxLogMaxBytes_DoubleClick()
        /// <summary>
        /// Central log sink for the relay and this class. Code 900 carries the server status words;
        /// other values are log levels checked against the log-control index. When the log file
        /// name has changed, the retention days are checked again first.
        /// </summary>
        public static void formMain_UpdateStatus(int dbug, String message)
        {
            int num;
            if (formMain_UpdateStatus_Stack.Count > 0)
            {
                lock (_LockTextBoxLogStatic)
                {
                    formMain_UpdateStatus_Proccessing = formMain_UpdateStatus_Stack;
                    formMain_UpdateStatus_Stack.Clear();
                    foreach (formMain_UpdateStatus_Stru f in formMain_UpdateStatus_Stack)
                        formMain_UpdateStatus(f.logLevel, f.message);
                    formMain_UpdateStatus_Proccessing.Clear();
                }
            }

            // The retention days are kept only when they parse as zero or more, with 30 as the
            // fallback. The flag is cleared so the check runs once per name change.
            if (RemoveOldLogFiles._logNameChanged)
            {
                num = SharedFiles.myTools.strToInt(iniFileMX._srvcLogDays.ToString(), 30);
                if (num >= 0)
                {
                    iniFileMX._srvcLogDays = num;
                }
                RemoveOldLogFiles._logNameChanged = false;
            }

            // Level 2 is logged only when the log-control index is exactly 2; other levels are
            // logged when they do not exceed the index. Example: with index 3, levels 0, 1 and 3
            // are written, while 2 and 4 are not.
            if (dbug != 900)
            {
                if (dbug == 2)
                {
                    if (comboBxLogCtrl_SelectedIndex == 2)
                        RemoveOldLogFiles.BraraTraLOGFILE(true, null, message, "MELRAVIA_IM-ACX", iniFileMX._srvrLogDaysReady
                            , Program._thisBaseDir, Program._logFileNameOnly, iniFileMX._srvcLogDays);
                }
                else if (dbug <= comboBxLogCtrl_SelectedIndex)
                {
                    RemoveOldLogFiles.BraraTraLOGFILE(true, null, message, "MELRAVIA_IM-ACX", iniFileMX._srvrLogDaysReady
                        , Program._thisBaseDir, Program._logFileNameOnly, iniFileMX._srvcLogDays);
                }
            }
            else if (!FOR_MXLIB.isACM(40902))
            {
                // Only the four known status words produce a line; any other message with code 900
                // is dropped. Under the ACM check none are written.
                switch (message)
                {
                    case "M_ON": RemoveOldLogFiles.BraraTraLOGFILE(true, null
                         , "Milestone_Is[ON]" + Environment.NewLine, "MELRAVIA_IM-ACX", iniFileMX._srvrLogDaysReady
                        , Program._thisBaseDir, Program._logFileNameOnly, iniFileMX._srvcLogDays); break;
                    case "M_OFF":
                        RemoveOldLogFiles.BraraTraLOGFILE(true, null
                            , "Milestone_Is[OFF]" + Environment.NewLine, "MELRAVIA_IM-ACX", iniFileMX._srvrLogDaysReady
                            , Program._thisBaseDir, Program._logFileNameOnly, iniFileMX._srvcLogDays);
                        break;
                    case "A_ON": RemoveOldLogFiles.BraraTraLOGFILE(true, null
                        , "Analytics_Is[ON]" + Environment.NewLine, "MELRAVIA_IM-ACX", iniFileMX._srvrLogDaysReady
                        , Program._thisBaseDir, Program._logFileNameOnly, iniFileMX._srvcLogDays);
                        break;
                    case "A_OFF":
                        RemoveOldLogFiles
                        .BraraTraLOGFILE(true, null, "Analytics_Is[OFF]" + Environment.NewLine, "MELRAVIA_IM-ACX", iniFileMX._srvrLogDaysReady
                        , Program._thisBaseDir, Program._logFileNameOnly, iniFileMX._srvcLogDays);
                        break;
                }
            }
        }//formMain_UpdateStatus()
        /// <summary>
        /// The flag keeps a second request from starting another waiting thread while one is
        /// pending. formMain_getInt 33 requests a 10 s delay.
        /// </summary>
        private void setTimerToStartServiceChannel(int millsecBeforeStart)
        {
            if (!_waitingToStartServiceChannel)
            {
                _waitingToStartServiceChannel = true;
                _threadToStartSrvcChannel = new Thread(new ParameterizedThreadStart(threadToStartSrvcChannel));
                _threadToStartSrvcChannel.Start((object)millsecBeforeStart);
            }
        }//setTimerToStartServiceChannel()
        /// <summary>
        /// Waits on the wall clock in 250 ms steps, then stops the timer, logs and restarts the
        /// channel. The pending flag is cleared only after the restart attempt returns.
        /// </summary>
        private void threadToStartSrvcChannel(object millSecondsToWaitObj)
        {
            int millSecondsToWait = (int)millSecondsToWaitObj;
            DateTime slpTilTime = DateTime.Now.AddMilliseconds(millSecondsToWait);
            while (slpTilTime > DateTime.Now)
            {
                Thread.Sleep(slp_250);
            }
            // Stops the timer as well, so its Tick does not start a second restart of the channel.
            timerStartSrvcChannel.Stop();
            formMain_UpdateStatus(3, "Service Channel is Restarting..." + Environment.NewLine);
            startWcfSrvcChannel();
            _waitingToStartServiceChannel = false;
        }//threadToStartSrvcChannel()

        /// <summary>
        /// Runs only after a full load and only when the log module has asked for the settings
        /// output. The request flag is cleared first, so each request leads to at most one attempt
        /// here. If the settings text was never built, it is built before being written.
        /// </summary>
        public static void retryOnce_outputMilestoneEvCtrls()
        {
            if (!_FormMainloadDONE || !RemoveOldLogFiles._UpdateStat_outputMilestoneEvCtrls_Needed) return;
            RemoveOldLogFiles._UpdateStat_outputMilestoneEvCtrls_Needed = false;
            if (_milestoneEventControls_Text != _milestoneEventControls_Unknown)
            {
                WCFServer.mxWcfSrvrHost._xRelay.UpdateStatLine(3
            , "Attempting: UpdateStat_outputMilestoneEvCtrls() [hasText]");
                UpdateStat_outputMilestoneEvCtrls();
            }
            else
            {
                WCFServer.mxWcfSrvrHost._xRelay.UpdateStatLine(3
            , "Attempting: UpdateStat_outputMilestoneEvCtrls() [setText]");
                _milestoneEventControls_Text = milestoneEventControls_TextWorker('~');
                UpdateStat_outputMilestoneEvCtrls();
            }
        }//retryOnce_outputMilestoneEvCtrls()
        public static bool formMain_serverIsLive()
        {
            return _keepInServer && _keepInForm;
        }//formMain_serverIsLive()
        public static void formMain_setServerStatus(bool isOn)
        {
            _serverStillOn = isOn;
        }//formMain_setServerStatus()
        public static bool formMain_formIsLive()
        {
            return _keepInForm;
        }//formMain_formIsLive()
        /// <summary>
        /// Numeric settings and actions for the relay, by ID. 1 gives the local receive setting (0
        /// when the index is 1), 2 the generate mode, 6 the effective app mode and 7 the
        /// always-event flag. 12 holds starts for 30 s, 18 gives the ACM listen port (fallback
        /// 1225), and 20 and 32 stop the server. 29 stops the WCF host and 33 schedules its
        /// restart; both return the host state. Unknown IDs give 0.
        /// </summary>
        public int formMain_getInt(int intID)
        {
            switch (intID)
            {
                case 1:
                    // Index 1 reports 0 instead of the configured receive setting.
                    return (comboBxAppMode_SelectedIndex != 1) ? iniFileMX._localRcvWhen : 0;
                case 2:
                    return getRadioEventGenMode();
                case 6:
                    return (iniFileMX._appMode == 5) ? 5 : comboBxAppMode_SelectedIndex;
                case 7:
                    return checkBoxAlwaysEvent_Checked ? 1 : 0;
                case 12:
                    // Also returns 0, so the caller learns only that the hold was set.
                    _okToStartServerAfterThisTime = DateTime.Now.AddSeconds(30);
                    return 0;
                case 18:
                    return SharedFiles.myTools.strToInt(textBoxListenerPortMELRAVIA_ACM_Text, 1225);
                case 20:
                    buttonStop_Click(null, null);
                    return 0;
                case 29:
                    buttonDoorWcfSrvcStop_Click(null, null);
                    return WCFServer.mxWcfSrvrHost._wcfServiceState;
                case 32:
                    buttonStop_Click(null, null);
                    return 0;
                case 33:
                    setTimerToStartServiceChannel(10000);
                    return WCFServer.mxWcfSrvrHost._wcfServiceState;
                default:
                    return 0;
            }
        }//formMain_getInt()
        /// <summary>
        /// String settings for the relay by ID; any ID not listed returns null. The port IDs go
        /// through the properties, so they come back normalized.
        /// </summary>
        public static string formMain_getStr(int strID)
        {
            switch (strID)
            {
                case 3: return textBoxAlarmKeywords_Text;
                case 4: return textBoxZKAddr_Text;
                case 5: return textBoxZKPollFreq_Text;
                case 8: return comboBoxDMP_commands_Text;
                case 9: return textBoxListenerIPDrSys_Text;
                case 11: return textBoxListenerAcctDrSys_Text;
                case 13: return textBoxListenerIPBrdg_Text;
                case 14: return txtBxListenerPort_Text;
                case 15: return mode();
                case 21: return textBoxExpectedAddr_ACM_Text;
                case 24: return textBoxImagePathACM_Text;
                case 25: return portL;
                case 26: return portR;
                case 27: return portS;
                // The deep link and its suffix are joined with nothing in between.
                case 34: return textBoxUserDeepLink_Text + iniFileMX._DeepLinkSUFX;
                default: return null;
            }
        }//formMain_getStr()
        /// <summary>
        /// Same steps as the end of threadToStartSrvcChannel. Clearing the pending flag here also
        /// lets a new delayed restart be scheduled.
        /// </summary>
        private void timerStartSrvcChannel_Tick(object sender, EventArgs e)
        {
            timerStartSrvcChannel.Stop();
            formMain_UpdateStatus(3, "Service Channel is Restarting..." + Environment.NewLine);
            startWcfSrvcChannel();
            _waitingToStartServiceChannel = false;
        }//timerStartSrvcChannel_Tick()
        /// <summary>
        /// Names of the SDK's camera list, skipping null items and blank or missing names;
        /// duplicates are removed by the SDK call when requested.
        /// </summary>
        private List<string> MipFindItem_getCameraItemsList(bool removeDuplicates)
        {
            List<string> cameraNames = new List<string>();
            List<VideoOS.Platform.Item> cameras = MipFindItem.getCameraItemsList(removeDuplicates);
            for (int c = 0; c < cameras.Count; c++)
            {
                VideoOS.Platform.Item camera = cameras[c];
                if (camera != null && camera.Name != null && camera.Name.Trim().Length > 0)
                    cameraNames.Add(camera.Name);
            }
            return cameraNames;
        }//MipFindItem_getCameraItemsList()
        /// <summary>
        /// Reconciles the grid with live cameras. Each camera marks the first row matching its
        /// GUID, or its name when GUID matching is off, as found; fills in the other identifier;
        /// and attaches the Item that the lookups return. Cameras with no row are added as new
        /// rows. Rows no camera matched keep the ini colour and stay invisible to lookups.
        /// </summary>
        private void buttonRefreshMilestoneCams_Click(object sender, EventArgs e)
        {
            bool removeDuplicates = true;
            List<VideoOS.Platform.Item> cameras = MipFindItem.getCameraItemsList(removeDuplicates);
            for (int c = 0; c < cameras.Count; c++)
            {
                VideoOS.Platform.Item camera = cameras[c];
                string camName = camera.Name;
                string devName = camera.Name;
                string camGuid = camera.FQID.ObjectId.ToString();
                string statX = "";
                string camX = "";
                string deviceX = "";
                string guidX = "";
                Color statXColor = Color.Black;
                object objX = null;
                bool found = false;
                int row = 0;
                string dbMSec = "";
                string dbEvnt = "";
                bool colBool6 = true;
                while (_mxpbListGridDevMap.GetRow(row, ref statX, ref statXColor, ref camX, ref deviceX, ref guidX, ref dbMSec, ref dbEvnt, ref colBool6, ref objX))
                {
                    string foundStatus = camX.Equals(deviceX) ? _CAMMAP_FOUND_STR.ToUpper() : _CAMMAP_FOUND_STR;
                    // The checkbox decides the key: the GUID column when set, which is the
                    // default, or the camera-name column.
                    bool matches = chkBxMatchByCamGuid_Checked ? camGuid.Equals(guidX) : camName.Equals(camX);
                    if (matches)
                    {
                        found = true;
                        _mxpbListGridDevMap.setStatus(row, foundStatus, _CAMMAP_FOUND);
                        // The column not used for matching is refreshed from the live camera: the
                        // name in column 1, or the GUID in column 3.
                        if (chkBxMatchByCamGuid_Checked)
                            _mxpbListGridDevMap.setColumnValue(row, 1, camName);
                        else
                            _mxpbListGridDevMap.setColumnValue(row, 3, camGuid);
                        // Attaching the Item is what lets findCamByXmlDeviceCamGuidOrFullName and
                        // deviceFindByMapping return something for this row.
                        _mxpbListGridDevMap.setObjAssociatedWithRow(row, camera);
                        break;
                    }
                    row++;
                }
                // New rows use the camera name as the device name, debounce "0.0", event "0" and
                // an all-'Y' schedule. Since both names are equal, the status is always the
                // upper-case form.
                if (!found)
                {
                    // Upper-case status means the camera and device names are equal. The same rule
                    // gives "FOUND" or "found" for matched rows.
                    string newStatus = camName.Equals(devName) ? _CAMMAP_NEW_STR.ToUpper() : _CAMMAP_NEW_STR;
                    _xRelay.UpdateStatLine(3, "DeviceMethod_Add(" + newStatus + ", " + camName + ", " + devName + ", guid0, cam)");
                    _mxpbListGridDevMap.DeviceMethod_Add(newStatus, _CAMMAP_NEW, camName, devName, camGuid, "0.0", "0", camera
                        , "YYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYY~"
                        + "YYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYY~"
                        + "YYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYY~"
                        + "YYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYY~"
                        + "YYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYY~"
                        + "YYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYY~"
                        + "YYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYY");
                }
            }
            // Runs once after every camera has been processed, whether or not any were added.
            _mxpbListGridDevMap.greyNonEditColumns();
        }//buttonRefreshMilestoneCams_Click()
        public void mxpbListGridDevMap_buttonDeviceUpdt_Click(object sender, EventArgs e)
        {
        }//mxpbListGridDevMap_buttonDeviceUpdt_Click()
        /// <summary>
        /// The suffix is inserted into the trigger tag names. Example: an analytics alarm looks for
        /// "MELRAVIA_IM-ACX_Analytics_Alarm".
        /// </summary>
        public string MilestoneTriggerBaseName()
        {
            // The bridge-mode suffix replaces the analytics one, so every matrix and trigger-event
            // tag built from this changes with the mode.
            if (iniFileMX.is_APPMODE_BOSCH2MILE) return "_Allegiant";
            return "_Analytics";
        }//MilestoneTriggerBaseName()
        /// <summary>
        /// Writes the saved settings snapshot to the status log as one line per '~' segment, with
        /// the split character hidden only for this call and then restored. It records which log
        /// file received the output and clears the request flag. A failure is logged with lineCode,
        /// the last step reached.
        /// </summary>
        public static void UpdateStat_outputMilestoneEvCtrls()
        {
            if (_UpdateStat_outputMilestoneEvCtrls_lastLogFile.ToUpper().Equals(Program._logFileNameOnly.ToUpper()))
            {
                WCFServer.mxWcfSrvrHost._xRelay.UpdateStatLine(0, "Could not: UpdateStat_outputMilestoneEvCtrls()");
            }
            string lineCode = "010";
            char splitChar = '~';
            try
            {
                string str1 = _milestoneEventControls_Text;
                lineCode = "020";
                // The hidden-split setting is shared on the relay, so it is reset to its default
                // right after the output.
                WCFServer.mxWcfSrvrHost._xRelay._UpdateStatSplitShowSplitChar = false;
                lineCode = "030";
                WCFServer.mxWcfSrvrHost._xRelay.UpdateStatSplit(0, "Milestone Event Controls", str1, splitChar);
                lineCode = "040";
                WCFServer.mxWcfSrvrHost._xRelay._UpdateStatSplitShowSplitChar = WCFServer.mxWcfSrvrHost._xRelay._UpdateStatSplitShowSplitCharDefault;
                lineCode = "050";
                _UpdateStat_outputMilestoneEvCtrls_lastLogFile = Program._logFileNameOnly;
                RemoveOldLogFiles._UpdateStat_outputMilestoneEvCtrls_Needed = false;
            }
            catch (Exception ex)
            {
                WCFServer.mxWcfSrvrHost._xRelay.UpdateStatLine(0, "MilestnSelectedCtrlsLog(" + lineCode + ").exception: " + ex.Message);
            }
        }//UpdateStat_outputMilestoneEvCtrls()
        public static string milestoneEventControls_Text { get { return _milestoneEventControls_Text; } }
        /// <summary>
        /// Joins section headers and one line per switch with splitChar. Example segment:
        /// "radio_GenAlarm.[TRUE]". On an exception the unknown-settings text is returned, which
        /// retryOnce_outputMilestoneEvCtrls treats as not built yet.
        /// </summary>
        public static string milestoneEventControls_TextWorker(char splitChar)
        {
            string returnString = "control settings unknown";
            try
            {
                returnString = ("" + "=== Generate"
                + splitChar + "radio_GenAlarm." + trueUpper(radioButtonGenAlarm_Checked)
                + splitChar + "radio_GenEvent." + trueUpper(radioButtonGenEvent_Checked)
                + splitChar + "radio_GenKeyword." + trueUpper(radioButtonGenSmart_Checked)
                + splitChar + "--- Alarm keywords are: " + textBoxAlarmKeywords_Text
                + splitChar + "ckBox_AlwaysEvent." + trueUpper(checkBoxAlwaysEvent_Checked)
                + splitChar + "=== Fire Matrix"
                + splitChar + "ckBox_MatrixOnAlarm." + trueUpper(checkBoxMatrixOnAlarm_Checked)
                + splitChar + "ckBox_MatrixOnEvent." + trueUpper(checkBoxMatrixOnEvent_Checked)
                + splitChar + "=== Trigger User-defined Events"
                + splitChar + "ckBox_UserCtrlOnAlarm." + trueUpper(checkBoxUserCtrlOnAlarm_Checked)
                + splitChar + "ckBox_UserCtrlOnEvent." + trueUpper(checkBoxUserCtrlOnEvent_Checked));
            }
            catch (Exception) { WCFServer.mxWcfSrvrHost._xRelay.UpdateStatLine(3, "dbug:1990"); }
            return returnString == null ? "(returnString == null)" : returnString;
        }//milestoneEventControls_TextWorker()
        /// <summary>
        /// Upper-case marks true and lower-case marks false, so enabled switches stand out in the
        /// log.
        /// </summary>
        private static string trueUpper(bool b) { return b ? "[TRUE]" : "[false]"; }//trueUpper()
        private void buttonTestsDisconnect85_Click(object sender, EventArgs e)
        {
        }//buttonTestsDisconnect85_Click()
        private void buttonTestsDisconnect86_Click(object sender, EventArgs e)
        {
        }//buttonTestsDisconnect86_Click()
        private void buttonTestsDisconnect85and86_Click(object sender, EventArgs e)
        {
        }//buttonTestsDisconnect85and86_Click()
        /// <summary>
        /// Both setters store the value in iniFileMX first and then set the matching command word.
        /// </summary>
        public void set_pluginMillisecondsSleep(int milliseconds)
        {
            _overRideReadA2MX = "SET_SLEEPMSEC"; iniFileMX._pluginSleep = milliseconds;
        }//set_pluginMillisecondsSleep()
        public void set_pluginConnectMode(int pluginConnectMode)
        {
            _overRideReadA2MX = "SET_CONNECTMODE"; iniFileMX._pluginConnectMode = pluginConnectMode;
        }//set_pluginConnectMode()
        private void buttonPluginSleepUse_Click(object sender, EventArgs e)
        {
        }
        private void textBoxPluginSleep_TextChanged(object sender, EventArgs e)
        {
        }//textBoxPluginSleep_TextChanged()
        private void buttonTestMsgFromFile_Click(object sender, EventArgs e)
        {
        }//buttonTestMsgFromFile_Click()
        private void _mxpbListGridDevMap_Load(object sender, EventArgs e)
        {
        }//_mxpbListGridDevMap_Load()
        private void timerlSchedMsg_Tick(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Shown when door-status updates after an admit are turned off, advising a polling
        /// frequency above zero.
        /// </summary>
        private void checkBox1_CheckStateChanged(object sender, EventArgs e)
        {
            if (!chkBxUpdtDoorStatAfterAdmit_Checked)
            {
                MessageBox.Show("If not checked then it's recommened" + System.Environment.NewLine
                    + "to have a 'Status polling frequency' greater than zero.");
            }
        }
        private void buttonTestSendMsgToOutput_Click(object sender, EventArgs e)
        {
            _testCmd = "This is a test message from IM-ACX.";
        }//buttonTestSendMsgToOutput_Click();
        private void checkBoxShowPassw_CheckedChanged(object sender, System.EventArgs e)
        {
        }//checkBoxShowPassw_CheckedChanged
        private void checkBoxReqUsersQuick_CheckedChanged(object sender, EventArgs e)
        {
        }//checkBoxReqUsersQuick_CheckedChanged()

        /// <summary>
        /// Text and list shared for the test user combo box.
        /// </summary>
        static public String _comboBoxSendUserIDAsTest_Text = "";
        static public List<String> _comboBoxSendUserIDAsTest_StringList = new List<string>();

        private void comboBoxSendUserIDAsTest_SelectedIndexChanged(object sender, EventArgs e)
        {
        }
        private void comboBoxSendUserIDAsTest_TextChanged(object sender, EventArgs e)
        {
        }

        private void textBoxSystemNameSmartCli_Leave(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Thin static wrapper, so static code in this class uses the same level check as Program.
        /// </summary>
        public static bool doLog(int serviceLogLevelForThisMsg)
        { 
            return Program.doLog(serviceLogLevelForThisMsg);
        }
        /// <summary>
        /// First character of the name, or an empty string for null or empty input.
        /// </summary>
        private string getInitial(string name)
        {
            if (name != null && name.Length > 0) return name.Substring(0, 1);
            return "";
        }//getInitial()

        private void checkBoxACMIgnoreReqUsers_CheckedChanged(object sender, EventArgs e)
        {
        }//checkBoxACMIgnoreReqUsers_CheckedChanged()

        private void checkBoxIgnoreREX_CheckedChanged(object sender, EventArgs e)
        {
        }//checkBoxIgnoreREX_CheckedChanged()

        private void comboBoxSendUserIDAsTest_Click(object sender, EventArgs e)
        {
        }//comboBoxSendUserIDAsTest_Click()
        private void checkBoxAllLockDnTemp_CheckedChanged(object sender, EventArgs e)
        {
        }//checkBoxAllLockDnTemp_CheckedChanged()
        private void comboBoxAllLockDnTemp_SelectedIndexChanged(object sender, EventArgs e)
        {
        }//comboBoxAllLockDnTemp_SelectedIndexChanged()
    }//FormMain
}//namespace MXPBridge
