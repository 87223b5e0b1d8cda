/*
 * Main window of the PANRServ service. On construction it binds its public delegate fields to its
 * own methods, builds the config store and the PureAccess facade through a Creator, and copies the
 * stored settings into form fields and into static fields read by thBasicInput and
 * TcpClientThreadClass. On load it fills the timezone grid, starts a thBasicInputTCP listener on
 * the configured input port, restores the window bounds and starts the TCP client. The static
 * access-point cache is shared across threads through _AccessPtListLock, and its lookups reach
 * back into the form through the static PanrServForm. Saving writes form values to the config and
 * re-creates the dependencies. Closing saves, stops the listener and aborts the worker threads.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using RestSharp;
using Melravia.PureAccess.ADPod.Common;
using Melravia.PureAccess.ADPod.Core;
using Melravia.PureAccess.ADPod.Core.PureAccess;
using Melravia.PureAccess.ADPod.Data;
using Melravia.PureAccess.ADPod.Entity.PureAccess;
using Newtonsoft.Json;
using PANRServ.PaBasic;
using PANRServ.PaSrvrConn;

namespace PANRServ
{
    public partial class FrmMain : Form
    {
        #region REGION_fields_vars_constructor_load
        /// <summary>
        /// Default and allowed range, in bytes, for the log-size setting that the form reads as
        /// comboBoxLogMaxBytes_Text.
        /// </summary>
        private const int LogMaxBytesDefaultValue = 15000;
        private const int LogMaxBytesMin = 1000;
        private const int LogMaxBytesMax = 32767;

        //! Delegates, for allowing us to marshal to proper thread when invoking fn

        //! Main thread running app (FrmMain form) must also drive all updates to controls on the form   *IMPORTANT*
        

        //! Marshal output to end user to thread running Form1/FrmMain main thread (which is ONLY thread allowed to output to Form) *IMPORTANT* 
        //                        and to a queue (_UpdtStatLineAy) for buffering 
        //! ********* UpdateStatusLine(int idx, String str) *************************
        //! alias UpdtStatLineAyADD(int idx, String st)  *  Add status line to buffer
        //!
        //! ********* UpdateStatusLine(string msg) ***********************************
        //! alias AddToTextBoxLog(msg) ************ *  output to Antenna Server LOG file only
        //!

        public DoGetAccessPointsDelegate GetAllDoors;
        /// <summary>
        /// Each of these public delegate fields is bound once in the constructor to an instance
        /// method of this form. The field name does not always match its target: FindDoorIdFromName
        /// calls GetAccessPointByName, and GetAllDoors calls GetAllAccessPoints.
        /// </summary>
        public DoGetDoorDelegate GetDoor;
        public DoGetUsersDelegate GetUsers;
        public DoGetUsersWithImagesDelegate GetUsersWithImages;
        public DoGetUserDelegate GetUser;
        public DoGetUserImagesDelegate GetUserImages;
        public DoAdmitDelegate Admit;
        public DoUnlockDelegate Unlock;
        public DoLockdownDelegate Lockdown;
        public GetTenantDelegate GetTenant;
        public DoSetNormalDelegate SetNormal;
        public FindDoorIdFromNameDelegate FindDoorIdFromName;
        public SetStatusLabelDelegate SetStatusLabel;
        public TimeZoneGridDaylightSavingsDeletegate SetCheckBoxTzGridDaylightSavingsDeletegate;
        public UpdateStatLineDelegate UpdateStatusLine;
        public UpdateStatusDelegate UpdateStatus;
        public UpdateStatSplitDelegate UpdateStatusSplit;
        public SaveConfigurationDelegate SaveConfiguration;
        public PATestGetUsersDelegate PATestGetUsersDlgt;

        public static bool _checkBoxPureAccessUrlStripPort = false;    // PureAccess WebSockets always uses port specific to machine, but Used on Checkbox Refresh() - - being refreshed
        public static bool _checkBoxOutputSysDate = true;              //  -- //                  ---                //                               //
        public static bool _checkBoxShowReqBaseURL = true;              // tell http thread to show Request URL host and strip NEW on Checkbox Refresh() - - being refreshed
        /// <summary>
        /// Aborted in FrmMain_FormClosing through a null-conditional call, so closing works whether
        /// or not this thread was ever set.
        /// </summary>
        private Thread _WSock_tcpClientThread;                         // 2010 = Websockets TCP Client Thread
        public static bool _PANRServSTARTED = false;

        /// <summary>
        /// Set by InitializeDependencies. It stays null if the Creator throws on first use, and
        /// InitializeForm checks for that before reading LocalConfig.
        /// </summary>
        private ILocalConfigDao configManager;

        /// <summary>Data contracts; such dependencies have been abstracted existing concrete implementation types.</summary>
        private static IPureAccessFacade pureAccessFacade;

        /// <summary>
        /// A new Creator is made every time InitializeDependencies runs, which includes after every
        /// save.
        /// </summary>
        private Creator objectCreator;
        /// <summary>
        /// Set to true during FormClosing, after the configuration has been saved.
        /// </summary>
        public static bool _appClosing;
        private const bool _ensureInUserCacheList = true;
        public const bool DoEverywhere = true;

        /// <summary>
        /// Its value is written into status slot 1 when the form loads.
        /// </summary>
        public static long _toolStripStatusLabelReqThCount;
        /// <summary>
        /// Created in FrmMain_Load with the configured input port. It is closed through a
        /// null-conditional call at closing, so a form closed before the load finished does not
        /// fail on it.
        /// </summary>
        private thBasicInputTCP _localSrvTCP;
        /// <summary>
        /// Set only as the last step of a successful load. An exception earlier in FrmMain_Load
        /// leaves it false.
        /// </summary>
        public static bool _formLoadComplete;
        /// <summary>
        /// The order of steps matters. PanrServForm is set first, so static code that reaches the
        /// form finds this instance. The delegates are bound before InitializeDependencies.
        /// InitializeForm runs last because it reads the configManager that InitializeDependencies
        /// creates.
        /// </summary>
        public FrmMain()
        {
            // AddToAccessPointCache is static and calls GetAccessPoint and UpdateStatLine through
            // this property, so it must point at the live form.
            PanrServForm = this;
            InitializeComponent();

            this.GetAllDoors = new DoGetAccessPointsDelegate(GetAllAccessPoints);
            this.GetDoor = new DoGetDoorDelegate(GetAccessPointById);
            this.GetUsers = new DoGetUsersDelegate(GetAllUsers);
            this.GetUsersWithImages = new DoGetUsersWithImagesDelegate(GetUsersAndImages);
            this.GetUser = new DoGetUserDelegate(GetUserByUserId);
            this.GetUserImages = new DoGetUserImagesDelegate(GetUserAndImages);
            this.Admit = new DoAdmitDelegate(SendAdmitCommand);
            this.Unlock = new DoUnlockDelegate(SendUnlockCommand);
            this.Lockdown = new DoLockdownDelegate(SendLockDownCommand);
            this.GetTenant = new GetTenantDelegate(GetCurrentTenant);
            this.SetNormal = new DoSetNormalDelegate(SendSetNormalCommand);
            this.FindDoorIdFromName = new FindDoorIdFromNameDelegate(GetAccessPointByName);
            this.SetStatusLabel = new SetStatusLabelDelegate(SetStatus);
            this.SetCheckBoxTzGridDaylightSavingsDeletegate = new TimeZoneGridDaylightSavingsDeletegate(set_checkBoxTZGrid_DaylightSavings);
            UpdateStatusLine = new UpdateStatLineDelegate(UpdateStatLine);
            this.UpdateStatus = new UpdateStatusDelegate(this.UpdateCurrentStatus);
            this.UpdateStatusSplit = new UpdateStatSplitDelegate(this.UpdateStatSplit);
            this.SaveConfiguration = new SaveConfigurationDelegate(this.SaveCurrentConfiguration);
            this.PATestGetUsersDlgt = new PATestGetUsersDelegate(this.PaTestGetUsers);
            PATestGetUsersDlgt = new PATestGetUsersDelegate(PaTestGetUsers);
            // After the delegates: the cloud library logs through them while it is built.
            InitializeDependencies();
            // If InitializeDependencies failed, configManager is null here, and InitializeForm
            // shows a message box and returns without loading any settings.
            InitializeForm();
        }

        /// <summary>
        /// Replaced by a new TcpClientThreadClass each time TcpClientThreadFunction runs.
        /// </summary>
        private static PaSrvrConn.TcpClientThreadClass _myThreadClassObject;

        public const int _UpdateStatMESSAGEBOX = -100;

        /// <summary>
        /// Asks the Creator for the local config DAO and the facade. The facade is static, so every
        /// FrmMain shares it. On an exception, the fields not yet assigned keep their previous
        /// values (null on the first call), the error is logged and shown as a status line, and the
        /// exception is not rethrown. Construction therefore always continues.
        /// </summary>
        private void InitializeDependencies()
        {
            try
            {
                this.objectCreator = new Creator();

                this.configManager = this.objectCreator.Create<ILocalConfigDao>();
                pureAccessFacade = this.objectCreator.Create<IPureAccessFacade>();
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex.Message, ex);

                UpdateStatLine(2, "Error initializing dependencies: " + ex.Message);
            }
        }

        /// <summary>
        /// TcpClientThreadFunction reads ipAddress and port from this field, so it has to be
        /// assigned before that thread function starts.
        /// </summary>
        private static TcpClientThreadParameters _tcpClientThreadParameters;        //TcpClientThreadParameters
        
        public static int _comboBxLogCtrl_SelectedIndex;

        /// <summary>
        /// File name the timezone grid is loaded from when the form loads.
        /// </summary>
        private const string _JsonTimezoneFilename = "timezone.json";
        public static FrmMain PanrServForm { get; set; }

        private readonly object _LockGetAccessPts = new object(); //  used to prevent re-entrancy by 2 threads
        private readonly object _LockGetDoor = new object();
        private readonly object _LockGetUsers = new object();
        private readonly object _LockGetUsersWithImages = new object();
        private readonly object _LockGetUser = new object();
        private readonly object _LockGetUserImages = new object();
        private readonly object _LockAdmit = new object();
        private readonly object _LockUnlock = new object();
        private readonly object _LockLockdown = new object();
        private readonly object _LockSetnormal = new object();
        private readonly object _LockTextBoxLogFile = new object();

        List<AccessPoint> _getAccesspoints;


        /// <summary>If this value is not true, do NOT bother with DAO.</summary>
        private bool _pureAccessDao_OK = true;

        public static bool _checkBoxShowPADetail_Checked = false;

        private static bool _CB_txtPAUrl_TextChanged;

        /// <summary>
        /// Scans the whole cache under _AccessPtListLock without stopping at the first hit, so when
        /// two entries share a name, the last one wins. For example, with two entries named
        /// "Front", the second is returned. If nothing matches, the result is a placeholder
        /// AccessPt with null fields and Id 0, never null.
        /// </summary>
        public static AccessPt GetAccessPointFromName(string name)
        {
            AccessPt accessPt = new AccessPt(null, null, null, null, false, null, 0L, "");
            lock (_AccessPtListLock)
            {
                foreach (AccessPt ap in AccessPtList)
                {
                    if (ap.Name == name)
                    {
                        accessPt = ap;
                    }
                }
            }
            return accessPt;
        }


        /// <summary>
        /// Maps the flag onto the lookup mode. true gives ifNotFoundLookup, which searches the
        /// cache first and fetches only on a miss. false gives alwaysLookup, which skips the cache
        /// and always fetches. The AccessPt result is discarded.
        /// </summary>
        public static string AddToAccessPointCache(long id, bool ifNotFoundLookup, bool ifStillNotFoundReturnIdString)
        {
            AcPtList acPt = (ifNotFoundLookup ? AcPtList.ifNotFoundLookup : AcPtList.alwaysLookup);
            return AddToAccessPointCache(id, acPt, ifStillNotFoundReturnIdString, out _);
        }
        /// <summary>
        /// Runs entirely under _AccessPtListLock, so the remote GetAccessPoint call holds the lock
        /// while it runs, and other cache readers wait. With neverLookup, only the cache is
        /// searched. With alwaysLookup, a fetched point is appended even if its id is already
        /// cached. accessPt is assigned on every return path.
        /// </summary>
        public static string AddToAccessPointCache(long id, AcPtList acPtList, bool ifStillNotFoundReturnIdString, out AccessPt accessPt)
        {            
            lock (_AccessPtListLock)
            {
                if (acPtList != AcPtList.alwaysLookup)          // caller is willing to search existing cache first
                {
                    foreach (AccessPt ap in AccessPtList)
                    {
                        if (ap.Id == id)
                        {
                            accessPt = ap;
                            return ap.Name;
                        }
                    }
                }
                //--------->  we did not return out of the function yet, so now do a GetAccesspoint() - unless neverLookup is set
                if (acPtList != AcPtList.neverLookup)
                {
                    // Goes through the static form instance, so the constructor must have set
                    // PanrServForm before any cache lookup.
                    AccessPoint gotAccessPoint = PanrServForm.GetAccessPoint(id);
                    if (gotAccessPoint != null)  // we did something
                    {
                        // Null text fields are stored as the literal string "null". The cached
                        // entry always has printable values, even though the method returns
                        // gotAccessPoint.Name itself, which may be null.
                        accessPt = new AccessPt(gotAccessPoint.DeviceType.ToString(), gotAccessPoint.MacAddress ?? "null", gotAccessPoint.OpenStatus ?? "null", gotAccessPoint.LockStatus ?? "null", gotAccessPoint.IsConnected, gotAccessPoint.Name ?? "null", gotAccessPoint.Id, "");
                        AccessPtList.Add(accessPt);
                        // Status index 2 is the same one this form uses for its other error and
                        // info lines.
                        PanrServForm.UpdateStatLine(2, $"{id}/{gotAccessPoint.Name ?? "null"} ADDED to AccessPtCache.");
                        return gotAccessPoint.Name;
                    }
                }
                
                //  fell through, no function return at this point - return empty object type and just the idString or null as requested
                accessPt = new AccessPt();
                return ifStillNotFoundReturnIdString ? id.ToString() : string.Empty;
            }
        }

        private bool _needToSaveConfigOnce = true;
        public bool _UpdateStatSplitShowSplitChar = true;
        public const int _cbDisregardMsg_1OpenStatus = 1;
        public const int _cbDisregardMsg_2onConnectedStatus = 2;
        public const int _cbDisregardMsg_3BOTH = 3;
        public static bool DaylightSavings = false;
        public static int _UpdtStatLineAy_addAt;

        /// <summary>
        /// Controls that the designer's InitializeComponent creates and lays out. The constructor
        /// calls it before anything in this form touches them.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private TabControl tabControl1;
        private TabPage tabPageLog;
        private TabPage tabPageConfig;
        private Panel panel3Output;
        private Label label9;
        private TextBox textBoxOutputIPAddr;
        private Label label10;
        private Label label12;
        private TextBox textBoxOutputPort;
        private Panel panel2Input;
        private Label label5;
        private TextBox textBoxInputPort;
        private Panel panel1PA;
        private CheckBox checkBoxAutoLogin;
        private Label label1;
        private Button buttonPureAccessLogin;
        private Label label2;
        private Label label3;
        private Label label4;
        private TextBox txtPureAccessUsername;
        private TextBox txtPureAccessPassword;
        private TextBox textBoxConfigNotes;
        private TabPage tabPageAbout;
        private TrackBar trackBarPurgeLog;
        private Button buttonViewLog;
        private CheckBox checkBoxLogToFile;
        private Button buttonPurgeLog;
        public TextBox textBoxLog;
        private Button buttonSaveSettings;
        private ComboBox comboBxLogCtrl;
        private CheckBox checkBoxShowPAPass;
        private TabPage tpTestPureAccess;
        private Label label7;
        private Button btnGetTenant;
        private TextBox txtPureAccessOutput;
        private Button buttonPATestGetUsers;
        private GroupBox groupBoxAddedPATests;
        private Button buttonPATestGetUser;
        private Button buttonTestGetAccesspoint;
        private Button buttonTestGetAccesspoints;
        private ToolTip toolTip1;
        private Button buttonTestSetnormal;
        private Button buttonTestLockdown;
        private Button buttonTestUnlock;
        private Button buttonTestAdmit;
        private Button buttonStartSrvrConnectionOutput;
        private Label label13;
        private TextBox textBoxInputPass;
        private Label label8;
        private TextBox textBoxInputUser;
        private CheckBox checkBoxShowBasicPass;
        private CheckBox checkBoxShowPADetail;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel toolStripStatusLabelReqThCount;
        private ToolStripStatusLabel toolStripStatusLabelWSNotificationsState;
        private PictureBox pictureBox1;
        private ToolStripStatusLabel toolStripStatusLabelDivider1;
        private Label labelAssemblyVersion;
        private TextBox textBoxInputImgPath;
        private Button buttonSetImgPath;
        private GroupBox groupBox4;
        private TextBox textBoxSrvcLogDays;
        private CheckBox checkBoxRunAsAService;
        private Label labelSrvcLogDays;
        private TextBox textBoxSrvcStartDelay;
        private Label label54;
        private GroupBox groupBoxSaveButtonAcm;
        private Label label40;
        public CheckBox checkBoxShowConnectStatus;
        private ComboBox comboBoxLogTStamp;
        private Label label11;
        public CheckBox checkBoxHideMinimizedAcm;
        private Button buttonPureAccessUrl_InBrowser;
        private CheckBox checkBox1;
        private TextBox textBox1;
        private Label label14;
        private Label label6;
        private ComboBox comboBoxTxtPureAccessUrlCOPY;
        private ComboBox comboBoxDisregardMsg;
        private TextBox textBoxLockXSecondsAfterAdmit;
        private Label label16;
        private Label label15;
        private Panel panel1;
        private TabPage tbTestAlarms;
        private Button buttonTestAlarmsSendMsg;
        private Label label18;
        private ComboBox comboBoxTestAlarmsDoors;
        private Button buttonTestAlarmsFillComboBox;
        private Label label17;
        private ComboBox comboBoxTestAlarmsAlarms;
        private CheckBox checkBoxPureAccessUrlStripPort;
        private Label labelAssemblyCopyright;
        private CheckBox checkBoxShowReqBaseURL;
        private CheckBox checkBoxQuickUsersLogin;
        private Button buttonWsStartStop;
        private Button buttonSendLockDn;
        private CheckBox checkBoxBasicInFaster;
        private CheckBox checkBoxWsExtraLog;
        private TabPage tabPageTimezoneMap;
        private DataGridView dataGridViewTimezoneMap;
        private Button buttonTZGrid_Init;
        private CheckBox checkBoxTZGrid_InclWindowsTZInfo;
        private Button buttonTZGrid_AddOffsets;
        private TextBox textBoxTZGrid_ExportJsonFilename;
        private Button buttonTZGrid_ExportToJson;
        private Button buttonTZGrid_wJsonExport;
        private Label labelTZGrid_status;
        private Label label20;
        private Label label21;
        private CheckBox checkBoxTZGrid_DaylightSavings;
        private DataGridViewTextBoxColumn ColumnIsonId;
        private DataGridViewTextBoxColumn ColumnIsonLabel;
        private DataGridViewTextBoxColumn ColumnTZoneIdx;
        private DataGridViewTextBoxColumn ColumnTZoneLabel;
        private DataGridViewTextBoxColumn ColumnMatched;
        private DataGridViewTextBoxColumn ColumnIsonOffsetStandardT;
        private DataGridViewTextBoxColumn ColumnIsonOffsetSavingsT;
        private ComboBox comboBoxLogMaxBytes;
        private CheckBox checkBoxOutputSysDate;
        /// <summary>
        /// Holds the PureAccess server URL. It is filled from PAUrl at startup and saved trimmed by
        /// SaveCurrentConfiguration.
        /// </summary>
        private TextBox pureAccessUrlText;
		#endregion
        #region REGION_GUI_initializations-and-functions

        /// <summary>
        /// Copies the stored settings into the form, into thBasicInput's static credentials and
        /// image path, and into TcpClientThreadClass's static connection fields. It then writes the
        /// form's values back into LocalConfig, so a later save persists them in the form's own
        /// format. Any parse exception stops the remaining steps and is logged only. In that case
        /// Program._srvrLogDaysReady is not set.
        /// </summary>
        private void InitializeForm()
        {
            if ((configManager == null) || (configManager.LocalConfig == null))
            {
                MessageBox.Show("Configuration failed to initialize");
                return;
            }
           
            try
            {
                //check
                if ((configManager == null))
                { return; }
                if (configManager.LocalConfig == null)
                { return; }
                // PureAccess Server Connection & SUPPORT
                this.txtPureAccessUsername_Text = _txtPureAccessUsername_Text_WAS = configManager.LocalConfig.PAUsername;
                this.comboBoxLogMaxBytes_Text = ensure_LogMaxBytes_txt(configManager.LocalConfig.LogMaxBytes);
                this.txtPureAccessPassword_Text = _txtPureAccessPassword_Text_WAS = configManager.LocalConfig.PAPassword;
                this.textBoxLockXSecondsAfterAdmit_Text = configManager.LocalConfig.LockXSecondsAfterAdmit;
                // Runs the Leave handler directly with null arguments so the loaded seconds value
                // is processed at once, the same way as when the user leaves the box.
                textBoxLockXSecondsAfterAdmit_Leave(null, null);    // the seconds the delayed NORMAL RESET waits
                // bool.Parse accepts only "true" or "false" in any case. Any other text, including
                // null, throws and skips every later assignment in this block.
                this.checkBoxPureAccessUrlStripPort.Checked = _checkBoxPureAccessUrlStripPort = bool.Parse(configManager.LocalConfig.UrlStripPort);
                this.checkBoxBasicInFaster.Checked = _checkBoxBasicInFasterBool = bool.Parse(configManager.LocalConfig.BasicInFasterBool);

                // 47-45  Pure Access Server Input
                this.textBoxInputPort_Text = configManager.LocalConfig.InputPort;
                this.textBoxInputUser_Text = thBasicInput._InputUser = configManager.LocalConfig.InputUser;
                this.textBoxInputPass_Text = thBasicInput._InputPass = configManager.LocalConfig.InputPass;
                this.textBoxInputImgPath_Text = thBasicInput._InputImgPath = configManager.LocalConfig.InputImgPath;

                // 35; 33-31 Output Data
                this.textBoxOutputIPAddr_Text = configManager.LocalConfig.OutputIP;
                this.textBoxOutputPort_Text = configManager.LocalConfig.OutputPort;

                // 21: Log / Status
                this.textBoxSrvcLogDays_Text = configManager.LocalConfig.SrvcLogDays;
                this.textBoxTZGrid_ExportJsonFilename_Text = configManager.LocalConfig.TimezoneFile;
                this.checkBoxLogToFile_Checked = bool.Parse(configManager.LocalConfig.LogToFile);
                // LogLevel falls back to 0 when it does not parse. LogTStamp on the next line uses
                // int.Parse, so bad text there throws and ends the method early.
                this.comboBxLogCtrl_SelectedIndex       = int.TryParse(configManager.LocalConfig.LogLevel, out int result) ? result : 0;
                this.comboBoxLogTStamp_SelectedIndex    = int.Parse(    configManager.LocalConfig.LogTStamp);

                // Tenant and User Id
                PaSrvrConn.TcpClientThreadClass._tenantId = configManager.LocalConfig.TenantId;
                // Passes UserId through StringToInt32TrimAtCharIfFound with ',' and back to a
                // string. The value written back to the config below is this converted text, not
                // the raw stored text.
                PaSrvrConn.TcpClientThreadClass._userId = StringToInt32TrimAtCharIfFound(configManager.LocalConfig.UserId, ',').ToString();
                PaSrvrConn.TcpClientThreadClass._websocketsUrl = GetWebSocketsUrl(configManager.LocalConfig.PAUrl, "/websocket/secure", _checkBoxPureAccessUrlStripPort);
                PaSrvrConn.TcpClientThreadClass._username = configManager.LocalConfig.PAUsername;
                PaSrvrConn.TcpClientThreadClass._password = configManager.LocalConfig.PAPassword;
                PaSrvrConn.TcpClientThreadClass._host = configManager.LocalConfig.PAUrl;

                // Pure Access Server Url
                this.pureAccessUrlText.Text = (configManager.LocalConfig.PAUrl);

                //update all variables - force SAVE  // updgrade version run/install file will now have this configuration file
                configManager.LocalConfig.PAUsername                                                                     = txtPureAccessUsername_Text;
                configManager.LocalConfig.LogMaxBytes = comboBoxLogMaxBytes_Text;
                configManager.LocalConfig.PAPassword = txtPureAccessPassword_Text;
                configManager.LocalConfig.LockXSecondsAfterAdmit = textBoxLockXSecondsAfterAdmit_Text;
                configManager.LocalConfig.UrlStripPort                                                                   = _checkBoxPureAccessUrlStripPort.ToString();
                configManager.LocalConfig.BasicInFasterBool = _checkBoxBasicInFasterBool.ToString();
                configManager.LocalConfig.InputPort                                                                      = textBoxInputPort_Text;
                configManager.LocalConfig.InputUser                              = thBasicInput._InputUser               = textBoxInputUser_Text;
                configManager.LocalConfig.InputPass                              = thBasicInput._InputPass               = textBoxInputPass_Text;
                configManager.LocalConfig.InputImgPath                           = thBasicInput._InputImgPath            = textBoxInputImgPath_Text;
                configManager.LocalConfig.OutputIP                                                                       = textBoxOutputIPAddr_Text;
                configManager.LocalConfig.OutputPort                                                                     = textBoxOutputPort_Text;
                configManager.LocalConfig.SrvcLogDays                                                                    = textBoxSrvcLogDays_Text;
                configManager.LocalConfig.TimezoneFile                                                                   = textBoxTZGrid_ExportJsonFilename_Text;
                configManager.LocalConfig.LogToFile                                                                      = checkBoxLogToFile_Checked.ToString();
                // Reads through the static PanrServForm, which the constructor set to this same
                // instance.
                configManager.LocalConfig.LogLevel                                                                       = FrmMain.PanrServForm.comboBxLogCtrl_SelectedIndex.ToString();
                configManager.LocalConfig.LogTStamp                                                                      = comboBoxLogTStamp_SelectedIndex.ToString();
                configManager.LocalConfig.TenantId                                                                       = PaSrvrConn.TcpClientThreadClass._tenantId;
                configManager.LocalConfig.UserId                                                                         = PaSrvrConn.TcpClientThreadClass._userId;
                configManager.LocalConfig.PAUrl                                      = this.pureAccessUrlText.Text;

                // Reached only if every assignment above succeeded.
                Program._srvrLogDaysReady = true;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex.Message, ex);
            }
        }

        private static string GetWebSocketsUrl(string httpUrl, string appendString, bool stripPort)
        {
            if (httpUrl.ToLower().StartsWith("https"))
            {
                httpUrl = httpUrl.Replace(httpUrl.Substring(0, 5), "wss");
            }
            else if (httpUrl.ToLower().StartsWith("http"))
            {
                httpUrl = httpUrl.Replace(httpUrl.Substring(0, 4), "ws");
            }

            if (appendString != null)
            {
                if (!appendString.StartsWith("/"))
                {
                    appendString = "/" + appendString;
                }

                string[] ips = httpUrl.Split(':');
                if (ips.Length > 2)
                {
                    httpUrl = ips[0] + ":" + ips[1] + ( stripPort ? "" :  (":" + ips[2]));
                }

                // The check lowercases only the URL, so it matches only when appendString is
                // itself lowercase, as at the one call above.
                if (!httpUrl.ToLower().Contains(appendString))
                {
                    httpUrl += appendString;
                }
            }

            return httpUrl;
        }

        /// <summary>
        /// Applies the saved size and position only when both values of a pair parse and fit the
        /// primary screen. Width and height must be above 10 and no larger than the screen. X may
        /// run from -5 to width-5, and Y from 0 to height-5. On a 1920x1080 screen, X=1915 is
        /// accepted and X=1916 is ignored, leaving the default location.
        /// </summary>
        private void PositionAppFromConfigFile()
        {
            Int32 wAy = Screen.PrimaryScreen.Bounds.Width, hAy = Screen.PrimaryScreen.Bounds.Height;
            if (Int32.TryParse(configManager.LocalConfig.AppWidth, out Int32 aW) && Int32.TryParse(configManager.LocalConfig.AppHeight, out Int32 aH))
            {
                if (aW > 10 && aW <= wAy && aH > 10 && aH <= hAy)
                {
                    Size app = new Size(aW, aH);
                    Size = app;
                }
            }
            if (Int32.TryParse(configManager.LocalConfig.AppX, out Int32 x) && Int32.TryParse(configManager.LocalConfig.AppY, out Int32 y))
            {
                if (x >= -5 && x <= wAy - 5 && y >= 0 && y <= hAy - 5)
                {
                    Point app = new Point(x, y);
                    Location = app;
                }
            }
        }

        /// <summary>
        /// Lets the PATestGetUsersDlgt delegate run the Get Users test button's handler. It passes
        /// null sender and args, so that handler must not use them.
        /// </summary>
        private void PaTestGetUsers()
        {
            buttonPATestGetUsers_Click(null, null);
        }

        
        /// <summary>
        /// Returns at once when doIt is false. Copying, saving and re-creating the dependencies sit
        /// in three separate try blocks, so a failure in one step still lets the later steps run.
        /// Text values are trimmed. The current window size and location are stored as well.
        /// </summary>
        private void SaveCurrentConfiguration(bool doIt)
        {
            if (!doIt) { return; }
            try
            {
                // PureAccess Server Connection & SUPPORT
                configManager.LocalConfig.LogMaxBytes                                                       = comboBoxLogMaxBytes_Text.Trim();
                configManager.LocalConfig.PAUsername                                                        = txtPureAccessUsername_Text.Trim();
                configManager.LocalConfig.PAPassword                                                        = txtPureAccessPassword_Text.Trim();
                configManager.LocalConfig.LockXSecondsAfterAdmit = textBoxLockXSecondsAfterAdmit_Text;
                configManager.LocalConfig.UrlStripPort                                                      = _checkBoxPureAccessUrlStripPort.ToString();
                configManager.LocalConfig.BasicInFasterBool = _checkBoxBasicInFasterBool.ToString();
                configManager.LocalConfig.PAUrl                                                             = pureAccessUrlText.Text.Trim();

            
                // 47-45  Pure Access Server Input
                configManager.LocalConfig.InputPort                                                         = textBoxInputPort_Text.Trim();
                configManager.LocalConfig.InputUser                                                         = textBoxInputUser_Text.Trim();
                configManager.LocalConfig.InputPass                                                         = textBoxInputPass_Text.Trim();
                configManager.LocalConfig.InputImgPath                                                      = textBoxInputImgPath_Text.Trim();

                // 35; 33-31 Output Data
                configManager.LocalConfig.OutputIP                                                          = textBoxOutputIPAddr_Text.Trim();
                configManager.LocalConfig.OutputPort                                                        = textBoxOutputPort_Text.Trim();

                // 21:
                configManager.LocalConfig.SrvcLogDays                                                       = textBoxSrvcLogDays_Text.Trim();
                configManager.LocalConfig.TimezoneFile                                                      = textBoxTZGrid_ExportJsonFilename_Text.Trim();
                configManager.LocalConfig.LogToFile                                                         = checkBoxLogToFile_Checked.ToString();
                configManager.LocalConfig.LogLevel                                                          = comboBxLogCtrl_SelectedIndex.ToString();
                configManager.LocalConfig.LogTStamp                                                         = comboBoxLogTStamp_SelectedIndex.ToString();

                // Tenant and User Id
                configManager.LocalConfig.TenantId                                                          = PaSrvrConn.TcpClientThreadClass._tenantId;
                configManager.LocalConfig.UserId                                                            = PaSrvrConn.TcpClientThreadClass._userId;

                //App width/height
                configManager.LocalConfig.AppWidth                                                          = this.Size.Width.ToString();
                configManager.LocalConfig.AppHeight                                                         = this.Size.Height.ToString();
                
                //App X/Y
                configManager.LocalConfig.AppX                                                              = this.Location.X.ToString();
                configManager.LocalConfig.AppY                                                              = this.Location.Y.ToString();
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex.Message, ex);
                UPDTStatLineAyADD(2, System.DateTime.Now, $"Save Configuration Exception: {ex.Message}");
            }
            // Persists through the DAO. A failure is logged and queued as a status line, and does
            // not stop the dependency rebuild.
            try { configManager.SaveLocalConfig(); }
            catch (Exception ex) 
            {
                LogUtil.Error(ex.Message, ex);
                UPDTStatLineAyADD(2, System.DateTime.Now, $"SaveConfig(SaveLConfig) Exception: {ex.Message}");
            }
            // Replaces configManager and the shared static pureAccessFacade with new objects from
            // a new Creator.
            try { InitializeDependencies(); }
            catch (Exception ex)
            {
                LogUtil.Error(ex.Message, ex);
                UPDTStatLineAyADD(2, System.DateTime.Now, $"SaveConfig(InitDependencies) Exception: {ex.Message}");
            }
        }

        /// <summary>
        /// Runs in this order: the daylight-saving flag from the local clock, the timezone grid
        /// from timezone.json, control states and labels, the input listener, the window bounds,
        /// then the TCP client. The timezone load sits outside the try, so an exception from it is
        /// not caught here.
        /// </summary>
        public void FrmMain_Load(object sender, EventArgs e)
        {
            // The checkbox is set from whether the current local time falls in daylight saving
            // time.
            set_checkBoxTZGrid_DaylightSavings(TimeZoneInfo.Local.IsDaylightSavingTime(DateTime.Now));

            const bool loadFromJsonFile = true;
            const bool loadFromMainMemory = false;

            UpdateStatLine(2, "IMPORTANT: When this application starts, Timezone configuration is Always either 'timezone.json' or the 'internal default'." );
            FillGridTimezoneMapFromJsonFile(_JsonTimezoneFilename, loadFromJsonFile, loadFromMainMemory);

            try
            {
                // The auto-login box and the start/stop caption follow the websocket run flag, so
                // true shows "STOP".
                this.checkBoxAutoLogin_Checked = PaSrvrConn.TcpClientThreadClass._allowWebsocketToRun;
                this.buttonWsStartStop.Text = this.checkBoxAutoLogin_Checked ? "STOP" : "START";
                this.checkBoxShowReqBaseURL.Checked = _checkBoxShowReqBaseURL;
                this.comboBoxDisregardMsg.SelectedIndex = _cbDisregardMsg_SelectedIdx;
                this.comboBoxTestAlarmsAlarms.SelectedIndex = 0;

                // If there is no entry assembly, the null-conditional gives "Version " with no
                // number.
                this.labelAssemblyVersion.Text = string.Format("Version {0}", Assembly.GetEntryAssembly()?.GetName().Version);
                
                // gets copyright in Project=>Properities=>Assembly Info=> [Assembly Copyright]
                object[] copyrightAttributes = typeof(FrmMain).Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), true);
                this.labelAssemblyCopyright.Text = copyrightAttributes.Length > 0 ? ((AssemblyCopyrightAttribute)copyrightAttributes[0]).Copyright : "Copyright © 2017 MELRAVIA Pure IP Access Control";

                // SupportLabels
                _toolStripStatusLabelReqThCount_Label = toolStripStatusLabelReqThCount.Text;
                _toolStripStatusLabelWSNotificationsState_Label = toolStripStatusLabelWSNotificationsState.Text;
                SetStatus(1, _toolStripStatusLabelReqThCount.ToString());
                SetStatus(2, "Off");

                // Initialize Local/This PC out-bound aka PureAccess client receiver_connection_thread (HTTP server listening thread)
                if (!int.TryParse(this.textBoxInputPort_Text, out int port) || (port < 1)) { port = 1235; }
                _localSrvTCP = new thBasicInputTCP(this, port);
                // The listener's thread logs at once, and under Mono its Invoke runs on that thread while the form
                // is still loading: this line takes the log box's lock as every other writer does.
                lock (_LockTextBoxLog) { this.AddToTextBoxLog($"Listening for client to connect on port({port}). View Console for test output.{Environment.NewLine}"); }

				// change Size and position from text/local config....
                PositionAppFromConfigFile();

                //  initialize TCP Client: async background thread / websocket client communications with PureAccess Server
                if (StartTcpClient()) {
                    this.buttonStartSrvrConnectionOutput.Enabled = false;
                }

                _formLoadComplete = true;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex.Message, ex);       
            }
        }

        /// <summary>
        /// Thread entry point for the TCP client. It makes a new TcpClientThreadClass, stores it in
        /// the static field, and runs it with the host and port from _tcpClientThreadParameters.
        /// </summary>
        private static void TcpClientThreadFunction()
        {
            _myThreadClassObject = new TcpClientThreadClass();
            string theIp = _tcpClientThreadParameters.ipAddress;
            int theport = _tcpClientThreadParameters.port;

            _myThreadClassObject.RunThread(theIp, theport);


        }
        #endregion
        #region REGION_GUI_gui_events

        /// <summary>
        /// Saves only when the window is in Normal state, so minimized or maximized bounds are not
        /// stored as the restore size and position. It then clears the listener's run flag before
        /// closing the listener and aborting its threads. Everything is wrapped in a catch that
        /// only logs, so the form still closes.
        /// </summary>
        public void FrmMain_FormClosing(object sender, FormClosingEventArgs e)
        {   try {

                // Save Config data
                if (this.WindowState == FormWindowState.Normal)
                {    try { SaveCurrentConfiguration(true); }
                     catch (Exception ex) { LogUtil.Error(ex.Message, ex);         }
                }  _appClosing = true;

                // Cleared before Close so the listener's loops see the stop request.
                thBasicInputTCP.ThBasicThreadIsRunning = false;

                try
                {
                    _localSrvTCP?.Close();
                }
                catch (Exception ex) { MessageBox.Show("FormClosing exception: " + ex.Message); }

                _WSock_tcpClientThread?.Abort();

                //Abort all Tasks from thBasicInputTCP -
                for (int idx = 0; (thBasicInputTCP._listening_threadAvaiableAy != null) && (idx < thBasicInputTCP._listening_threadAvaiableAy.Length); idx++)
                {
                    if (!thBasicInputTCP._listening_threadAvaiableAy[idx])
                    {
                        thBasicInputTCP._listening_threadAy[idx].Abort();
                        thBasicInputTCP._listening_threadAvaiableAy[idx] = true;
                    }
                }
                thBasicInputTCP._IPv6MainThread?.Abort();
            }
            catch (Exception ex) { LogUtil.Error(ex.Message, ex); }
          }

        #endregion
        #region REGION_GUI_buttons and_checkBox_actions
        /// <summary>
        /// Unlike closing, this saves whatever the window state, and it also rebuilds the
        /// dependencies.
        /// </summary>
        private void buttonSaveSettings_Click(object sender, EventArgs e) { SaveCurrentConfiguration(true); }
        #endregion
    }
}
