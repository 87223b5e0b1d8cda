/*
 * Holds the main form's constants, its Windows Forms control references, its shared runtime state
 * and its Dispose override. The constants give fixed numbers, column indexes, file names and image
 * key strings to the rest of the class. No field here is given a starting value, so each reference
 * stays null, each number zero and each bool false until something assigns it. The static fields
 * (_this, _TICKS_PER_SECOND, _formTimer, the four arrow images and the XRelay delegate fields) are
 * shared by every FormMain instance rather than held per form. Dispose releases the components
 * container when disposing is true, passes the call on to the base Form and swallows any exception
 * from either step.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.ServiceModel;
using System.Net.NetworkInformation;
using System.Security.AccessControl;

using VideoOS.Platform;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.Proxy.AlarmClient;
using VideoOS.Platform.ConfigurationItems;

using MXPBridge.Properties;

namespace MXPBridge
{
    public partial class FormMain : System.Windows.Forms.Form
    {
        // const for posting delay after commands and events
        const int slp_70 = 70;
        /// <summary>
        /// The number in each name equals the value, and readers trust the name alone, so keep the
        /// two in step if one changes; 100 is a bit under one and a half times slp_70.
        /// </summary>
        const int slp_100 = 100;
        /// <summary>
        /// 250 is two and a half times slp_100 and sits between it and slp_400.
        /// </summary>
        const int slp_250 = 250;
        const int slp_400 = 400;

        /// <summary>
        /// Longer waits kept apart from the short ones: 4000 is forty times slp_100 and 9000 is
        /// ninety times it.
        /// </summary>
        const int slp_4000 = 4000;
        const int slp_9000 = 9000;

        /// <summary>
        /// Being const, every branch that tests these flags is fixed when the code is built, so
        /// flipping one means rebuilding rather than changing a setting at run time.
        /// </summary>
        const bool _DOALL_UserCtrlCommands = true;
        const bool _DOALL_MatrixCommands = true;
        /// <summary>
        /// Set to false, so any code guarded only by this flag never runs.
        /// </summary>
        const bool _hardFix20150213 = false;

        /// <summary>
        /// Public constants are copied into every assembly that reads them, so a changed value
        /// reaches those assemblies only once they are rebuilt as well.
        /// </summary>
        public const int _LOGLVL_DBUG_MultiNORMALRESET = 3;
        public const int _LOGLVL_DBUG_deviceFindByMapping = 4;

        /// <summary>
        /// Three distinct lowercase tags for the state of a camera mapping entry; keeping them in
        /// one place lets every reader and writer of that state use the same spelling.
        /// </summary>
        public const string _CAMMAP_INI_STR = "ini";
        public const string _CAMMAP_NEW_STR = "new";
        public const string _CAMMAP_FOUND_STR = "found";

        /// <summary>
        /// Column indexes of the device mapping grid (see mxpbListGrid.GetRow), the users grid
        /// column holding the resend interval, and the app mode of the alarm reminder helper.
        /// </summary>
        public const int _CAMMAP_COL_DEV_NAME__IDX_1 = 1;
        /// <summary>
        /// Indexes 1, 2 and 3 run in sequence after index 0, so inserting a grid column before them
        /// moves all three.
        /// </summary>
        public const int _CAMMAP_COL_M_NAME__IDX_2 = 2;
        public const int _CAMMAP_COL_M_CAM_GUID__IDX_3 = 3;
        /// <summary>
        /// Value 4 is one past the highest mapping column index, 3, so it matches the column count
        /// when index 0 is also used.
        /// </summary>
        const int constCELLS_FIELD_NUM_4 = 4;
        /// <summary>
        /// Alias of the iniFileMX alarm-reminder mode, so the two names always compare equal; for
        /// this initializer to compile, that source must itself be a constant.
        /// </summary>
        public const int _APPMODE_HELPER = iniFileMX._APPMODE_ALARMREM;

        /// <summary>
        /// Named true and false values that make the meaning of a bool argument readable at the
        /// call site.
        /// </summary>
        const bool CLEAR = true;
        const bool DONT_CLEAR = false;

        const int _buttonStart_Click_Place = 1;

        /// <summary>
        /// Bare file names with no folder; if used as they stand, .NET resolves them against the
        /// process's current directory, not the folder of the executable.
        /// </summary>
        const string _xmlFilenameForMXPBConfig = "MXPBConfig.xml";
        const string _xmlFilenameForMXPBUsers = "MXPBUsers.xml";

        /// <summary>
        /// Two names for the two values of one bool: true selects a match on a substring, false a
        /// match on the whole string.
        /// </summary>
        public const bool _device_BY_SUB_STR = true;
        public const bool _device_BY_WHOLE_STR = false;
        public const bool _deviceFindByMapping = true;

        public const bool RUNBYCTRL_NOTBYINI = true;

        /// <summary>
        /// Each string spells a picture box field name and its Image property rather than holding
        /// an image; plain strings are not checked against the fields, so renaming a control leaves
        /// them unchanged.
        /// </summary>
        const string _IMG_LeftGreen = "pictureBoxStatC89.Image";
        const string _IMG_RightGreen = "pictureBoxStatC88.Image";

        /// <summary>
        /// The red pair follows the same left and right pattern as the green pair above.
        /// </summary>
        const string _IMG_LeftRed = "pictureBoxStatCDoorRemote.Image";
        const string _IMG_RightRed = "pictureBoxStatCDoorListener.Image";
	
	/// <summary>
	/// Values 0, 1 and 2 are consecutive, and 3 and 4 below carry on from them, so all five can
	/// share one int without clashing.
	/// </summary>
	public const int _USER_USER = 0;
        public const int _USER_EMAIL = 1;
        public const int _USER_SEND = 2;

        /// <summary>
        /// Starting at 3, right after the last value above, lets a value be sorted by range: under
        /// 3 belongs to the first group and 3 or more to this one.
        /// </summary>
        public const int _USER_FIRST = 3;
        public const int _USER_NEXT = 4;

        /// <summary>
        /// Three scroll behaviours coded 0 to 2 for a text box; 0 keeps the original behaviour.
        /// </summary>
        const int _textbxScrollOriginal = 0;
        const int _textbxScrollAutoScrollOffsetByHght = 1;
        const int _textbxScrollAutoScrollOffsetByLen = 2;

        /// <summary>
        /// A fixed combo box index rather than a lookup by item text, so reordering or inserting
        /// items in that combo box changes which entry index 2 selects.
        /// </summary>
        const int _SERVICE_HARDCODE_comboBxAppMode_SelectedIndex = 2;

        /// <summary>
        /// Match modes 0 to 3; mode 3 is the one that tests both the guid and the full name.
        /// </summary>
        const int _matchPartialName = 0;
        const int _matchFullName = 1;
        const int _matchGuid = 2;
        const int _matchTestBothGuidAndFullName = 3;

        /// <summary>
        /// Event handling codes 0 to 2, where 0 keeps the original handling and 1 and 2 select the
        /// analytic variants.
        /// </summary>
        const int _eventOriginal = 0;
        const int _eventAnalyticBoAndrs = 1;
        const int _eventAnalyticDJG = 2;

        /// <summary>
        /// Starting at 1 rather than 0 means an int still at its default of 0 matches neither
        /// purpose.
        /// </summary>
        const int FOR_ALARM = 1;
        const int FOR_EVENT = 2;

        /// <summary>
        /// A single static reference shared by all instances, so it can point to at most one form
        /// at a time and reads as null until assigned.
        /// </summary>
        public static FormMain _this;

        MipFindItem _mipFndItm;
        /// <summary>
        /// Public so other classes can reach the ini and relay objects through the form; both start
        /// as null.
        /// </summary>
        public iniFileMX _ini;
        public XRelay _xRelay;

        /// <summary>
        /// Static and not readonly, so it starts at 0 until assigned; integer division by it before
        /// then throws DivideByZeroException.
        /// </summary>
        public static long _TICKS_PER_SECOND;

        /// <summary>
        /// Null until a delegate is assigned; invoking it while null throws NullReferenceException.
        /// </summary>
        public FormMain.FillComboBoxSendUserIDAsTestDelegate fillComboBoxSendUserIDAsTestDelegate;

        /// <summary>
        /// Container that Dispose releases; it may be null, which Dispose checks before using it.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.TabControl tabControlMain;
        private System.Windows.Forms.TabPage tabPage1;
        /// <summary>
        /// Public control fields can be touched from other classes, but Windows Forms controls must
        /// be read and changed on the thread that created them, which from other threads means
        /// marshalling through Invoke or BeginInvoke.
        /// </summary>
        public System.Windows.Forms.TextBox textBoxLog;

        private System.Windows.Forms.Label labelRecipRemotePort;
        public System.Windows.Forms.TextBox textBoxRecipientPort;
        private System.Windows.Forms.Label labelRecipRemoteHost;
        public System.Windows.Forms.TextBox textBoxRecipientHost;

        private System.Windows.Forms.Label labelLocalPort;
        public System.Windows.Forms.TextBox textBoxListenerPortSC;

        private System.Windows.Forms.TabPage tabPageAbout;
        private System.Windows.Forms.PictureBox pictureBoxAboutLogo2ApTch;

        private System.Windows.Forms.Button buttonSettingsSave;
        private System.Windows.Forms.Button buttonSettingsDefaults;
        private System.Windows.Forms.Button buttonSettingsUndo;

        private System.Windows.Forms.Button buttonStop;
        private System.Windows.Forms.Button buttonStart;
        private System.Windows.Forms.Button buttonPurgeLog;

        private System.Windows.Forms.CheckBox checkBoxZKSource;

        private System.Windows.Forms.ToolTip toolTip1;

        private System.Windows.Forms.Label labelAboutTitle;
        private System.Windows.Forms.PictureBox pictureBoxAboutLogo3Qntm;
        private System.Windows.Forms.PictureBox pictureBoxAboutLogo1MX;
        public System.Windows.Forms.CheckBox checkBoxListenIPv6SC;

        private System.Windows.Forms.Button buttonZKPause;
        
        private System.Windows.Forms.ComboBox comboBoxLocalReader;

        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.GroupBox groupBoxLocalListen;
        private System.Windows.Forms.GroupBox groupBoxRecipient;
        private System.Windows.Forms.GroupBox groupBoxSaveButton;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.TextBox textBoxAlarmKeywords;

        private System.Windows.Forms.Label label14;
        public System.Windows.Forms.GroupBox groupBoxConfigDevices;
        private System.Windows.Forms.CheckBox checkBoxNormal;
        private System.Windows.Forms.CheckBox checkBoxAdmit;
        private System.Windows.Forms.CheckBox checkBoxClose;
        public System.Windows.Forms.Button buttonDevSample;
        private System.Windows.Forms.CheckBox checkBoxOpen;
        private System.Windows.Forms.CheckBox checkBoxSaveChangesOnExit;
        public System.Windows.Forms.Button buttonDevCopy;
        public System.Windows.Forms.Button buttonDeviceRemove;
        public System.Windows.Forms.TextBox textBoxDeviceToAdd;
        public System.Windows.Forms.ListBox listBoxDeviceNames;
        public System.Windows.Forms.Button buttonDeviceAdd;
        private System.Windows.Forms.GroupBox groupBoxConfigCams;
        private System.Windows.Forms.CheckBox checkBoxMulti;
        private System.Windows.Forms.Button buttonActivate;
        private System.Windows.Forms.Button buttonDeActivate;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.ListBox listBoxCamsActive;
        private System.Windows.Forms.ListBox listBoxCamsAvailable;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.TextBox textBoxMXPBHost;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.TextBox textBoxMXPBPort;
        private System.Windows.Forms.Button buttonConfigSave;
        private System.Windows.Forms.Button buttonConfigReadIn;
        private System.Windows.Forms.Button buttonFormatConfig;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox textBoxZKPass;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox textBoxZKUser;
        public System.Windows.Forms.TextBox textBoxZKAddr;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label4;
        public System.Windows.Forms.TextBox textBoxZKPollFreq;
        private System.Windows.Forms.TextBox textBoxZKCommand;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Panel panelAbout;
        private System.Windows.Forms.Panel panelHideAlarmViewer;
        private System.Windows.Forms.Button buttonAVRefresh;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.DataGridView dataGridViewAlarm;
        private System.Windows.Forms.Panel panelHideMipEvntGen;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.ComboBox comboBoxMipItemName;
        private System.Windows.Forms.Button buttonMipFillItems;
        private System.Windows.Forms.Button buttonMipSendAlarm;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Button buttonMipSendEvent;
        private System.Windows.Forms.Label _labelEvent;
        private System.Windows.Forms.PictureBox pictureBoxSample;
        private System.Windows.Forms.TextBox _textBoxEventName;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label _labelEventType;
        private System.Windows.Forms.Button buttonMipImgSelect;
        private System.Windows.Forms.TextBox _textBoxEventType;
        private System.Windows.Forms.Label _labelMessage;
        private System.Windows.Forms.Button _buttonMipSelectItem;
        private System.Windows.Forms.TextBox _textBoxMessage;
        private System.Windows.Forms.Panel panelHideZKBrowser;
        private System.Windows.Forms.WebBrowser webBrowser1;
        private System.Windows.Forms.GroupBox groupBoxMilesEvents;
        private System.Windows.Forms.RadioButton radioButtonGenSmart;
        private System.Windows.Forms.RadioButton radioButtonGenEvent;
        private System.Windows.Forms.RadioButton radioButtonGenAlarm;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label labelFontLink;
        private System.Windows.Forms.Panel panelConfigOptionsLikeSmCli;
        private System.Windows.Forms.Label labelElroTorEmail;
        public System.Windows.Forms.LinkLabel linkLabelElroTorEmail;
        public System.Windows.Forms.LinkLabel linkLabelLicenseView;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.RadioButton radioButtonGenPassThrw;
        private System.Windows.Forms.CheckBox checkBoxMatrixOnEvent;
        private System.Windows.Forms.CheckBox checkBoxMatrixOnAlarm;
        public System.Windows.Forms.CheckBox checkBoxDebug;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        public System.Windows.Forms.ToolStripMenuItem restoreToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.NotifyIcon nIconMXPB;
        private System.Windows.Forms.NotifyIcon nIconMELRAVIA;
        public System.Windows.Forms.TextBox textBoxRecipientPass;
        private System.Windows.Forms.Label label22;
        public System.Windows.Forms.TextBox textBoxRecipientUser;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.CheckBox checkBoxBasicAuthentication;
        private System.Windows.Forms.CheckBox checkBoxAlwaysEvent;
        private System.Windows.Forms.TabPage tabPageAppCtrlMELRAVIA;
        private System.Windows.Forms.TabPage tabPageAlarmRem;
        private System.Windows.Forms.Button buttonCompleted;
        private System.Windows.Forms.Button buttonInprogress;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.DataGridView dataGridViewHistory;
        private System.Windows.Forms.Button buttonGetAlarmHistory;
        private System.Windows.Forms.TabPage tabPageAlarmCnfg;
        private System.Windows.Forms.DataGridView dataGridViewUsers;
        private System.Windows.Forms.Button buttonSettingsSave2;
        private System.Windows.Forms.Button buttonTestEmail;
        private System.Windows.Forms.GroupBox groupBoxEmail;
        private System.Windows.Forms.TextBox textBoxEmailFrom;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.TextBox textBoxEmailPort;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.TextBox textBoxEmailSrvr;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.GroupBox groupBoxTimers;
        private System.Windows.Forms.GroupBox groupBoxHistory;
        private System.Windows.Forms.ComboBox comboBoxEmailTimers;
        private System.Windows.Forms.Button buttonSendSelected;
        private System.Windows.Forms.CheckBox checkBoxAutoHistory;
        private System.Windows.Forms.Button buttonRenew;
        private System.Windows.Forms.SplitContainer splitContainerAlarmRem1;
        private System.Windows.Forms.SplitContainer splitContainerAlarmRem2;
        private System.Windows.Forms.CheckBox checkBoxEmailSSL;
        private System.Windows.Forms.TextBox textBoxEmailSubject;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.TextBox textBoxEmailPass;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.Label label29;
        private System.Windows.Forms.TextBox textBoxEmailUser;
        public System.Windows.Forms.ComboBox comboBoxDMP_commands;
        private System.Windows.Forms.Panel panelListenForSC;
        private System.Windows.Forms.Panel panelListenForDrSys;
        public System.Windows.Forms.TextBox textBoxListenerPortBrdg;
        private System.Windows.Forms.Label label30;
        public System.Windows.Forms.CheckBox checkBoxListenIPv6DrSys;
        private System.Windows.Forms.Label label33;
        private System.Windows.Forms.Label label32;
        public System.Windows.Forms.TextBox textBoxListenerIPDrSys;
        public System.Windows.Forms.TextBox textBoxListenerPortDrSys;
        public System.Windows.Forms.TextBox textBoxListenerIPBrdg;
        private System.Windows.Forms.Label label31;
        private System.Windows.Forms.Label label34;
        public System.Windows.Forms.TextBox textBoxListenerAcctDrSys;
        public System.Windows.Forms.CheckBox checkBoxB4;
        public System.Windows.Forms.CheckBox checkBoxAckBakwrd;
        private System.Windows.Forms.CheckBox checkBoxPCLogB;
        private System.Windows.Forms.CheckBox checkBoxPCLogC;
        private System.Windows.Forms.CheckBox checkBoxPCLogN;
        private System.Windows.Forms.CheckBox checkBoxPCLogE;
        private System.Windows.Forms.Label labelPCLogs;
        public System.Windows.Forms.Button buttonDoorWcfSrvcStop;
        
        /// <summary>
        /// Public grid object for the device mapping, the one whose rows the column index constants
        /// above describe.
        /// </summary>
        public mxpbListGrid _mxpbListGridDevMap;
        /// <summary>
        /// Two mxSharedSettings fields; only the serial one is public, so outside classes can reach
        /// it but not the analytics one.
        /// </summary>
        private mxSharedSettings mxShareAnalyt;
        public mxSharedSettings mxShareSerial;
        public System.Windows.Forms.TabPage tabPageACM;
        private System.Windows.Forms.TextBox textBoxACM_specs;
        private System.Windows.Forms.GroupBox groupBoxLocalListenACM;
        public System.Windows.Forms.TextBox textBoxListenerPortSC_ACM;
        private System.Windows.Forms.Label label35;
        public System.Windows.Forms.CheckBox checkBoxListenIPv6ACM;
        private System.Windows.Forms.GroupBox groupBoxRecipientACM;
        public System.Windows.Forms.TextBox textBoxRecipientPassACM;
        private System.Windows.Forms.Label label43;
        public System.Windows.Forms.TextBox textBoxRecipientHostACM;
        public System.Windows.Forms.TextBox textBoxRecipientUserACM;
        private System.Windows.Forms.Label label44;
        private System.Windows.Forms.Label label45;
        public System.Windows.Forms.TextBox textBoxRecipientPortACM;
        private System.Windows.Forms.Label label46;
        private System.Windows.Forms.GroupBox groupBoxListenMELRAVIA;
        private System.Windows.Forms.Panel panel1;
        public System.Windows.Forms.TextBox textBoxListenerPortMELRAVIA_ACM;
        private System.Windows.Forms.Label label37;
        public System.Windows.Forms.CheckBox checkBoxListenIPv6MELRAVIA_ACM;
        private System.Windows.Forms.Label label39;
        private System.Windows.Forms.GroupBox groupBox3;
        public System.Windows.Forms.TextBox textBoxExpectedAddr_ACM;
        public System.Windows.Forms.Button buttonTestLock;
        public System.Windows.Forms.Button buttonTestUnlock;
        private System.Windows.Forms.Button buttonReqUsers;
        public System.Windows.Forms.CheckBox checkBoxDebugAcm;
        private System.Windows.Forms.GroupBox groupBoxSaveButtonAcm;
        private System.Windows.Forms.Button buttonSettingsDefaultsAcm;
        public System.Windows.Forms.Button buttonSettingsSaveAcm;
        private System.Windows.Forms.Button buttonSettingsUndoAcm;
        private System.Windows.Forms.FlowLayoutPanel flowStatusStripAcm;
        private System.Windows.Forms.Label labelSBarMilestoneSubSys;
        private System.Windows.Forms.Label label50;
        private System.Windows.Forms.Button buttonReqDoors;
        private System.Windows.Forms.Label label52;
        public System.Windows.Forms.TextBox textBoxUpdtDoorsFreq;
        private System.Windows.Forms.Label label51;
        private System.Windows.Forms.Label label38;
        private System.Windows.Forms.Label label36;
        private System.Windows.Forms.Label label40;
        public System.Windows.Forms.TextBox textBoxLogMaxBytes;
        public System.Windows.Forms.CheckBox checkBoxShowConnectStatus;
        private System.Windows.Forms.ComboBox comboBoxLogTStampAcm;
        private System.Windows.Forms.Label label42;
        private System.Windows.Forms.Label label47;
        private System.Windows.Forms.ComboBox comboBoxLogCtrlAcm;
        public System.Windows.Forms.CheckBox checkBoxHideMinimizedAcm;
        private System.Windows.Forms.Label label48;
        private System.Windows.Forms.ComboBox comboBoxAppModeAcm;
        private System.Windows.Forms.CheckBox checkBoxAutoStartAcm;
        private System.Windows.Forms.Label labelStatMX;
        private System.Windows.Forms.Label labelSBarExtSysName;
        private System.Windows.Forms.Button buttonToggleTest1;
        public System.Windows.Forms.TextBox textBoxImagePathACM;
        private System.Windows.Forms.Label label49;
        public System.Windows.Forms.Label labelStatWcf;
        /// <summary>
        /// A System.Windows.Forms.Timer raises Tick on the UI thread, so its handler may touch
        /// controls directly, but a long handler blocks the form while it runs.
        /// </summary>
        private System.Windows.Forms.Timer timerEnableStartButton;
        public System.Windows.Forms.LinkLabel linkLabelElroTorSite;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel2;
        private System.Windows.Forms.Label labelAboutAppVersion;
        private System.Windows.Forms.Label labelAboutText;
        private System.Windows.Forms.Panel panelAboutLogo1;
        private System.Windows.Forms.Timer timerToNullAThread;
        private System.Windows.Forms.Label labelSBarSrvcChannel;
        private System.Windows.Forms.ComboBox comboBoxTest_ForcedOpen;
        private System.Windows.Forms.TextBox textBoxSrvcLogDays;
        private System.Windows.Forms.Label labelSrvcLogDays;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.CheckBox checkBoxRunAsAService;
        private System.Windows.Forms.TextBox textBoxSrvcStartDelay;
        private System.Windows.Forms.Label label54;
        private System.Windows.Forms.CheckBox checkBoxLogToFile;
        private System.Windows.Forms.Button buttonViewLog;

        /// <summary>
        /// Platform alarm client and message communication objects from VideoOS; both stay null
        /// until created.
        /// </summary>
        private VideoOS.Platform.Proxy.AlarmClient.AlarmClientManager _alarmClientManager;
        private VideoOS.Platform.Messaging.MessageCommunication _messageCommunication;
        public Button buttonReqUsersAbort;
        private TrackBar trackBarPurgeLog;
        private TabPage tabPageAppCtrlDMP;
        public CheckBox checkBoxRecipientDisconectNotInUse;
        /// <summary>
        /// A form timer and a separate Thread field share the service channel startup; the thread
        /// field stays null until a thread is stored in it.
        /// </summary>
        private System.Windows.Forms.Timer timerStartSrvcChannel;
        private Thread _threadToStartSrvcChannel;
        /// <summary>
        /// Typed as object so they can hold whatever filter handle a registration returns; both
        /// start as null.
        /// </summary>
        object _objCFilter_NewAlarm;
        object _objCFilter_ChangedEvent;
        /// <summary>
        /// Holds one grid row reference, null until a row is stored.
        /// </summary>
        private DataGridViewRow _selectedRow;
        private TabPage tabPageDeviceMap;
        private Button buttonRefreshMilestoneCams;
        private ProgressBar progressBarRefreshMCams;
        private CheckBox checkBoxMatchByCamGuid;
        private GroupBox groupBox5;
        private CheckBox checkBoxClearCustomDevNames;
        /// <summary>
        /// Static, so one timer is shared across all FormMain instances rather than one per form.
        /// </summary>
        private static System.Windows.Forms.Timer _formTimer;
        /// <summary>
        /// Static images shared by all forms; disposing one affects every control that still shows
        /// it.
        /// </summary>
        public static Image _ArrowLeftGreen;
        public static Image _ArrowRightGreen;
        public static Image _ArrowLeftRed;
        public static Image _ArrowRightRed;
        /// <summary>
        /// Static delegate fields of the XRelay delegate types; invoking any of them before it is
        /// assigned throws NullReferenceException.
        /// </summary>
        private static XRelay.ProcessIsSrvrOn _processIsSrvrOn;
        private static XRelay.ProcessSetServerStatus _processSetServerStatus;
        private static XRelay.ProcessDoForm _processDoForm;
        private static XRelay.ProcessZkPaused _processZkPaused;
        private static XRelay.ProcessZkLoginUP _processZkLoginUP;
        private StatusStrip statusStripAnalytics;
        private ToolStripStatusLabel toolStripLabelMilestone;
        private ToolStripStatusLabel toolStripLabelSep;
        private ToolStripStatusLabel toolStripLabelAnalytics;
        private ToolStripStatusLabel toolStripStatusLabel1;
        private ToolStripStatusLabel toolStripStatusLabel2;
        private Label label2;
        private CheckBox checkBoxDMRefreshOnStart;
        private CheckBox checkBoxUserCtrlOnEvent;
        private CheckBox checkBoxUserCtrlOnAlarm;
        private ComboBox comboBoxEncoder;
        private TabPage tabPageSerial2Milestone;
        public GroupBox groupBoxPhHome;
        private Label label26;
        private TextBox textBoxPhHomeSecondsTillAlarm;
        private Label labelPhHomeState;
        public PictureBox pictureBoxStatC88;
        public PictureBox pictureBoxStatC89;
        public PictureBox pictureBoxMelraviaRemote;
        public PictureBox pictureBoxMelraviaListener;
        private PictureBox pictureBox2DeletableControl;
        private PictureBox pictureBoxAboutLogo1Ison;
        private TabPage tabPageTests;
        private GroupBox groupBox7;
        private Button buttonTestsDisconnect85;
        private Button buttonTestsDisconnect85and86;
        private Button buttonTestsDisconnect86;

        private Label label41;
        public System.Windows.Forms.CheckBox checkBoxNewDoorsCode;
        private GroupBox groupBoxPluginSleep;
        private Label labelPluginSleep;
        private Button buttonPluginSleepUse;
        private TextBox textBoxPluginSleep;
        /// <summary>
        /// Public string that starts as null, so readers must allow for null as well as empty text.
        /// </summary>
        public string _testCmd;
        public TextBox textBoxUserDeepLink;
        private Label label53;
        private ComboBox comboBoxListenAnalyMode;
        public Button buttonTestMsgFromFile;
        public CheckBox checkBoxTestMsgToFile;
        public Label labelSchedMsg;
        /// <summary>
        /// Public timer, so other classes may start or stop it; its Tick still runs on the UI
        /// thread.
        /// </summary>
        public System.Windows.Forms.Timer timerlSchedMsg;
        private CheckBox checkBoxUpdtDoorStatAfterAdmit;
        private ToolStripStatusLabel toolStripStatusLabelMyMsg;
        private CheckBox checkBoxShowPassw;
        private CheckBox checkBoxUpdtDoorStatNonPureAccess;
        private CheckBox checkBoxReqUsersQuick;
        private ComboBox comboBoxSendUserIDAsTest;
        private TextBox textBoxSystemNameSmartCli;
        private Label label55;
        private Panel panel2;
        private CheckBox checkBoxACMIgnoreReqUsers;
        private CheckBox checkBoxIgnoreREX;
        private CheckBox checkBoxAllLockDnTemp;
        private ComboBox comboBoxAllLockDnTemp;

        /// <summary>
        /// Guards a check of the MELRAVIA tab text until setup has finished, so early events during
        /// loading do not act on it.
        /// </summary>
        private bool _readyToTest_tabPageAppCtrlMELRAVIA_Text;
        /// <summary>
        /// Flag for skipping one call of the ZK source check box handler; false by default, so
        /// nothing is skipped until it is set.
        /// </summary>
        private bool skipACallTo_checkBoxZKSource_CheckedChanged;
        /// <summary>
        /// The server address and two platform Item references all start as null.
        /// </summary>
        private Uri _serverUri;
        private Item _item;
        private Item _itemFromButton;
        /// <summary>
        /// Counter starting at 0.
        /// </summary>
        private int _foundNone;
        /// <summary>
        /// Three XML nodes, all null until set; reading their members first throws
        /// NullReferenceException.
        /// </summary>
        private XmlNode _opConfig1;
        private XmlNode _opConfig2;
        private XmlNode _tcpCamerasNode;
        /// <summary>
        /// Two bool guards, both false by default.
        /// </summary>
        private bool _ignoreCheckBoxChange;
        private bool _allowOneChange;
        /// <summary>
        /// Public error counter starting at 0; as a plain int, increments past int.MaxValue wrap to
        /// a negative number in an unchecked context.
        /// </summary>
        public int _ACMConnetErrorCount;

        /// <summary>
        /// Releases the components container only when disposing is true, because under
        /// finalization other managed objects may already have been finalized; base.Dispose is
        /// called in both cases.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // The empty catch hides any exception from either step, and if components.Dispose
            // throws, base.Dispose is skipped for that call.
            try {
                if (disposing && components != null) {
                    components.Dispose();
                }
                // Runs after the container is released, so the base Form clean-up follows the
                // components' own clean-up.
                base.Dispose(disposing);
            } catch {
            }
        }

    }
}
