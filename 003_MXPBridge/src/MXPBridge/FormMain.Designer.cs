namespace MXPBridge
{
    public partial class FormMain
    {
        #region Windows Form Designer generated code
        /// <summary>
        /// Creates the window: the tab pages and their controls, the status strips, the tray icon
        /// and its menu, the timers, and wires every handler to its control.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.timerEnableStartButton = new System.Windows.Forms.Timer(this.components);
            this.timerToNullAThread = new System.Windows.Forms.Timer(this.components);
            this.timerStartSrvcChannel = new System.Windows.Forms.Timer(this.components);
            this.timerlSchedMsg = new System.Windows.Forms.Timer(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.restoreToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.nIconMXPB = new System.Windows.Forms.NotifyIcon(this.components);
            this.nIconMELRAVIA = new System.Windows.Forms.NotifyIcon(this.components);
            this.tabControlMain = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tabPageAppCtrlMELRAVIA = new System.Windows.Forms.TabPage();
            this.tabPageACM = new System.Windows.Forms.TabPage();
            this.tabPageDeviceMap = new System.Windows.Forms.TabPage();
            this.tabPageSerial2Milestone = new System.Windows.Forms.TabPage();
            this.tabPageAppCtrlDMP = new System.Windows.Forms.TabPage();
            this.tabPageAlarmRem = new System.Windows.Forms.TabPage();
            this.tabPageAlarmCnfg = new System.Windows.Forms.TabPage();
            this.tabPageTests = new System.Windows.Forms.TabPage();
            this.tabPageAbout = new System.Windows.Forms.TabPage();
            this.buttonStart = new System.Windows.Forms.Button();
            this.buttonStop = new System.Windows.Forms.Button();
            this.buttonZKPause = new System.Windows.Forms.Button();
            this.comboBoxEncoder = new System.Windows.Forms.ComboBox();
            this.checkBoxLogToFile = new System.Windows.Forms.CheckBox();
            this.buttonViewLog = new System.Windows.Forms.Button();
            this.textBoxLog = new System.Windows.Forms.TextBox();
            this.buttonPurgeLog = new System.Windows.Forms.Button();
            this.trackBarPurgeLog = new System.Windows.Forms.TrackBar();
            this.labelFontLink = new System.Windows.Forms.Label();
            this.groupBoxLocalListen = new System.Windows.Forms.GroupBox();
            this.panelListenForSC = new System.Windows.Forms.Panel();
            this.labelLocalPort = new System.Windows.Forms.Label();
            this.textBoxListenerPortSC = new System.Windows.Forms.TextBox();
            this.checkBoxListenIPv6SC = new System.Windows.Forms.CheckBox();
            this.label8 = new System.Windows.Forms.Label();
            this.comboBoxLocalReader = new System.Windows.Forms.ComboBox();
            this.panelListenForDrSys = new System.Windows.Forms.Panel();
            this.label30 = new System.Windows.Forms.Label();
            this.textBoxListenerIPBrdg = new System.Windows.Forms.TextBox();
            this.label31 = new System.Windows.Forms.Label();
            this.textBoxListenerPortBrdg = new System.Windows.Forms.TextBox();
            this.checkBoxListenIPv6DrSys = new System.Windows.Forms.CheckBox();
            this.label32 = new System.Windows.Forms.Label();
            this.textBoxListenerIPDrSys = new System.Windows.Forms.TextBox();
            this.label33 = new System.Windows.Forms.Label();
            this.textBoxListenerPortDrSys = new System.Windows.Forms.TextBox();
            this.label34 = new System.Windows.Forms.Label();
            this.textBoxListenerAcctDrSys = new System.Windows.Forms.TextBox();
            this.groupBoxRecipient = new System.Windows.Forms.GroupBox();
            this.labelRecipRemoteHost = new System.Windows.Forms.Label();
            this.textBoxRecipientHost = new System.Windows.Forms.TextBox();
            this.labelRecipRemotePort = new System.Windows.Forms.Label();
            this.textBoxRecipientPort = new System.Windows.Forms.TextBox();
            this.checkBoxBasicAuthentication = new System.Windows.Forms.CheckBox();
            this.label21 = new System.Windows.Forms.Label();
            this.textBoxRecipientUser = new System.Windows.Forms.TextBox();
            this.label22 = new System.Windows.Forms.Label();
            this.textBoxRecipientPass = new System.Windows.Forms.TextBox();
            this.checkBoxRecipientDisconectNotInUse = new System.Windows.Forms.CheckBox();
            this.comboBoxDMP_commands = new System.Windows.Forms.ComboBox();
            this.checkBoxAckBakwrd = new System.Windows.Forms.CheckBox();
            this.checkBoxB4 = new System.Windows.Forms.CheckBox();
            this.labelPCLogs = new System.Windows.Forms.Label();
            this.checkBoxPCLogB = new System.Windows.Forms.CheckBox();
            this.checkBoxPCLogC = new System.Windows.Forms.CheckBox();
            this.checkBoxPCLogE = new System.Windows.Forms.CheckBox();
            this.checkBoxPCLogN = new System.Windows.Forms.CheckBox();
            this.groupBoxMilesEvents = new System.Windows.Forms.GroupBox();
            this.radioButtonGenAlarm = new System.Windows.Forms.RadioButton();
            this.radioButtonGenEvent = new System.Windows.Forms.RadioButton();
            this.radioButtonGenSmart = new System.Windows.Forms.RadioButton();
            this.radioButtonGenPassThrw = new System.Windows.Forms.RadioButton();
            this.label13 = new System.Windows.Forms.Label();
            this.textBoxAlarmKeywords = new System.Windows.Forms.TextBox();
            this.checkBoxAlwaysEvent = new System.Windows.Forms.CheckBox();
            this.label14 = new System.Windows.Forms.Label();
            this.checkBoxMatrixOnAlarm = new System.Windows.Forms.CheckBox();
            this.checkBoxMatrixOnEvent = new System.Windows.Forms.CheckBox();
            this.label20 = new System.Windows.Forms.Label();
            this.checkBoxUserCtrlOnAlarm = new System.Windows.Forms.CheckBox();
            this.checkBoxUserCtrlOnEvent = new System.Windows.Forms.CheckBox();
            this.groupBoxSaveButton = new System.Windows.Forms.GroupBox();
            this.buttonSettingsSave = new System.Windows.Forms.Button();
            this.buttonSettingsDefaults = new System.Windows.Forms.Button();
            this.buttonSettingsUndo = new System.Windows.Forms.Button();
            this.checkBoxDebug = new System.Windows.Forms.CheckBox();
            this.mxShareAnalyt = new mxSharedSettings();
            this.groupBoxPhHome = new System.Windows.Forms.GroupBox();
            this.label26 = new System.Windows.Forms.Label();
            this.textBoxPhHomeSecondsTillAlarm = new System.Windows.Forms.TextBox();
            this.labelPhHomeState = new System.Windows.Forms.Label();
            this.groupBoxLocalListenACM = new System.Windows.Forms.GroupBox();
            this.label35 = new System.Windows.Forms.Label();
            this.textBoxListenerPortSC_ACM = new System.Windows.Forms.TextBox();
            this.checkBoxListenIPv6ACM = new System.Windows.Forms.CheckBox();
            this.groupBoxListenMELRAVIA = new System.Windows.Forms.GroupBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label37 = new System.Windows.Forms.Label();
            this.textBoxListenerPortMELRAVIA_ACM = new System.Windows.Forms.TextBox();
            this.checkBoxListenIPv6MELRAVIA_ACM = new System.Windows.Forms.CheckBox();
            this.label39 = new System.Windows.Forms.Label();
            this.groupBoxRecipientACM = new System.Windows.Forms.GroupBox();
            this.label43 = new System.Windows.Forms.Label();
            this.textBoxRecipientHostACM = new System.Windows.Forms.TextBox();
            this.label44 = new System.Windows.Forms.Label();
            this.textBoxRecipientPortACM = new System.Windows.Forms.TextBox();
            this.label45 = new System.Windows.Forms.Label();
            this.textBoxRecipientUserACM = new System.Windows.Forms.TextBox();
            this.label46 = new System.Windows.Forms.Label();
            this.textBoxRecipientPassACM = new System.Windows.Forms.TextBox();
            this.checkBoxShowPassw = new System.Windows.Forms.CheckBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label38 = new System.Windows.Forms.Label();
            this.textBoxExpectedAddr_ACM = new System.Windows.Forms.TextBox();
            this.label49 = new System.Windows.Forms.Label();
            this.textBoxImagePathACM = new System.Windows.Forms.TextBox();
            this.label53 = new System.Windows.Forms.Label();
            this.textBoxUserDeepLink = new System.Windows.Forms.TextBox();
            this.label55 = new System.Windows.Forms.Label();
            this.textBoxSystemNameSmartCli = new System.Windows.Forms.TextBox();
            this.label52 = new System.Windows.Forms.Label();
            this.textBoxUpdtDoorsFreq = new System.Windows.Forms.TextBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.checkBoxUpdtDoorStatAfterAdmit = new System.Windows.Forms.CheckBox();
            this.checkBoxUpdtDoorStatNonPureAccess = new System.Windows.Forms.CheckBox();
            this.checkBoxACMIgnoreReqUsers = new System.Windows.Forms.CheckBox();
            this.checkBoxReqUsersQuick = new System.Windows.Forms.CheckBox();
            this.checkBoxIgnoreREX = new System.Windows.Forms.CheckBox();
            this.checkBoxNewDoorsCode = new System.Windows.Forms.CheckBox();
            this.groupBoxSaveButtonAcm = new System.Windows.Forms.GroupBox();
            this.checkBoxAutoStartAcm = new System.Windows.Forms.CheckBox();
            this.checkBoxDebugAcm = new System.Windows.Forms.CheckBox();
            this.checkBoxHideMinimizedAcm = new System.Windows.Forms.CheckBox();
            this.label42 = new System.Windows.Forms.Label();
            this.comboBoxLogCtrlAcm = new System.Windows.Forms.ComboBox();
            this.label36 = new System.Windows.Forms.Label();
            this.comboBoxLogTStampAcm = new System.Windows.Forms.ComboBox();
            this.label40 = new System.Windows.Forms.Label();
            this.textBoxLogMaxBytes = new System.Windows.Forms.TextBox();
            this.checkBoxShowConnectStatus = new System.Windows.Forms.CheckBox();
            this.label48 = new System.Windows.Forms.Label();
            this.comboBoxAppModeAcm = new System.Windows.Forms.ComboBox();
            this.label47 = new System.Windows.Forms.Label();
            this.buttonSettingsSaveAcm = new System.Windows.Forms.Button();
            this.buttonSettingsDefaultsAcm = new System.Windows.Forms.Button();
            this.buttonSettingsUndoAcm = new System.Windows.Forms.Button();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.checkBoxRunAsAService = new System.Windows.Forms.CheckBox();
            this.label54 = new System.Windows.Forms.Label();
            this.textBoxSrvcStartDelay = new System.Windows.Forms.TextBox();
            this.labelSrvcLogDays = new System.Windows.Forms.Label();
            this.textBoxSrvcLogDays = new System.Windows.Forms.TextBox();
            this.groupBoxPluginSleep = new System.Windows.Forms.GroupBox();
            this.textBoxPluginSleep = new System.Windows.Forms.TextBox();
            this.buttonPluginSleepUse = new System.Windows.Forms.Button();
            this.labelPluginSleep = new System.Windows.Forms.Label();
            this.buttonReqUsers = new System.Windows.Forms.Button();
            this.buttonReqUsersAbort = new System.Windows.Forms.Button();
            this.buttonReqDoors = new System.Windows.Forms.Button();
            this.buttonTestUnlock = new System.Windows.Forms.Button();
            this.buttonTestLock = new System.Windows.Forms.Button();
            this.buttonToggleTest1 = new System.Windows.Forms.Button();
            this.label51 = new System.Windows.Forms.Label();
            this.comboBoxSendUserIDAsTest = new System.Windows.Forms.ComboBox();
            this.label41 = new System.Windows.Forms.Label();
            this.comboBoxTest_ForcedOpen = new System.Windows.Forms.ComboBox();
            this.checkBoxAllLockDnTemp = new System.Windows.Forms.CheckBox();
            this.comboBoxAllLockDnTemp = new System.Windows.Forms.ComboBox();
            this.buttonTestMsgFromFile = new System.Windows.Forms.Button();
            this.checkBoxTestMsgToFile = new System.Windows.Forms.CheckBox();
            this.buttonDoorWcfSrvcStop = new System.Windows.Forms.Button();
            this.textBoxACM_specs = new System.Windows.Forms.TextBox();
            this._mxpbListGridDevMap = new mxpbListGrid();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.buttonRefreshMilestoneCams = new System.Windows.Forms.Button();
            this.progressBarRefreshMCams = new System.Windows.Forms.ProgressBar();
            this.checkBoxMatchByCamGuid = new System.Windows.Forms.CheckBox();
            this.checkBoxClearCustomDevNames = new System.Windows.Forms.CheckBox();
            this.checkBoxDMRefreshOnStart = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBoxListenAnalyMode = new System.Windows.Forms.ComboBox();
            this.labelSchedMsg = new System.Windows.Forms.Label();
            this.mxShareSerial = new mxSharedSettings();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.checkBoxZKSource = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.textBoxZKAddr = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.textBoxZKPollFreq = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.textBoxZKCommand = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.textBoxZKUser = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.textBoxZKPass = new System.Windows.Forms.TextBox();
            this.panelConfigOptionsLikeSmCli = new System.Windows.Forms.Panel();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.label15 = new System.Windows.Forms.Label();
            this.textBoxMXPBHost = new System.Windows.Forms.TextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.textBoxMXPBPort = new System.Windows.Forms.TextBox();
            this.label17 = new System.Windows.Forms.Label();
            this.buttonConfigReadIn = new System.Windows.Forms.Button();
            this.buttonConfigSave = new System.Windows.Forms.Button();
            this.buttonFormatConfig = new System.Windows.Forms.Button();
            this.checkBoxSaveChangesOnExit = new System.Windows.Forms.CheckBox();
            this.groupBoxConfigCams = new System.Windows.Forms.GroupBox();
            this.label18 = new System.Windows.Forms.Label();
            this.listBoxCamsAvailable = new System.Windows.Forms.ListBox();
            this.buttonActivate = new System.Windows.Forms.Button();
            this.buttonDeActivate = new System.Windows.Forms.Button();
            this.checkBoxMulti = new System.Windows.Forms.CheckBox();
            this.label19 = new System.Windows.Forms.Label();
            this.listBoxCamsActive = new System.Windows.Forms.ListBox();
            this.groupBoxConfigDevices = new System.Windows.Forms.GroupBox();
            this.textBoxDeviceToAdd = new System.Windows.Forms.TextBox();
            this.buttonDeviceAdd = new System.Windows.Forms.Button();
            this.buttonDevSample = new System.Windows.Forms.Button();
            this.buttonDevCopy = new System.Windows.Forms.Button();
            this.buttonDeviceRemove = new System.Windows.Forms.Button();
            this.listBoxDeviceNames = new System.Windows.Forms.ListBox();
            this.checkBoxAdmit = new System.Windows.Forms.CheckBox();
            this.checkBoxOpen = new System.Windows.Forms.CheckBox();
            this.checkBoxClose = new System.Windows.Forms.CheckBox();
            this.checkBoxNormal = new System.Windows.Forms.CheckBox();
            this.splitContainerAlarmRem1 = new System.Windows.Forms.SplitContainer();
            this.buttonAVRefresh = new System.Windows.Forms.Button();
            this.buttonInprogress = new System.Windows.Forms.Button();
            this.buttonCompleted = new System.Windows.Forms.Button();
            this.buttonRenew = new System.Windows.Forms.Button();
            this.dataGridViewAlarm = new System.Windows.Forms.DataGridView();
            this.splitContainerAlarmRem2 = new System.Windows.Forms.SplitContainer();
            this.groupBoxHistory = new System.Windows.Forms.GroupBox();
            this.buttonGetAlarmHistory = new System.Windows.Forms.Button();
            this.checkBoxAutoHistory = new System.Windows.Forms.CheckBox();
            this.dataGridViewHistory = new System.Windows.Forms.DataGridView();
            this.groupBoxTimers = new System.Windows.Forms.GroupBox();
            this.comboBoxEmailTimers = new System.Windows.Forms.ComboBox();
            this.buttonSendSelected = new System.Windows.Forms.Button();
            this.dataGridViewUsers = new System.Windows.Forms.DataGridView();
            this.buttonSettingsSave2 = new System.Windows.Forms.Button();
            this.groupBoxEmail = new System.Windows.Forms.GroupBox();
            this.label23 = new System.Windows.Forms.Label();
            this.textBoxEmailSrvr = new System.Windows.Forms.TextBox();
            this.label24 = new System.Windows.Forms.Label();
            this.textBoxEmailPort = new System.Windows.Forms.TextBox();
            this.checkBoxEmailSSL = new System.Windows.Forms.CheckBox();
            this.label25 = new System.Windows.Forms.Label();
            this.textBoxEmailFrom = new System.Windows.Forms.TextBox();
            this.label28 = new System.Windows.Forms.Label();
            this.textBoxEmailSubject = new System.Windows.Forms.TextBox();
            this.label29 = new System.Windows.Forms.Label();
            this.textBoxEmailUser = new System.Windows.Forms.TextBox();
            this.label27 = new System.Windows.Forms.Label();
            this.textBoxEmailPass = new System.Windows.Forms.TextBox();
            this.buttonTestEmail = new System.Windows.Forms.Button();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.buttonTestsDisconnect85 = new System.Windows.Forms.Button();
            this.buttonTestsDisconnect86 = new System.Windows.Forms.Button();
            this.buttonTestsDisconnect85and86 = new System.Windows.Forms.Button();
            this.panelHideMipEvntGen = new System.Windows.Forms.Panel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label11 = new System.Windows.Forms.Label();
            this.comboBoxMipItemName = new System.Windows.Forms.ComboBox();
            this.buttonMipFillItems = new System.Windows.Forms.Button();
            this._buttonMipSelectItem = new System.Windows.Forms.Button();
            this._labelEvent = new System.Windows.Forms.Label();
            this._textBoxEventName = new System.Windows.Forms.TextBox();
            this._labelEventType = new System.Windows.Forms.Label();
            this._textBoxEventType = new System.Windows.Forms.TextBox();
            this._labelMessage = new System.Windows.Forms.Label();
            this._textBoxMessage = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.pictureBoxSample = new System.Windows.Forms.PictureBox();
            this.buttonMipImgSelect = new System.Windows.Forms.Button();
            this.buttonMipSendEvent = new System.Windows.Forms.Button();
            this.buttonMipSendAlarm = new System.Windows.Forms.Button();
            this.panelHideAlarmViewer = new System.Windows.Forms.Panel();
            this.buttonClose = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.panelHideZKBrowser = new System.Windows.Forms.Panel();
            this.panelAbout = new System.Windows.Forms.Panel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panelAboutLogo1 = new System.Windows.Forms.Panel();
            this.pictureBoxAboutLogo1MX = new System.Windows.Forms.PictureBox();
            this.labelAboutTitle = new System.Windows.Forms.Label();
            this.labelAboutAppVersion = new System.Windows.Forms.Label();
            this.labelAboutText = new System.Windows.Forms.Label();
            this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
            this.linkLabelElroTorSite = new System.Windows.Forms.LinkLabel();
            this.labelElroTorEmail = new System.Windows.Forms.Label();
            this.linkLabelElroTorEmail = new System.Windows.Forms.LinkLabel();
            this.label1 = new System.Windows.Forms.Label();
            this.linkLabelLicenseView = new System.Windows.Forms.LinkLabel();
            this.label3 = new System.Windows.Forms.Label();
            this.pictureBoxAboutLogo2ApTch = new System.Windows.Forms.PictureBox();
            this.pictureBoxAboutLogo3Qntm = new System.Windows.Forms.PictureBox();
            this.pictureBoxAboutLogo1Ison = new System.Windows.Forms.PictureBox();
            this.pictureBox2DeletableControl = new System.Windows.Forms.PictureBox();
            this.flowStatusStripAcm = new System.Windows.Forms.FlowLayoutPanel();
            this.labelSBarMilestoneSubSys = new System.Windows.Forms.Label();
            this.pictureBoxStatC88 = new System.Windows.Forms.PictureBox();
            this.pictureBoxStatC89 = new System.Windows.Forms.PictureBox();
            this.labelStatMX = new System.Windows.Forms.Label();
            this.label50 = new System.Windows.Forms.Label();
            this.labelSBarExtSysName = new System.Windows.Forms.Label();
            this.pictureBoxMelraviaRemote = new System.Windows.Forms.PictureBox();
            this.pictureBoxMelraviaListener = new System.Windows.Forms.PictureBox();
            this.labelSBarSrvcChannel = new System.Windows.Forms.Label();
            this.labelStatWcf = new System.Windows.Forms.Label();
            this.statusStripAnalytics = new System.Windows.Forms.StatusStrip();
            this.toolStripLabelMilestone = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripLabelSep = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabelMyMsg = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripLabelAnalytics = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel2 = new System.Windows.Forms.ToolStripStatusLabel();
            this.contextMenuStrip1.SuspendLayout();
            this.tabControlMain.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPageAppCtrlMELRAVIA.SuspendLayout();
            this.tabPageACM.SuspendLayout();
            this.tabPageDeviceMap.SuspendLayout();
            this.tabPageSerial2Milestone.SuspendLayout();
            this.tabPageAppCtrlDMP.SuspendLayout();
            this.tabPageAlarmRem.SuspendLayout();
            this.tabPageAlarmCnfg.SuspendLayout();
            this.tabPageTests.SuspendLayout();
            this.tabPageAbout.SuspendLayout();
            this.groupBoxLocalListen.SuspendLayout();
            this.panelListenForSC.SuspendLayout();
            this.panelListenForDrSys.SuspendLayout();
            this.groupBoxRecipient.SuspendLayout();
            this.groupBoxMilesEvents.SuspendLayout();
            this.groupBoxSaveButton.SuspendLayout();
            this.groupBoxPhHome.SuspendLayout();
            this.groupBoxLocalListenACM.SuspendLayout();
            this.groupBoxListenMELRAVIA.SuspendLayout();
            this.panel1.SuspendLayout();
            this.groupBoxRecipientACM.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.panel2.SuspendLayout();
            this.groupBoxSaveButtonAcm.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBoxPluginSleep.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.panelConfigOptionsLikeSmCli.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.groupBoxConfigCams.SuspendLayout();
            this.groupBoxConfigDevices.SuspendLayout();
            this.splitContainerAlarmRem1.Panel1.SuspendLayout();
            this.splitContainerAlarmRem1.Panel2.SuspendLayout();
            this.splitContainerAlarmRem1.SuspendLayout();
            this.splitContainerAlarmRem2.Panel1.SuspendLayout();
            this.splitContainerAlarmRem2.Panel2.SuspendLayout();
            this.splitContainerAlarmRem2.SuspendLayout();
            this.groupBoxHistory.SuspendLayout();
            this.groupBoxTimers.SuspendLayout();
            this.groupBoxEmail.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.panelHideMipEvntGen.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.panelHideAlarmViewer.SuspendLayout();
            this.panelHideZKBrowser.SuspendLayout();
            this.panelAbout.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.panelAboutLogo1.SuspendLayout();
            this.flowLayoutPanel2.SuspendLayout();
            this.flowStatusStripAcm.SuspendLayout();
            this.statusStripAnalytics.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarPurgeLog)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerAlarmRem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewAlarm)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerAlarmRem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewHistory)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewUsers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSample)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxAboutLogo1MX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxAboutLogo2ApTch)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxAboutLogo3Qntm)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxAboutLogo1Ison)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2DeletableControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxStatC88)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxStatC89)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMelraviaRemote)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMelraviaListener)).BeginInit();
            this.SuspendLayout();
            // 
            // toolTip1
            // 
            // 
            // timerEnableStartButton
            // 
            this.timerEnableStartButton.Interval = 5000;
            this.timerEnableStartButton.Tick += new System.EventHandler(this.timerEnableStartButton_Tick);
            // 
            // timerToNullAThread
            // 
            this.timerToNullAThread.Interval = 1000;
            // 
            // timerStartSrvcChannel
            // 
            this.timerStartSrvcChannel.Interval = 10000;
            this.timerStartSrvcChannel.Tick += new System.EventHandler(this.timerStartSrvcChannel_Tick);
            // 
            // timerlSchedMsg
            // 
            this.timerlSchedMsg.Interval = 4000;
            this.timerlSchedMsg.Tick += new System.EventHandler(this.timerlSchedMsg_Tick);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.restoreToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(161, 48);
            // 
            // restoreToolStripMenuItem
            // 
            this.restoreToolStripMenuItem.Enabled = false;
            this.restoreToolStripMenuItem.Name = "restoreToolStripMenuItem";
            this.restoreToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.restoreToolStripMenuItem.Text = "Restore MXPBridge";
            this.restoreToolStripMenuItem.Click += new System.EventHandler(this.restoreToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // nIconMXPB
            // 
            this.nIconMXPB.ContextMenuStrip = this.contextMenuStrip1;
            this.nIconMXPB.Icon = ((System.Drawing.Icon)(resources.GetObject("nIconMXPB.Icon")));
            this.nIconMXPB.Text = "MXPBridge";
            // 
            // nIconMELRAVIA
            // 
            this.nIconMELRAVIA.ContextMenuStrip = this.contextMenuStrip1;
            this.nIconMELRAVIA.Icon = ((System.Drawing.Icon)(resources.GetObject("nIconMELRAVIA.Icon")));
            this.nIconMELRAVIA.Text = "MELRAVIA IM-ACX";
            // 
            // tabControlMain
            // 
            this.tabControlMain.Controls.Add(this.tabPage1);
            this.tabControlMain.Controls.Add(this.tabPageAppCtrlMELRAVIA);
            this.tabControlMain.Controls.Add(this.tabPageACM);
            this.tabControlMain.Controls.Add(this.tabPageDeviceMap);
            this.tabControlMain.Controls.Add(this.tabPageSerial2Milestone);
            this.tabControlMain.Controls.Add(this.tabPageAppCtrlDMP);
            this.tabControlMain.Controls.Add(this.tabPageAlarmRem);
            this.tabControlMain.Controls.Add(this.tabPageAlarmCnfg);
            this.tabControlMain.Controls.Add(this.tabPageTests);
            this.tabControlMain.Controls.Add(this.tabPageAbout);
            this.tabControlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlMain.ShowToolTips = true;
            this.tabControlMain.Location = new System.Drawing.Point(0, 0);
            this.tabControlMain.Name = "tabControlMain";
            this.tabControlMain.Size = new System.Drawing.Size(470, 458);
            this.tabControlMain.TabIndex = 0;
            this.tabControlMain.SelectedIndexChanged += new System.EventHandler(this.tabControlMain_SelectedIndexChanged);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.buttonStart);
            this.tabPage1.Controls.Add(this.buttonStop);
            this.tabPage1.Controls.Add(this.buttonZKPause);
            this.tabPage1.Controls.Add(this.comboBoxEncoder);
            this.tabPage1.Controls.Add(this.checkBoxLogToFile);
            this.tabPage1.Controls.Add(this.buttonViewLog);
            this.tabPage1.Controls.Add(this.textBoxLog);
            this.tabPage1.Controls.Add(this.buttonPurgeLog);
            this.tabPage1.Controls.Add(this.trackBarPurgeLog);
            this.tabPage1.Controls.Add(this.labelFontLink);
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Size = new System.Drawing.Size(462, 432);
            this.tabPage1.TabIndex = 1;
            this.tabPage1.Text = "Status Log";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // tabPageAppCtrlMELRAVIA
            // 
            this.tabPageAppCtrlMELRAVIA.Controls.Add(this.groupBoxLocalListen);
            this.tabPageAppCtrlMELRAVIA.Controls.Add(this.groupBoxRecipient);
            this.tabPageAppCtrlMELRAVIA.Controls.Add(this.groupBoxMilesEvents);
            this.tabPageAppCtrlMELRAVIA.Controls.Add(this.groupBoxSaveButton);
            this.tabPageAppCtrlMELRAVIA.Controls.Add(this.mxShareAnalyt);
            this.tabPageAppCtrlMELRAVIA.Controls.Add(this.groupBoxPhHome);
            this.tabPageAppCtrlMELRAVIA.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageAppCtrlMELRAVIA.AutoScroll = true;
            this.tabPageAppCtrlMELRAVIA.Location = new System.Drawing.Point(4, 22);
            this.tabPageAppCtrlMELRAVIA.Name = "tabPageAppCtrlMELRAVIA";
            this.tabPageAppCtrlMELRAVIA.Size = new System.Drawing.Size(462, 432);
            this.tabPageAppCtrlMELRAVIA.TabIndex = 2;
            this.tabPageAppCtrlMELRAVIA.Text = "Smart-Client to MELRAVIA";
            this.tabPageAppCtrlMELRAVIA.UseVisualStyleBackColor = true;
            // 
            // tabPageACM
            // 
            this.tabPageACM.Controls.Add(this.groupBoxLocalListenACM);
            this.tabPageACM.Controls.Add(this.groupBoxListenMELRAVIA);
            this.tabPageACM.Controls.Add(this.groupBoxRecipientACM);
            this.tabPageACM.Controls.Add(this.groupBox3);
            this.tabPageACM.Controls.Add(this.panel2);
            this.tabPageACM.Controls.Add(this.groupBoxSaveButtonAcm);
            this.tabPageACM.Controls.Add(this.groupBox4);
            this.tabPageACM.Controls.Add(this.groupBoxPluginSleep);
            this.tabPageACM.Controls.Add(this.buttonReqUsers);
            this.tabPageACM.Controls.Add(this.buttonReqUsersAbort);
            this.tabPageACM.Controls.Add(this.buttonReqDoors);
            this.tabPageACM.Controls.Add(this.buttonTestUnlock);
            this.tabPageACM.Controls.Add(this.buttonTestLock);
            this.tabPageACM.Controls.Add(this.buttonToggleTest1);
            this.tabPageACM.Controls.Add(this.label51);
            this.tabPageACM.Controls.Add(this.comboBoxSendUserIDAsTest);
            this.tabPageACM.Controls.Add(this.label41);
            this.tabPageACM.Controls.Add(this.comboBoxTest_ForcedOpen);
            this.tabPageACM.Controls.Add(this.checkBoxAllLockDnTemp);
            this.tabPageACM.Controls.Add(this.comboBoxAllLockDnTemp);
            this.tabPageACM.Controls.Add(this.buttonTestMsgFromFile);
            this.tabPageACM.Controls.Add(this.checkBoxTestMsgToFile);
            this.tabPageACM.Controls.Add(this.buttonDoorWcfSrvcStop);
            this.tabPageACM.Controls.Add(this.textBoxACM_specs);
            this.tabPageACM.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageACM.AutoScroll = true;
            this.tabPageACM.Location = new System.Drawing.Point(4, 22);
            this.tabPageACM.Name = "tabPageACM";
            this.tabPageACM.Size = new System.Drawing.Size(462, 432);
            this.tabPageACM.TabIndex = 3;
            this.tabPageACM.Text = "MELRAVIA to Milestone ACM";
            this.tabPageACM.UseVisualStyleBackColor = true;
            // 
            // tabPageDeviceMap
            // 
            this.tabPageDeviceMap.Controls.Add(this._mxpbListGridDevMap);
            this.tabPageDeviceMap.Controls.Add(this.groupBox5);
            this.tabPageDeviceMap.Controls.Add(this.labelSchedMsg);
            this.tabPageDeviceMap.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageDeviceMap.AutoScroll = true;
            this.tabPageDeviceMap.Location = new System.Drawing.Point(4, 22);
            this.tabPageDeviceMap.Name = "tabPageDeviceMap";
            this.tabPageDeviceMap.Size = new System.Drawing.Size(462, 432);
            this.tabPageDeviceMap.TabIndex = 4;
            this.tabPageDeviceMap.Text = "Device Mapping";
            this.tabPageDeviceMap.UseVisualStyleBackColor = true;
            // 
            // tabPageSerial2Milestone
            // 
            this.tabPageSerial2Milestone.Controls.Add(this.mxShareSerial);
            this.tabPageSerial2Milestone.Controls.Add(this.groupBox1);
            this.tabPageSerial2Milestone.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageSerial2Milestone.AutoScroll = true;
            this.tabPageSerial2Milestone.Location = new System.Drawing.Point(4, 22);
            this.tabPageSerial2Milestone.Name = "tabPageSerial2Milestone";
            this.tabPageSerial2Milestone.Size = new System.Drawing.Size(462, 432);
            this.tabPageSerial2Milestone.TabIndex = 5;
            this.tabPageSerial2Milestone.Text = "Serial to Milestone";
            this.tabPageSerial2Milestone.UseVisualStyleBackColor = true;
            // 
            // tabPageAppCtrlDMP
            // 
            this.tabPageAppCtrlDMP.Controls.Add(this.panelConfigOptionsLikeSmCli);
            this.tabPageAppCtrlDMP.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageAppCtrlDMP.AutoScroll = true;
            this.tabPageAppCtrlDMP.Location = new System.Drawing.Point(4, 22);
            this.tabPageAppCtrlDMP.Name = "tabPageAppCtrlDMP";
            this.tabPageAppCtrlDMP.Size = new System.Drawing.Size(462, 432);
            this.tabPageAppCtrlDMP.TabIndex = 6;
            this.tabPageAppCtrlDMP.Text = "Smart-Client Side Panel";
            this.tabPageAppCtrlDMP.UseVisualStyleBackColor = true;
            // 
            // tabPageAlarmRem
            // 
            this.tabPageAlarmRem.Controls.Add(this.splitContainerAlarmRem1);
            this.tabPageAlarmRem.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageAlarmRem.Location = new System.Drawing.Point(4, 22);
            this.tabPageAlarmRem.Name = "tabPageAlarmRem";
            this.tabPageAlarmRem.Size = new System.Drawing.Size(462, 432);
            this.tabPageAlarmRem.TabIndex = 7;
            this.tabPageAlarmRem.Text = "Alarm Reminders";
            this.tabPageAlarmRem.UseVisualStyleBackColor = true;
            // 
            // tabPageAlarmCnfg
            // 
            this.tabPageAlarmCnfg.Controls.Add(this.dataGridViewUsers);
            this.tabPageAlarmCnfg.Controls.Add(this.buttonSettingsSave2);
            this.tabPageAlarmCnfg.Controls.Add(this.groupBoxEmail);
            this.tabPageAlarmCnfg.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageAlarmCnfg.AutoScroll = true;
            this.tabPageAlarmCnfg.Location = new System.Drawing.Point(4, 22);
            this.tabPageAlarmCnfg.Name = "tabPageAlarmCnfg";
            this.tabPageAlarmCnfg.Size = new System.Drawing.Size(462, 432);
            this.tabPageAlarmCnfg.TabIndex = 8;
            this.tabPageAlarmCnfg.Text = "Alarm Users && E-mail";
            this.tabPageAlarmCnfg.UseVisualStyleBackColor = true;
            // 
            // tabPageTests
            // 
            this.tabPageTests.Controls.Add(this.groupBox7);
            this.tabPageTests.Controls.Add(this.panelHideMipEvntGen);
            this.tabPageTests.Controls.Add(this.panelHideAlarmViewer);
            this.tabPageTests.Controls.Add(this.panelHideZKBrowser);
            this.tabPageTests.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageTests.AutoScroll = true;
            this.tabPageTests.Location = new System.Drawing.Point(4, 22);
            this.tabPageTests.Name = "tabPageTests";
            this.tabPageTests.Size = new System.Drawing.Size(462, 432);
            this.tabPageTests.TabIndex = 9;
            this.tabPageTests.Text = "Tests";
            this.tabPageTests.UseVisualStyleBackColor = true;
            // 
            // tabPageAbout
            // 
            this.tabPageAbout.Controls.Add(this.panelAbout);
            this.tabPageAbout.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageAbout.Location = new System.Drawing.Point(4, 22);
            this.tabPageAbout.Name = "tabPageAbout";
            this.tabPageAbout.Size = new System.Drawing.Size(462, 432);
            this.tabPageAbout.TabIndex = 10;
            this.tabPageAbout.Text = "About";
            this.tabPageAbout.UseVisualStyleBackColor = true;
            // 
            // buttonStart
            // 
            this.buttonStart.Location = new System.Drawing.Point(6, 6);
            this.buttonStart.Name = "buttonStart";
            this.buttonStart.Size = new System.Drawing.Size(75, 23);
            this.buttonStart.TabIndex = 11;
            this.buttonStart.Text = "Start";
            this.buttonStart.UseVisualStyleBackColor = true;
            this.buttonStart.Click += new System.EventHandler(this.buttonStart_Click);
            // 
            // buttonStop
            // 
            this.buttonStop.Enabled = false;
            this.buttonStop.Location = new System.Drawing.Point(87, 6);
            this.buttonStop.Name = "buttonStop";
            this.buttonStop.Size = new System.Drawing.Size(75, 23);
            this.buttonStop.TabIndex = 12;
            this.buttonStop.Text = "Stop";
            this.buttonStop.UseVisualStyleBackColor = true;
            this.buttonStop.Click += new System.EventHandler(this.buttonStop_Click);
            // 
            // buttonZKPause
            // 
            this.buttonZKPause.Visible = false;
            this.buttonZKPause.Location = new System.Drawing.Point(168, 6);
            this.buttonZKPause.Name = "buttonZKPause";
            this.buttonZKPause.Size = new System.Drawing.Size(75, 23);
            this.buttonZKPause.TabIndex = 13;
            this.buttonZKPause.Text = "Pause";
            this.buttonZKPause.UseVisualStyleBackColor = true;
            this.buttonZKPause.Click += new System.EventHandler(this.buttonZKPause_Click);
            // 
            // comboBoxEncoder
            // 
            this.comboBoxEncoder.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxEncoder.Location = new System.Drawing.Point(249, 7);
            this.comboBoxEncoder.Name = "comboBoxEncoder";
            this.comboBoxEncoder.Size = new System.Drawing.Size(110, 21);
            this.comboBoxEncoder.TabIndex = 14;
            this.comboBoxEncoder.SelectedIndexChanged += new System.EventHandler(this.comboBoxEncoder_SelectedIndexChanged);
            // 
            // checkBoxLogToFile
            // 
            this.checkBoxLogToFile.AutoSize = true;
            this.checkBoxLogToFile.Location = new System.Drawing.Point(370, 9);
            this.checkBoxLogToFile.Name = "checkBoxLogToFile";
            this.checkBoxLogToFile.TabIndex = 15;
            this.checkBoxLogToFile.Text = "Log to file";
            this.checkBoxLogToFile.UseVisualStyleBackColor = true;
            this.checkBoxLogToFile.CheckedChanged += new System.EventHandler(this.checkBoxLogToFile_CheckedChanged);
            // 
            // buttonViewLog
            // 
            this.buttonViewLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonViewLog.Location = new System.Drawing.Point(385, 406);
            this.buttonViewLog.Name = "buttonViewLog";
            this.buttonViewLog.Size = new System.Drawing.Size(70, 23);
            this.buttonViewLog.TabIndex = 16;
            this.buttonViewLog.Text = "View Log";
            this.buttonViewLog.UseVisualStyleBackColor = true;
            this.buttonViewLog.Click += new System.EventHandler(this.buttonViewLog_Click);
            // 
            // textBoxLog
            // 
            this.textBoxLog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxLog.Multiline = true;
            this.textBoxLog.ReadOnly = true;
            this.textBoxLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxLog.MaxLength = 32767;
            this.textBoxLog.Location = new System.Drawing.Point(6, 35);
            this.textBoxLog.Name = "textBoxLog";
            this.textBoxLog.Size = new System.Drawing.Size(450, 364);
            this.textBoxLog.TabIndex = 17;
            // 
            // buttonPurgeLog
            // 
            this.buttonPurgeLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonPurgeLog.Location = new System.Drawing.Point(6, 406);
            this.buttonPurgeLog.Name = "buttonPurgeLog";
            this.buttonPurgeLog.Size = new System.Drawing.Size(75, 23);
            this.buttonPurgeLog.TabIndex = 18;
            this.buttonPurgeLog.Text = "Purge Log";
            this.buttonPurgeLog.UseVisualStyleBackColor = true;
            this.buttonPurgeLog.Click += new System.EventHandler(this.buttonPurgeLog_Click);
            // 
            // trackBarPurgeLog
            // 
            this.trackBarPurgeLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.trackBarPurgeLog.Maximum = 10;
            this.trackBarPurgeLog.Value = 5;
            this.toolTip1.SetToolTip(this.trackBarPurgeLog, "Part of the log to purge");
            this.trackBarPurgeLog.Location = new System.Drawing.Point(87, 404);
            this.trackBarPurgeLog.Name = "trackBarPurgeLog";
            this.trackBarPurgeLog.Size = new System.Drawing.Size(140, 45);
            this.trackBarPurgeLog.TabIndex = 19;
            // 
            // labelFontLink
            // 
            this.labelFontLink.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelFontLink.Cursor = System.Windows.Forms.Cursors.Hand;
            this.labelFontLink.ForeColor = System.Drawing.Color.Blue;
            this.labelFontLink.AutoSize = true;
            this.labelFontLink.Location = new System.Drawing.Point(235, 411);
            this.labelFontLink.Name = "labelFontLink";
            this.labelFontLink.TabIndex = 20;
            this.labelFontLink.Text = "Log font and colours...";
            this.labelFontLink.Click += new System.EventHandler(this.labelFontLink_Click);
            // 
            // groupBoxLocalListen
            // 
            this.groupBoxLocalListen.Controls.Add(this.panelListenForSC);
            this.groupBoxLocalListen.Controls.Add(this.panelListenForDrSys);
            this.groupBoxLocalListen.Location = new System.Drawing.Point(6, 6);
            this.groupBoxLocalListen.Name = "groupBoxLocalListen";
            this.groupBoxLocalListen.Size = new System.Drawing.Size(440, 70);
            this.groupBoxLocalListen.TabIndex = 21;
            this.groupBoxLocalListen.Text = "Smart-Client Localhost (Buttons)";
            // 
            // panelListenForSC
            // 
            this.panelListenForSC.Controls.Add(this.labelLocalPort);
            this.panelListenForSC.Controls.Add(this.textBoxListenerPortSC);
            this.panelListenForSC.Controls.Add(this.checkBoxListenIPv6SC);
            this.panelListenForSC.Controls.Add(this.label8);
            this.panelListenForSC.Controls.Add(this.comboBoxLocalReader);
            this.panelListenForSC.Location = new System.Drawing.Point(3, 16);
            this.panelListenForSC.Name = "panelListenForSC";
            this.panelListenForSC.Size = new System.Drawing.Size(434, 50);
            this.panelListenForSC.TabIndex = 22;
            // 
            // labelLocalPort
            // 
            this.labelLocalPort.AutoSize = true;
            this.labelLocalPort.Location = new System.Drawing.Point(6, 8);
            this.labelLocalPort.Name = "labelLocalPort";
            this.labelLocalPort.TabIndex = 23;
            this.labelLocalPort.Text = "Port:";
            // 
            // textBoxListenerPortSC
            // 
            this.textBoxListenerPortSC.Location = new System.Drawing.Point(45, 5);
            this.textBoxListenerPortSC.Name = "textBoxListenerPortSC";
            this.textBoxListenerPortSC.Size = new System.Drawing.Size(55, 20);
            this.textBoxListenerPortSC.TabIndex = 24;
            // 
            // checkBoxListenIPv6SC
            // 
            this.checkBoxListenIPv6SC.AutoSize = true;
            this.checkBoxListenIPv6SC.Location = new System.Drawing.Point(110, 7);
            this.checkBoxListenIPv6SC.Name = "checkBoxListenIPv6SC";
            this.checkBoxListenIPv6SC.TabIndex = 25;
            this.checkBoxListenIPv6SC.Text = "IPv6";
            this.checkBoxListenIPv6SC.UseVisualStyleBackColor = true;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(170, 8);
            this.label8.Name = "label8";
            this.label8.TabIndex = 26;
            this.label8.Text = "Read:";
            // 
            // comboBoxLocalReader
            // 
            this.comboBoxLocalReader.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxLocalReader.Items.AddRange(new object[] {
            "Read line (CR/LF)",
            "Read to disconnect",
            "Read characters as they arrive"});
            this.comboBoxLocalReader.Location = new System.Drawing.Point(210, 5);
            this.comboBoxLocalReader.Name = "comboBoxLocalReader";
            this.comboBoxLocalReader.Size = new System.Drawing.Size(215, 21);
            this.comboBoxLocalReader.TabIndex = 27;
            // 
            // panelListenForDrSys
            // 
            this.panelListenForDrSys.Controls.Add(this.label30);
            this.panelListenForDrSys.Controls.Add(this.textBoxListenerIPBrdg);
            this.panelListenForDrSys.Controls.Add(this.label31);
            this.panelListenForDrSys.Controls.Add(this.textBoxListenerPortBrdg);
            this.panelListenForDrSys.Controls.Add(this.checkBoxListenIPv6DrSys);
            this.panelListenForDrSys.Controls.Add(this.label32);
            this.panelListenForDrSys.Controls.Add(this.textBoxListenerIPDrSys);
            this.panelListenForDrSys.Controls.Add(this.label33);
            this.panelListenForDrSys.Controls.Add(this.textBoxListenerPortDrSys);
            this.panelListenForDrSys.Controls.Add(this.label34);
            this.panelListenForDrSys.Controls.Add(this.textBoxListenerAcctDrSys);
            this.panelListenForDrSys.Visible = false;
            this.panelListenForDrSys.Location = new System.Drawing.Point(3, 16);
            this.panelListenForDrSys.Name = "panelListenForDrSys";
            this.panelListenForDrSys.Size = new System.Drawing.Size(434, 75);
            this.panelListenForDrSys.TabIndex = 28;
            // 
            // label30
            // 
            this.label30.AutoSize = true;
            this.label30.Location = new System.Drawing.Point(6, 8);
            this.label30.Name = "label30";
            this.label30.TabIndex = 29;
            this.label30.Text = "Bridge IP:";
            // 
            // textBoxListenerIPBrdg
            // 
            this.textBoxListenerIPBrdg.Location = new System.Drawing.Point(70, 5);
            this.textBoxListenerIPBrdg.Name = "textBoxListenerIPBrdg";
            this.textBoxListenerIPBrdg.Size = new System.Drawing.Size(120, 20);
            this.textBoxListenerIPBrdg.TabIndex = 30;
            // 
            // label31
            // 
            this.label31.AutoSize = true;
            this.label31.Location = new System.Drawing.Point(200, 8);
            this.label31.Name = "label31";
            this.label31.TabIndex = 31;
            this.label31.Text = "Port:";
            // 
            // textBoxListenerPortBrdg
            // 
            this.textBoxListenerPortBrdg.Location = new System.Drawing.Point(240, 5);
            this.textBoxListenerPortBrdg.Name = "textBoxListenerPortBrdg";
            this.textBoxListenerPortBrdg.Size = new System.Drawing.Size(55, 20);
            this.textBoxListenerPortBrdg.TabIndex = 32;
            // 
            // checkBoxListenIPv6DrSys
            // 
            this.checkBoxListenIPv6DrSys.AutoSize = true;
            this.checkBoxListenIPv6DrSys.Location = new System.Drawing.Point(310, 7);
            this.checkBoxListenIPv6DrSys.Name = "checkBoxListenIPv6DrSys";
            this.checkBoxListenIPv6DrSys.TabIndex = 33;
            this.checkBoxListenIPv6DrSys.Text = "IPv6";
            this.checkBoxListenIPv6DrSys.UseVisualStyleBackColor = true;
            // 
            // label32
            // 
            this.label32.AutoSize = true;
            this.label32.Location = new System.Drawing.Point(6, 38);
            this.label32.Name = "label32";
            this.label32.TabIndex = 34;
            this.label32.Text = "Panel IP:";
            // 
            // textBoxListenerIPDrSys
            // 
            this.textBoxListenerIPDrSys.Location = new System.Drawing.Point(70, 35);
            this.textBoxListenerIPDrSys.Name = "textBoxListenerIPDrSys";
            this.textBoxListenerIPDrSys.Size = new System.Drawing.Size(120, 20);
            this.textBoxListenerIPDrSys.TabIndex = 35;
            // 
            // label33
            // 
            this.label33.AutoSize = true;
            this.label33.Location = new System.Drawing.Point(200, 38);
            this.label33.Name = "label33";
            this.label33.TabIndex = 36;
            this.label33.Text = "Port:";
            // 
            // textBoxListenerPortDrSys
            // 
            this.textBoxListenerPortDrSys.Location = new System.Drawing.Point(240, 35);
            this.textBoxListenerPortDrSys.Name = "textBoxListenerPortDrSys";
            this.textBoxListenerPortDrSys.Size = new System.Drawing.Size(55, 20);
            this.textBoxListenerPortDrSys.TabIndex = 37;
            // 
            // label34
            // 
            this.label34.AutoSize = true;
            this.label34.Location = new System.Drawing.Point(310, 38);
            this.label34.Name = "label34";
            this.label34.TabIndex = 38;
            this.label34.Text = "Account:";
            // 
            // textBoxListenerAcctDrSys
            // 
            this.textBoxListenerAcctDrSys.Location = new System.Drawing.Point(370, 35);
            this.textBoxListenerAcctDrSys.Name = "textBoxListenerAcctDrSys";
            this.textBoxListenerAcctDrSys.Size = new System.Drawing.Size(60, 20);
            this.textBoxListenerAcctDrSys.TabIndex = 39;
            // 
            // groupBoxRecipient
            // 
            this.groupBoxRecipient.Controls.Add(this.labelRecipRemoteHost);
            this.groupBoxRecipient.Controls.Add(this.textBoxRecipientHost);
            this.groupBoxRecipient.Controls.Add(this.labelRecipRemotePort);
            this.groupBoxRecipient.Controls.Add(this.textBoxRecipientPort);
            this.groupBoxRecipient.Controls.Add(this.checkBoxBasicAuthentication);
            this.groupBoxRecipient.Controls.Add(this.label21);
            this.groupBoxRecipient.Controls.Add(this.textBoxRecipientUser);
            this.groupBoxRecipient.Controls.Add(this.label22);
            this.groupBoxRecipient.Controls.Add(this.textBoxRecipientPass);
            this.groupBoxRecipient.Controls.Add(this.checkBoxRecipientDisconectNotInUse);
            this.groupBoxRecipient.Controls.Add(this.comboBoxDMP_commands);
            this.groupBoxRecipient.Controls.Add(this.checkBoxAckBakwrd);
            this.groupBoxRecipient.Controls.Add(this.checkBoxB4);
            this.groupBoxRecipient.Controls.Add(this.labelPCLogs);
            this.groupBoxRecipient.Controls.Add(this.checkBoxPCLogB);
            this.groupBoxRecipient.Controls.Add(this.checkBoxPCLogC);
            this.groupBoxRecipient.Controls.Add(this.checkBoxPCLogE);
            this.groupBoxRecipient.Controls.Add(this.checkBoxPCLogN);
            this.groupBoxRecipient.Location = new System.Drawing.Point(6, 80);
            this.groupBoxRecipient.Name = "groupBoxRecipient";
            this.groupBoxRecipient.Size = new System.Drawing.Size(440, 126);
            this.groupBoxRecipient.TabIndex = 40;
            this.groupBoxRecipient.Text = "MELRAVIA (To INRServ \"Basic Configuration\")";
            // 
            // labelRecipRemoteHost
            // 
            this.labelRecipRemoteHost.AutoSize = true;
            this.labelRecipRemoteHost.Location = new System.Drawing.Point(6, 22);
            this.labelRecipRemoteHost.Name = "labelRecipRemoteHost";
            this.labelRecipRemoteHost.TabIndex = 41;
            this.labelRecipRemoteHost.Text = "IP Address:";
            // 
            // textBoxRecipientHost
            // 
            this.textBoxRecipientHost.Location = new System.Drawing.Point(75, 19);
            this.textBoxRecipientHost.Name = "textBoxRecipientHost";
            this.textBoxRecipientHost.Size = new System.Drawing.Size(140, 20);
            this.textBoxRecipientHost.TabIndex = 42;
            this.textBoxRecipientHost.TextChanged += new System.EventHandler(this.textBoxRemoteHost_TextChanged);
            // 
            // labelRecipRemotePort
            // 
            this.labelRecipRemotePort.AutoSize = true;
            this.labelRecipRemotePort.Location = new System.Drawing.Point(225, 22);
            this.labelRecipRemotePort.Name = "labelRecipRemotePort";
            this.labelRecipRemotePort.TabIndex = 43;
            this.labelRecipRemotePort.Text = "Port:";
            // 
            // textBoxRecipientPort
            // 
            this.textBoxRecipientPort.Location = new System.Drawing.Point(260, 19);
            this.textBoxRecipientPort.Name = "textBoxRecipientPort";
            this.textBoxRecipientPort.Size = new System.Drawing.Size(55, 20);
            this.textBoxRecipientPort.TabIndex = 44;
            // 
            // checkBoxBasicAuthentication
            // 
            this.checkBoxBasicAuthentication.AutoSize = true;
            this.checkBoxBasicAuthentication.Location = new System.Drawing.Point(330, 21);
            this.checkBoxBasicAuthentication.Name = "checkBoxBasicAuthentication";
            this.checkBoxBasicAuthentication.TabIndex = 45;
            this.checkBoxBasicAuthentication.Text = "Basic authentication";
            this.checkBoxBasicAuthentication.UseVisualStyleBackColor = true;
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(6, 48);
            this.label21.Name = "label21";
            this.label21.TabIndex = 46;
            this.label21.Text = "User:";
            // 
            // textBoxRecipientUser
            // 
            this.textBoxRecipientUser.Location = new System.Drawing.Point(75, 45);
            this.textBoxRecipientUser.Name = "textBoxRecipientUser";
            this.textBoxRecipientUser.Size = new System.Drawing.Size(140, 20);
            this.textBoxRecipientUser.TabIndex = 47;
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.Location = new System.Drawing.Point(225, 48);
            this.label22.Name = "label22";
            this.label22.TabIndex = 48;
            this.label22.Text = "Password:";
            // 
            // textBoxRecipientPass
            // 
            this.textBoxRecipientPass.UseSystemPasswordChar = true;
            this.textBoxRecipientPass.Location = new System.Drawing.Point(285, 45);
            this.textBoxRecipientPass.Name = "textBoxRecipientPass";
            this.textBoxRecipientPass.Size = new System.Drawing.Size(110, 20);
            this.textBoxRecipientPass.TabIndex = 49;
            // 
            // checkBoxRecipientDisconectNotInUse
            // 
            this.checkBoxRecipientDisconectNotInUse.AutoSize = true;
            this.checkBoxRecipientDisconectNotInUse.Location = new System.Drawing.Point(6, 73);
            this.checkBoxRecipientDisconectNotInUse.Name = "checkBoxRecipientDisconectNotInUse";
            this.checkBoxRecipientDisconectNotInUse.TabIndex = 50;
            this.checkBoxRecipientDisconectNotInUse.Text = "Disconnect when not in use";
            this.checkBoxRecipientDisconectNotInUse.UseVisualStyleBackColor = true;
            // 
            // comboBoxDMP_commands
            // 
            this.comboBoxDMP_commands.Location = new System.Drawing.Point(285, 71);
            this.comboBoxDMP_commands.Name = "comboBoxDMP_commands";
            this.comboBoxDMP_commands.Size = new System.Drawing.Size(140, 21);
            this.comboBoxDMP_commands.TabIndex = 51;
            // 
            // checkBoxAckBakwrd
            // 
            this.checkBoxAckBakwrd.AutoSize = true;
            this.checkBoxAckBakwrd.Location = new System.Drawing.Point(6, 99);
            this.checkBoxAckBakwrd.Name = "checkBoxAckBakwrd";
            this.checkBoxAckBakwrd.TabIndex = 52;
            this.checkBoxAckBakwrd.Text = "Acknowledge backward";
            this.checkBoxAckBakwrd.UseVisualStyleBackColor = true;
            // 
            // checkBoxB4
            // 
            this.checkBoxB4.AutoSize = true;
            this.checkBoxB4.Location = new System.Drawing.Point(160, 99);
            this.checkBoxB4.Name = "checkBoxB4";
            this.checkBoxB4.TabIndex = 53;
            this.checkBoxB4.Text = "DMP first";
            this.checkBoxB4.UseVisualStyleBackColor = true;
            this.checkBoxB4.CheckedChanged += new System.EventHandler(this.checkBoxB4_CheckedChanged);
            // 
            // labelPCLogs
            // 
            this.labelPCLogs.Visible = false;
            this.labelPCLogs.AutoSize = true;
            this.labelPCLogs.Location = new System.Drawing.Point(6, 125);
            this.labelPCLogs.Name = "labelPCLogs";
            this.labelPCLogs.TabIndex = 54;
            this.labelPCLogs.Text = "PC-Log:";
            // 
            // checkBoxPCLogB
            // 
            this.checkBoxPCLogB.Visible = false;
            this.checkBoxPCLogB.AutoSize = true;
            this.checkBoxPCLogB.Location = new System.Drawing.Point(60, 124);
            this.checkBoxPCLogB.Name = "checkBoxPCLogB";
            this.checkBoxPCLogB.TabIndex = 55;
            this.checkBoxPCLogB.Text = "B";
            this.checkBoxPCLogB.UseVisualStyleBackColor = true;
            // 
            // checkBoxPCLogC
            // 
            this.checkBoxPCLogC.Visible = false;
            this.checkBoxPCLogC.AutoSize = true;
            this.checkBoxPCLogC.Location = new System.Drawing.Point(100, 124);
            this.checkBoxPCLogC.Name = "checkBoxPCLogC";
            this.checkBoxPCLogC.TabIndex = 56;
            this.checkBoxPCLogC.Text = "C";
            this.checkBoxPCLogC.UseVisualStyleBackColor = true;
            // 
            // checkBoxPCLogE
            // 
            this.checkBoxPCLogE.Visible = false;
            this.checkBoxPCLogE.AutoSize = true;
            this.checkBoxPCLogE.Location = new System.Drawing.Point(140, 124);
            this.checkBoxPCLogE.Name = "checkBoxPCLogE";
            this.checkBoxPCLogE.TabIndex = 57;
            this.checkBoxPCLogE.Text = "E";
            this.checkBoxPCLogE.UseVisualStyleBackColor = true;
            // 
            // checkBoxPCLogN
            // 
            this.checkBoxPCLogN.Visible = false;
            this.checkBoxPCLogN.AutoSize = true;
            this.checkBoxPCLogN.Location = new System.Drawing.Point(180, 124);
            this.checkBoxPCLogN.Name = "checkBoxPCLogN";
            this.checkBoxPCLogN.TabIndex = 58;
            this.checkBoxPCLogN.Text = "N";
            this.checkBoxPCLogN.UseVisualStyleBackColor = true;
            // 
            // groupBoxMilesEvents
            // 
            this.groupBoxMilesEvents.Controls.Add(this.radioButtonGenAlarm);
            this.groupBoxMilesEvents.Controls.Add(this.radioButtonGenEvent);
            this.groupBoxMilesEvents.Controls.Add(this.radioButtonGenSmart);
            this.groupBoxMilesEvents.Controls.Add(this.radioButtonGenPassThrw);
            this.groupBoxMilesEvents.Controls.Add(this.label13);
            this.groupBoxMilesEvents.Controls.Add(this.textBoxAlarmKeywords);
            this.groupBoxMilesEvents.Controls.Add(this.checkBoxAlwaysEvent);
            this.groupBoxMilesEvents.Controls.Add(this.label14);
            this.groupBoxMilesEvents.Controls.Add(this.checkBoxMatrixOnAlarm);
            this.groupBoxMilesEvents.Controls.Add(this.checkBoxMatrixOnEvent);
            this.groupBoxMilesEvents.Controls.Add(this.label20);
            this.groupBoxMilesEvents.Controls.Add(this.checkBoxUserCtrlOnAlarm);
            this.groupBoxMilesEvents.Controls.Add(this.checkBoxUserCtrlOnEvent);
            this.groupBoxMilesEvents.Location = new System.Drawing.Point(6, 210);
            this.groupBoxMilesEvents.Name = "groupBoxMilesEvents";
            this.groupBoxMilesEvents.Size = new System.Drawing.Size(440, 100);
            this.groupBoxMilesEvents.TabIndex = 59;
            this.groupBoxMilesEvents.Text = "Milestone Events";
            // 
            // radioButtonGenAlarm
            // 
            this.radioButtonGenAlarm.AutoSize = true;
            this.radioButtonGenAlarm.Location = new System.Drawing.Point(10, 19);
            this.radioButtonGenAlarm.Name = "radioButtonGenAlarm";
            this.radioButtonGenAlarm.TabIndex = 60;
            this.radioButtonGenAlarm.Text = "Alarm";
            this.radioButtonGenAlarm.UseVisualStyleBackColor = true;
            // 
            // radioButtonGenEvent
            // 
            this.radioButtonGenEvent.AutoSize = true;
            this.radioButtonGenEvent.Location = new System.Drawing.Point(80, 19);
            this.radioButtonGenEvent.Name = "radioButtonGenEvent";
            this.radioButtonGenEvent.TabIndex = 61;
            this.radioButtonGenEvent.Text = "Event";
            this.radioButtonGenEvent.UseVisualStyleBackColor = true;
            // 
            // radioButtonGenSmart
            // 
            this.radioButtonGenSmart.AutoSize = true;
            this.radioButtonGenSmart.Location = new System.Drawing.Point(150, 19);
            this.radioButtonGenSmart.Name = "radioButtonGenSmart";
            this.radioButtonGenSmart.TabIndex = 62;
            this.radioButtonGenSmart.Text = "Keyword";
            this.radioButtonGenSmart.UseVisualStyleBackColor = true;
            this.radioButtonGenSmart.CheckedChanged += new System.EventHandler(this.radioButtonGenSmart_CheckedChanged);
            // 
            // radioButtonGenPassThrw
            // 
            this.radioButtonGenPassThrw.AutoSize = true;
            this.radioButtonGenPassThrw.Location = new System.Drawing.Point(230, 19);
            this.radioButtonGenPassThrw.Name = "radioButtonGenPassThrw";
            this.radioButtonGenPassThrw.TabIndex = 63;
            this.radioButtonGenPassThrw.Text = "Pass-through";
            this.radioButtonGenPassThrw.UseVisualStyleBackColor = true;
            this.radioButtonGenPassThrw.CheckedChanged += new System.EventHandler(this.radioButtonGenPassThrw_CheckedChanged);
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(10, 46);
            this.label13.Name = "label13";
            this.label13.TabIndex = 64;
            this.label13.Text = "Alarm keywords:";
            // 
            // textBoxAlarmKeywords
            // 
            this.textBoxAlarmKeywords.Location = new System.Drawing.Point(100, 43);
            this.textBoxAlarmKeywords.Name = "textBoxAlarmKeywords";
            this.textBoxAlarmKeywords.Size = new System.Drawing.Size(200, 20);
            this.textBoxAlarmKeywords.TabIndex = 65;
            // 
            // checkBoxAlwaysEvent
            // 
            this.checkBoxAlwaysEvent.AutoSize = true;
            this.checkBoxAlwaysEvent.Location = new System.Drawing.Point(310, 45);
            this.checkBoxAlwaysEvent.Name = "checkBoxAlwaysEvent";
            this.checkBoxAlwaysEvent.TabIndex = 66;
            this.checkBoxAlwaysEvent.Text = "Always send event";
            this.checkBoxAlwaysEvent.UseVisualStyleBackColor = true;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(10, 73);
            this.label14.Name = "label14";
            this.label14.TabIndex = 67;
            this.label14.Text = "Fire matrix on:";
            // 
            // checkBoxMatrixOnAlarm
            // 
            this.checkBoxMatrixOnAlarm.AutoSize = true;
            this.checkBoxMatrixOnAlarm.Location = new System.Drawing.Point(100, 72);
            this.checkBoxMatrixOnAlarm.Name = "checkBoxMatrixOnAlarm";
            this.checkBoxMatrixOnAlarm.TabIndex = 68;
            this.checkBoxMatrixOnAlarm.Text = "Alarm";
            this.checkBoxMatrixOnAlarm.UseVisualStyleBackColor = true;
            // 
            // checkBoxMatrixOnEvent
            // 
            this.checkBoxMatrixOnEvent.AutoSize = true;
            this.checkBoxMatrixOnEvent.Location = new System.Drawing.Point(160, 72);
            this.checkBoxMatrixOnEvent.Name = "checkBoxMatrixOnEvent";
            this.checkBoxMatrixOnEvent.TabIndex = 69;
            this.checkBoxMatrixOnEvent.Text = "Event";
            this.checkBoxMatrixOnEvent.UseVisualStyleBackColor = true;
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(220, 73);
            this.label20.Name = "label20";
            this.label20.TabIndex = 70;
            this.label20.Text = "User-defined event on:";
            // 
            // checkBoxUserCtrlOnAlarm
            // 
            this.checkBoxUserCtrlOnAlarm.AutoSize = true;
            this.checkBoxUserCtrlOnAlarm.Location = new System.Drawing.Point(345, 72);
            this.checkBoxUserCtrlOnAlarm.Name = "checkBoxUserCtrlOnAlarm";
            this.checkBoxUserCtrlOnAlarm.TabIndex = 71;
            this.checkBoxUserCtrlOnAlarm.Text = "Alarm";
            this.checkBoxUserCtrlOnAlarm.UseVisualStyleBackColor = true;
            // 
            // checkBoxUserCtrlOnEvent
            // 
            this.checkBoxUserCtrlOnEvent.AutoSize = true;
            this.checkBoxUserCtrlOnEvent.Location = new System.Drawing.Point(395, 72);
            this.checkBoxUserCtrlOnEvent.Name = "checkBoxUserCtrlOnEvent";
            this.checkBoxUserCtrlOnEvent.TabIndex = 72;
            this.checkBoxUserCtrlOnEvent.Text = "Event";
            this.checkBoxUserCtrlOnEvent.UseVisualStyleBackColor = true;
            // 
            // groupBoxSaveButton
            // 
            this.groupBoxSaveButton.Controls.Add(this.buttonSettingsSave);
            this.groupBoxSaveButton.Controls.Add(this.buttonSettingsDefaults);
            this.groupBoxSaveButton.Controls.Add(this.buttonSettingsUndo);
            this.groupBoxSaveButton.Controls.Add(this.checkBoxDebug);
            this.groupBoxSaveButton.Location = new System.Drawing.Point(6, 314);
            this.groupBoxSaveButton.Name = "groupBoxSaveButton";
            this.groupBoxSaveButton.Size = new System.Drawing.Size(440, 48);
            this.groupBoxSaveButton.TabIndex = 73;
            this.groupBoxSaveButton.Text = "Settings";
            // 
            // buttonSettingsSave
            // 
            this.buttonSettingsSave.Location = new System.Drawing.Point(10, 17);
            this.buttonSettingsSave.Name = "buttonSettingsSave";
            this.buttonSettingsSave.Size = new System.Drawing.Size(75, 23);
            this.buttonSettingsSave.TabIndex = 74;
            this.buttonSettingsSave.Text = "Save";
            this.buttonSettingsSave.UseVisualStyleBackColor = true;
            this.buttonSettingsSave.Click += new System.EventHandler(this.buttonSettingsSave_Click);
            // 
            // buttonSettingsDefaults
            // 
            this.buttonSettingsDefaults.Location = new System.Drawing.Point(91, 17);
            this.buttonSettingsDefaults.Name = "buttonSettingsDefaults";
            this.buttonSettingsDefaults.Size = new System.Drawing.Size(75, 23);
            this.buttonSettingsDefaults.TabIndex = 75;
            this.buttonSettingsDefaults.Text = "Defaults";
            this.buttonSettingsDefaults.UseVisualStyleBackColor = true;
            this.buttonSettingsDefaults.Click += new System.EventHandler(this.buttonSettingsDefaults_Click);
            // 
            // buttonSettingsUndo
            // 
            this.buttonSettingsUndo.Location = new System.Drawing.Point(172, 17);
            this.buttonSettingsUndo.Name = "buttonSettingsUndo";
            this.buttonSettingsUndo.Size = new System.Drawing.Size(75, 23);
            this.buttonSettingsUndo.TabIndex = 76;
            this.buttonSettingsUndo.Text = "Undo";
            this.buttonSettingsUndo.UseVisualStyleBackColor = true;
            this.buttonSettingsUndo.Click += new System.EventHandler(this.buttonSettingsUndo_Click);
            // 
            // checkBoxDebug
            // 
            this.checkBoxDebug.AutoSize = true;
            this.checkBoxDebug.Location = new System.Drawing.Point(265, 21);
            this.checkBoxDebug.Name = "checkBoxDebug";
            this.checkBoxDebug.TabIndex = 77;
            this.checkBoxDebug.Text = "Debug";
            this.checkBoxDebug.UseVisualStyleBackColor = true;
            // 
            // mxShareAnalyt
            // 
            this.mxShareAnalyt.comboBoxAppMode.SelectedIndexChanged += new System.EventHandler(this.comboBoxAppMode_SelectedIndexChanged);
            this.mxShareAnalyt.Location = new System.Drawing.Point(6, 366);
            this.mxShareAnalyt.Name = "mxShareAnalyt";
            this.mxShareAnalyt.Size = new System.Drawing.Size(466, 182);
            this.mxShareAnalyt.TabIndex = 78;
            // 
            // groupBoxPhHome
            // 
            this.groupBoxPhHome.Controls.Add(this.label26);
            this.groupBoxPhHome.Controls.Add(this.textBoxPhHomeSecondsTillAlarm);
            this.groupBoxPhHome.Controls.Add(this.labelPhHomeState);
            this.groupBoxPhHome.Visible = false;
            this.groupBoxPhHome.Location = new System.Drawing.Point(6, 552);
            this.groupBoxPhHome.Name = "groupBoxPhHome";
            this.groupBoxPhHome.Size = new System.Drawing.Size(440, 45);
            this.groupBoxPhHome.TabIndex = 79;
            this.groupBoxPhHome.Text = "Non-Connect Alarm";
            // 
            // label26
            // 
            this.label26.AutoSize = true;
            this.label26.Location = new System.Drawing.Point(10, 20);
            this.label26.Name = "label26";
            this.label26.TabIndex = 80;
            this.label26.Text = "Seconds till alarm:";
            // 
            // textBoxPhHomeSecondsTillAlarm
            // 
            this.textBoxPhHomeSecondsTillAlarm.Location = new System.Drawing.Point(115, 17);
            this.textBoxPhHomeSecondsTillAlarm.Name = "textBoxPhHomeSecondsTillAlarm";
            this.textBoxPhHomeSecondsTillAlarm.Size = new System.Drawing.Size(60, 20);
            this.textBoxPhHomeSecondsTillAlarm.TabIndex = 81;
            this.textBoxPhHomeSecondsTillAlarm.TextChanged += new System.EventHandler(this.textBoxPhHomeSecondsTillAlarm_TextChanged);
            // 
            // labelPhHomeState
            // 
            this.labelPhHomeState.AutoSize = true;
            this.labelPhHomeState.Location = new System.Drawing.Point(185, 20);
            this.labelPhHomeState.Name = "labelPhHomeState";
            this.labelPhHomeState.TabIndex = 82;
            this.labelPhHomeState.Text = "Disabled";
            // 
            // groupBoxLocalListenACM
            // 
            this.groupBoxLocalListenACM.Controls.Add(this.label35);
            this.groupBoxLocalListenACM.Controls.Add(this.textBoxListenerPortSC_ACM);
            this.groupBoxLocalListenACM.Controls.Add(this.checkBoxListenIPv6ACM);
            this.groupBoxLocalListenACM.Location = new System.Drawing.Point(6, 6);
            this.groupBoxLocalListenACM.Name = "groupBoxLocalListenACM";
            this.groupBoxLocalListenACM.Size = new System.Drawing.Size(220, 46);
            this.groupBoxLocalListenACM.TabIndex = 83;
            this.groupBoxLocalListenACM.Text = "Plug-in Listener";
            // 
            // label35
            // 
            this.label35.AutoSize = true;
            this.label35.Location = new System.Drawing.Point(6, 20);
            this.label35.Name = "label35";
            this.label35.TabIndex = 84;
            this.label35.Text = "Port:";
            // 
            // textBoxListenerPortSC_ACM
            // 
            this.textBoxListenerPortSC_ACM.Location = new System.Drawing.Point(45, 17);
            this.textBoxListenerPortSC_ACM.Name = "textBoxListenerPortSC_ACM";
            this.textBoxListenerPortSC_ACM.Size = new System.Drawing.Size(50, 20);
            this.textBoxListenerPortSC_ACM.TabIndex = 85;
            // 
            // checkBoxListenIPv6ACM
            // 
            this.checkBoxListenIPv6ACM.AutoSize = true;
            this.checkBoxListenIPv6ACM.Location = new System.Drawing.Point(105, 19);
            this.checkBoxListenIPv6ACM.Name = "checkBoxListenIPv6ACM";
            this.checkBoxListenIPv6ACM.TabIndex = 86;
            this.checkBoxListenIPv6ACM.Text = "IPv6";
            this.checkBoxListenIPv6ACM.UseVisualStyleBackColor = true;
            // 
            // groupBoxListenMELRAVIA
            // 
            this.groupBoxListenMELRAVIA.Controls.Add(this.panel1);
            this.groupBoxListenMELRAVIA.Location = new System.Drawing.Point(6, 54);
            this.groupBoxListenMELRAVIA.Name = "groupBoxListenMELRAVIA";
            this.groupBoxListenMELRAVIA.Size = new System.Drawing.Size(220, 46);
            this.groupBoxListenMELRAVIA.TabIndex = 87;
            this.groupBoxListenMELRAVIA.Text = "MELRAVIA Listener";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label37);
            this.panel1.Controls.Add(this.textBoxListenerPortMELRAVIA_ACM);
            this.panel1.Controls.Add(this.checkBoxListenIPv6MELRAVIA_ACM);
            this.panel1.Controls.Add(this.label39);
            this.panel1.Location = new System.Drawing.Point(3, 14);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(214, 29);
            this.panel1.TabIndex = 88;
            // 
            // label37
            // 
            this.label37.AutoSize = true;
            this.label37.Location = new System.Drawing.Point(3, 6);
            this.label37.Name = "label37";
            this.label37.TabIndex = 89;
            this.label37.Text = "Port:";
            // 
            // textBoxListenerPortMELRAVIA_ACM
            // 
            this.textBoxListenerPortMELRAVIA_ACM.Location = new System.Drawing.Point(42, 3);
            this.textBoxListenerPortMELRAVIA_ACM.Name = "textBoxListenerPortMELRAVIA_ACM";
            this.textBoxListenerPortMELRAVIA_ACM.Size = new System.Drawing.Size(50, 20);
            this.textBoxListenerPortMELRAVIA_ACM.TabIndex = 90;
            // 
            // checkBoxListenIPv6MELRAVIA_ACM
            // 
            this.checkBoxListenIPv6MELRAVIA_ACM.Enabled = false;
            this.checkBoxListenIPv6MELRAVIA_ACM.AutoSize = true;
            this.checkBoxListenIPv6MELRAVIA_ACM.Location = new System.Drawing.Point(102, 5);
            this.checkBoxListenIPv6MELRAVIA_ACM.Name = "checkBoxListenIPv6MELRAVIA_ACM";
            this.checkBoxListenIPv6MELRAVIA_ACM.TabIndex = 91;
            this.checkBoxListenIPv6MELRAVIA_ACM.Text = "IPv6";
            this.checkBoxListenIPv6MELRAVIA_ACM.UseVisualStyleBackColor = true;
            // 
            // label39
            // 
            this.label39.AutoSize = true;
            this.label39.Location = new System.Drawing.Point(150, 6);
            this.label39.Name = "label39";
            this.label39.TabIndex = 92;
            this.label39.Text = "(INRServ)";
            // 
            // groupBoxRecipientACM
            // 
            this.groupBoxRecipientACM.Controls.Add(this.label43);
            this.groupBoxRecipientACM.Controls.Add(this.textBoxRecipientHostACM);
            this.groupBoxRecipientACM.Controls.Add(this.label44);
            this.groupBoxRecipientACM.Controls.Add(this.textBoxRecipientPortACM);
            this.groupBoxRecipientACM.Controls.Add(this.label45);
            this.groupBoxRecipientACM.Controls.Add(this.textBoxRecipientUserACM);
            this.groupBoxRecipientACM.Controls.Add(this.label46);
            this.groupBoxRecipientACM.Controls.Add(this.textBoxRecipientPassACM);
            this.groupBoxRecipientACM.Controls.Add(this.checkBoxShowPassw);
            this.groupBoxRecipientACM.Location = new System.Drawing.Point(6, 102);
            this.groupBoxRecipientACM.Name = "groupBoxRecipientACM";
            this.groupBoxRecipientACM.Size = new System.Drawing.Size(220, 98);
            this.groupBoxRecipientACM.TabIndex = 93;
            this.groupBoxRecipientACM.Text = "MELRAVIA (Recipient)";
            // 
            // label43
            // 
            this.label43.AutoSize = true;
            this.label43.Location = new System.Drawing.Point(6, 20);
            this.label43.Name = "label43";
            this.label43.TabIndex = 94;
            this.label43.Text = "Host:";
            // 
            // textBoxRecipientHostACM
            // 
            this.textBoxRecipientHostACM.Location = new System.Drawing.Point(62, 17);
            this.textBoxRecipientHostACM.Name = "textBoxRecipientHostACM";
            this.textBoxRecipientHostACM.Size = new System.Drawing.Size(86, 20);
            this.textBoxRecipientHostACM.TabIndex = 95;
            // 
            // label44
            // 
            this.label44.AutoSize = true;
            this.label44.Location = new System.Drawing.Point(150, 20);
            this.label44.Name = "label44";
            this.label44.TabIndex = 96;
            this.label44.Text = "Port:";
            // 
            // textBoxRecipientPortACM
            // 
            this.textBoxRecipientPortACM.Location = new System.Drawing.Point(176, 17);
            this.textBoxRecipientPortACM.Name = "textBoxRecipientPortACM";
            this.textBoxRecipientPortACM.Size = new System.Drawing.Size(38, 20);
            this.textBoxRecipientPortACM.TabIndex = 97;
            // 
            // label45
            // 
            this.label45.AutoSize = true;
            this.label45.Location = new System.Drawing.Point(6, 46);
            this.label45.Name = "label45";
            this.label45.TabIndex = 98;
            this.label45.Text = "User:";
            // 
            // textBoxRecipientUserACM
            // 
            this.textBoxRecipientUserACM.Location = new System.Drawing.Point(62, 43);
            this.textBoxRecipientUserACM.Name = "textBoxRecipientUserACM";
            this.textBoxRecipientUserACM.Size = new System.Drawing.Size(86, 20);
            this.textBoxRecipientUserACM.TabIndex = 99;
            // 
            // label46
            // 
            this.label46.AutoSize = true;
            this.label46.Location = new System.Drawing.Point(6, 72);
            this.label46.Name = "label46";
            this.label46.TabIndex = 100;
            this.label46.Text = "Password:";
            // 
            // textBoxRecipientPassACM
            // 
            this.textBoxRecipientPassACM.UseSystemPasswordChar = true;
            this.textBoxRecipientPassACM.Location = new System.Drawing.Point(62, 69);
            this.textBoxRecipientPassACM.Name = "textBoxRecipientPassACM";
            this.textBoxRecipientPassACM.Size = new System.Drawing.Size(86, 20);
            this.textBoxRecipientPassACM.TabIndex = 101;
            // 
            // checkBoxShowPassw
            // 
            this.checkBoxShowPassw.AutoSize = true;
            this.checkBoxShowPassw.Location = new System.Drawing.Point(154, 71);
            this.checkBoxShowPassw.Name = "checkBoxShowPassw";
            this.checkBoxShowPassw.TabIndex = 102;
            this.checkBoxShowPassw.Text = "Show";
            this.checkBoxShowPassw.UseVisualStyleBackColor = true;
            this.checkBoxShowPassw.CheckedChanged += new System.EventHandler(this.checkBoxShowPassw_CheckedChanged);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.label38);
            this.groupBox3.Controls.Add(this.textBoxExpectedAddr_ACM);
            this.groupBox3.Controls.Add(this.label49);
            this.groupBox3.Controls.Add(this.textBoxImagePathACM);
            this.groupBox3.Controls.Add(this.label53);
            this.groupBox3.Controls.Add(this.textBoxUserDeepLink);
            this.groupBox3.Controls.Add(this.label55);
            this.groupBox3.Controls.Add(this.textBoxSystemNameSmartCli);
            this.groupBox3.Controls.Add(this.label52);
            this.groupBox3.Controls.Add(this.textBoxUpdtDoorsFreq);
            this.groupBox3.Location = new System.Drawing.Point(6, 202);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(220, 150);
            this.groupBox3.TabIndex = 103;
            this.groupBox3.Text = "Plug-in";
            // 
            // label38
            // 
            this.label38.AutoSize = true;
            this.label38.Location = new System.Drawing.Point(6, 20);
            this.label38.Name = "label38";
            this.label38.TabIndex = 104;
            this.label38.Text = "Address:";
            // 
            // textBoxExpectedAddr_ACM
            // 
            this.textBoxExpectedAddr_ACM.Location = new System.Drawing.Point(90, 17);
            this.textBoxExpectedAddr_ACM.Name = "textBoxExpectedAddr_ACM";
            this.textBoxExpectedAddr_ACM.Size = new System.Drawing.Size(124, 20);
            this.textBoxExpectedAddr_ACM.TabIndex = 105;
            // 
            // label49
            // 
            this.label49.AutoSize = true;
            this.label49.Location = new System.Drawing.Point(6, 46);
            this.label49.Name = "label49";
            this.label49.TabIndex = 106;
            this.label49.Text = "Image path:";
            // 
            // textBoxImagePathACM
            // 
            this.textBoxImagePathACM.Location = new System.Drawing.Point(90, 43);
            this.textBoxImagePathACM.Name = "textBoxImagePathACM";
            this.textBoxImagePathACM.Size = new System.Drawing.Size(124, 20);
            this.textBoxImagePathACM.TabIndex = 107;
            // 
            // label53
            // 
            this.label53.AutoSize = true;
            this.label53.Location = new System.Drawing.Point(6, 72);
            this.label53.Name = "label53";
            this.label53.TabIndex = 108;
            this.label53.Text = "Deep link:";
            // 
            // textBoxUserDeepLink
            // 
            this.textBoxUserDeepLink.Location = new System.Drawing.Point(90, 69);
            this.textBoxUserDeepLink.Name = "textBoxUserDeepLink";
            this.textBoxUserDeepLink.Size = new System.Drawing.Size(124, 20);
            this.textBoxUserDeepLink.TabIndex = 109;
            // 
            // label55
            // 
            this.label55.AutoSize = true;
            this.label55.Location = new System.Drawing.Point(6, 98);
            this.label55.Name = "label55";
            this.label55.TabIndex = 110;
            this.label55.Text = "System name:";
            // 
            // textBoxSystemNameSmartCli
            // 
            this.textBoxSystemNameSmartCli.Location = new System.Drawing.Point(90, 95);
            this.textBoxSystemNameSmartCli.Name = "textBoxSystemNameSmartCli";
            this.textBoxSystemNameSmartCli.Size = new System.Drawing.Size(124, 20);
            this.textBoxSystemNameSmartCli.TabIndex = 111;
            this.textBoxSystemNameSmartCli.Leave += new System.EventHandler(this.textBoxSystemNameSmartCli_Leave);
            // 
            // label52
            // 
            this.label52.AutoSize = true;
            this.label52.Location = new System.Drawing.Point(6, 124);
            this.label52.Name = "label52";
            this.label52.TabIndex = 112;
            this.label52.Text = "Door status (s):";
            // 
            // textBoxUpdtDoorsFreq
            // 
            this.textBoxUpdtDoorsFreq.Location = new System.Drawing.Point(90, 121);
            this.textBoxUpdtDoorsFreq.Name = "textBoxUpdtDoorsFreq";
            this.textBoxUpdtDoorsFreq.Size = new System.Drawing.Size(50, 20);
            this.textBoxUpdtDoorsFreq.TabIndex = 113;
            this.textBoxUpdtDoorsFreq.Leave += new System.EventHandler(this.textBoxUpdtDoorsFreq_Leave);
            this.textBoxUpdtDoorsFreq.DoubleClick += new System.EventHandler(this.textBoxUpdtDoorsFreq_DoubleClick);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.checkBoxUpdtDoorStatAfterAdmit);
            this.panel2.Controls.Add(this.checkBoxUpdtDoorStatNonPureAccess);
            this.panel2.Controls.Add(this.checkBoxACMIgnoreReqUsers);
            this.panel2.Controls.Add(this.checkBoxReqUsersQuick);
            this.panel2.Controls.Add(this.checkBoxIgnoreREX);
            this.panel2.Controls.Add(this.checkBoxNewDoorsCode);
            this.panel2.Location = new System.Drawing.Point(6, 354);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(220, 112);
            this.panel2.TabIndex = 114;
            // 
            // checkBoxUpdtDoorStatAfterAdmit
            // 
            this.checkBoxUpdtDoorStatAfterAdmit.Checked = true;
            this.checkBoxUpdtDoorStatAfterAdmit.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxUpdtDoorStatAfterAdmit.AutoSize = true;
            this.checkBoxUpdtDoorStatAfterAdmit.Location = new System.Drawing.Point(3, 3);
            this.checkBoxUpdtDoorStatAfterAdmit.Name = "checkBoxUpdtDoorStatAfterAdmit";
            this.checkBoxUpdtDoorStatAfterAdmit.TabIndex = 115;
            this.checkBoxUpdtDoorStatAfterAdmit.Text = "Door status after admit";
            this.checkBoxUpdtDoorStatAfterAdmit.UseVisualStyleBackColor = true;
            this.checkBoxUpdtDoorStatAfterAdmit.CheckStateChanged += new System.EventHandler(this.checkBox1_CheckStateChanged);
            // 
            // checkBoxUpdtDoorStatNonPureAccess
            // 
            this.checkBoxUpdtDoorStatNonPureAccess.Checked = true;
            this.checkBoxUpdtDoorStatNonPureAccess.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxUpdtDoorStatNonPureAccess.AutoSize = true;
            this.checkBoxUpdtDoorStatNonPureAccess.Location = new System.Drawing.Point(3, 21);
            this.checkBoxUpdtDoorStatNonPureAccess.Name = "checkBoxUpdtDoorStatNonPureAccess";
            this.checkBoxUpdtDoorStatNonPureAccess.TabIndex = 116;
            this.checkBoxUpdtDoorStatNonPureAccess.Text = "Door status of other systems";
            this.checkBoxUpdtDoorStatNonPureAccess.UseVisualStyleBackColor = true;
            // 
            // checkBoxACMIgnoreReqUsers
            // 
            this.checkBoxACMIgnoreReqUsers.AutoSize = true;
            this.checkBoxACMIgnoreReqUsers.Location = new System.Drawing.Point(3, 39);
            this.checkBoxACMIgnoreReqUsers.Name = "checkBoxACMIgnoreReqUsers";
            this.checkBoxACMIgnoreReqUsers.TabIndex = 117;
            this.checkBoxACMIgnoreReqUsers.Text = "Ignore user requests";
            this.checkBoxACMIgnoreReqUsers.UseVisualStyleBackColor = true;
            this.checkBoxACMIgnoreReqUsers.CheckedChanged += new System.EventHandler(this.checkBoxACMIgnoreReqUsers_CheckedChanged);
            // 
            // checkBoxReqUsersQuick
            // 
            this.checkBoxReqUsersQuick.AutoSize = true;
            this.checkBoxReqUsersQuick.Location = new System.Drawing.Point(3, 57);
            this.checkBoxReqUsersQuick.Name = "checkBoxReqUsersQuick";
            this.checkBoxReqUsersQuick.TabIndex = 118;
            this.checkBoxReqUsersQuick.Text = "Users on first request";
            this.checkBoxReqUsersQuick.UseVisualStyleBackColor = true;
            this.checkBoxReqUsersQuick.CheckedChanged += new System.EventHandler(this.checkBoxReqUsersQuick_CheckedChanged);
            // 
            // checkBoxIgnoreREX
            // 
            this.checkBoxIgnoreREX.AutoSize = true;
            this.checkBoxIgnoreREX.Location = new System.Drawing.Point(3, 75);
            this.checkBoxIgnoreREX.Name = "checkBoxIgnoreREX";
            this.checkBoxIgnoreREX.TabIndex = 119;
            this.checkBoxIgnoreREX.Text = "Ignore request-to-exit";
            this.checkBoxIgnoreREX.UseVisualStyleBackColor = true;
            this.checkBoxIgnoreREX.CheckedChanged += new System.EventHandler(this.checkBoxIgnoreREX_CheckedChanged);
            // 
            // checkBoxNewDoorsCode
            // 
            this.checkBoxNewDoorsCode.Checked = true;
            this.checkBoxNewDoorsCode.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxNewDoorsCode.AutoSize = true;
            this.checkBoxNewDoorsCode.Location = new System.Drawing.Point(3, 93);
            this.checkBoxNewDoorsCode.Name = "checkBoxNewDoorsCode";
            this.checkBoxNewDoorsCode.TabIndex = 120;
            this.checkBoxNewDoorsCode.Text = "New doors code";
            this.checkBoxNewDoorsCode.UseVisualStyleBackColor = true;
            // 
            // groupBoxSaveButtonAcm
            // 
            this.groupBoxSaveButtonAcm.Controls.Add(this.checkBoxAutoStartAcm);
            this.groupBoxSaveButtonAcm.Controls.Add(this.checkBoxDebugAcm);
            this.groupBoxSaveButtonAcm.Controls.Add(this.checkBoxHideMinimizedAcm);
            this.groupBoxSaveButtonAcm.Controls.Add(this.label42);
            this.groupBoxSaveButtonAcm.Controls.Add(this.comboBoxLogCtrlAcm);
            this.groupBoxSaveButtonAcm.Controls.Add(this.label36);
            this.groupBoxSaveButtonAcm.Controls.Add(this.comboBoxLogTStampAcm);
            this.groupBoxSaveButtonAcm.Controls.Add(this.label40);
            this.groupBoxSaveButtonAcm.Controls.Add(this.textBoxLogMaxBytes);
            this.groupBoxSaveButtonAcm.Controls.Add(this.checkBoxShowConnectStatus);
            this.groupBoxSaveButtonAcm.Controls.Add(this.label48);
            this.groupBoxSaveButtonAcm.Controls.Add(this.comboBoxAppModeAcm);
            this.groupBoxSaveButtonAcm.Controls.Add(this.label47);
            this.groupBoxSaveButtonAcm.Controls.Add(this.buttonSettingsSaveAcm);
            this.groupBoxSaveButtonAcm.Controls.Add(this.buttonSettingsDefaultsAcm);
            this.groupBoxSaveButtonAcm.Controls.Add(this.buttonSettingsUndoAcm);
            this.groupBoxSaveButtonAcm.Location = new System.Drawing.Point(232, 6);
            this.groupBoxSaveButtonAcm.Name = "groupBoxSaveButtonAcm";
            this.groupBoxSaveButtonAcm.Size = new System.Drawing.Size(220, 208);
            this.groupBoxSaveButtonAcm.TabIndex = 121;
            this.groupBoxSaveButtonAcm.Text = "Options";
            // 
            // checkBoxAutoStartAcm
            // 
            this.checkBoxAutoStartAcm.AutoSize = true;
            this.checkBoxAutoStartAcm.Location = new System.Drawing.Point(6, 19);
            this.checkBoxAutoStartAcm.Name = "checkBoxAutoStartAcm";
            this.checkBoxAutoStartAcm.TabIndex = 122;
            this.checkBoxAutoStartAcm.Text = "Auto start";
            this.checkBoxAutoStartAcm.UseVisualStyleBackColor = true;
            // 
            // checkBoxDebugAcm
            // 
            this.checkBoxDebugAcm.AutoSize = true;
            this.checkBoxDebugAcm.Location = new System.Drawing.Point(120, 19);
            this.checkBoxDebugAcm.Name = "checkBoxDebugAcm";
            this.checkBoxDebugAcm.TabIndex = 123;
            this.checkBoxDebugAcm.Text = "Debug";
            this.checkBoxDebugAcm.UseVisualStyleBackColor = true;
            // 
            // checkBoxHideMinimizedAcm
            // 
            this.checkBoxHideMinimizedAcm.AutoSize = true;
            this.checkBoxHideMinimizedAcm.Location = new System.Drawing.Point(6, 40);
            this.checkBoxHideMinimizedAcm.Name = "checkBoxHideMinimizedAcm";
            this.checkBoxHideMinimizedAcm.TabIndex = 124;
            this.checkBoxHideMinimizedAcm.Text = "Minimize to system tray";
            this.checkBoxHideMinimizedAcm.UseVisualStyleBackColor = true;
            // 
            // label42
            // 
            this.label42.AutoSize = true;
            this.label42.Location = new System.Drawing.Point(6, 66);
            this.label42.Name = "label42";
            this.label42.TabIndex = 125;
            this.label42.Text = "Log level:";
            // 
            // comboBoxLogCtrlAcm
            // 
            this.comboBoxLogCtrlAcm.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxLogCtrlAcm.Items.AddRange(new object[] {
            "0 : Fewest Messages",
            "1 : Few",
            "2 : Normal Amount",
            "3 : More",
            "4 : Most",
            "5 : All Messages"});
            this.comboBoxLogCtrlAcm.Location = new System.Drawing.Point(84, 63);
            this.comboBoxLogCtrlAcm.Name = "comboBoxLogCtrlAcm";
            this.comboBoxLogCtrlAcm.Size = new System.Drawing.Size(130, 21);
            this.comboBoxLogCtrlAcm.TabIndex = 126;
            // 
            // label36
            // 
            this.label36.AutoSize = true;
            this.label36.Location = new System.Drawing.Point(6, 92);
            this.label36.Name = "label36";
            this.label36.TabIndex = 127;
            this.label36.Text = "Time stamp:";
            // 
            // comboBoxLogTStampAcm
            // 
            this.comboBoxLogTStampAcm.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxLogTStampAcm.Items.AddRange(new object[] {
            "No TimeStamp",
            "Date and Time",
            "Time Only",
            "Date Only"});
            this.comboBoxLogTStampAcm.Location = new System.Drawing.Point(84, 89);
            this.comboBoxLogTStampAcm.Name = "comboBoxLogTStampAcm";
            this.comboBoxLogTStampAcm.Size = new System.Drawing.Size(130, 21);
            this.comboBoxLogTStampAcm.TabIndex = 128;
            // 
            // label40
            // 
            this.label40.AutoSize = true;
            this.label40.Location = new System.Drawing.Point(6, 118);
            this.label40.Name = "label40";
            this.label40.TabIndex = 129;
            this.label40.Text = "Log max bytes:";
            // 
            // textBoxLogMaxBytes
            // 
            this.textBoxLogMaxBytes.Location = new System.Drawing.Point(84, 115);
            this.textBoxLogMaxBytes.Name = "textBoxLogMaxBytes";
            this.textBoxLogMaxBytes.Size = new System.Drawing.Size(50, 20);
            this.textBoxLogMaxBytes.TabIndex = 130;
            this.textBoxLogMaxBytes.Leave += new System.EventHandler(this.textBoxLogMaxBytes_Leave);
            this.textBoxLogMaxBytes.DoubleClick += new System.EventHandler(this.textBoxLogMaxBytes_DoubleClick);
            // 
            // checkBoxShowConnectStatus
            // 
            this.checkBoxShowConnectStatus.Checked = true;
            this.checkBoxShowConnectStatus.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxShowConnectStatus.Enabled = false;
            this.checkBoxShowConnectStatus.AutoSize = true;
            this.checkBoxShowConnectStatus.Location = new System.Drawing.Point(140, 117);
            this.checkBoxShowConnectStatus.Name = "checkBoxShowConnectStatus";
            this.checkBoxShowConnectStatus.TabIndex = 131;
            this.checkBoxShowConnectStatus.Text = "Status";
            this.checkBoxShowConnectStatus.UseVisualStyleBackColor = true;
            // 
            // label48
            // 
            this.label48.AutoSize = true;
            this.label48.Location = new System.Drawing.Point(6, 144);
            this.label48.Name = "label48";
            this.label48.TabIndex = 132;
            this.label48.Text = "App mode:";
            // 
            // comboBoxAppModeAcm
            // 
            this.comboBoxAppModeAcm.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAppModeAcm.Items.AddRange(new object[] {
            "Smart-Client to MELRAVIA",
            "MELRAVIA to Milestone",
            "ACM to Access Control",
            "BOSCH to Milestone"});
            this.comboBoxAppModeAcm.Location = new System.Drawing.Point(84, 141);
            this.comboBoxAppModeAcm.Name = "comboBoxAppModeAcm";
            this.comboBoxAppModeAcm.Size = new System.Drawing.Size(130, 21);
            this.comboBoxAppModeAcm.TabIndex = 133;
            this.comboBoxAppModeAcm.SelectedIndexChanged += new System.EventHandler(this.comboBoxAppMode_SelectedIndexChanged);
            // 
            // label47
            // 
            this.label47.AutoSize = true;
            this.label47.Location = new System.Drawing.Point(84, 164);
            this.label47.Name = "label47";
            this.label47.TabIndex = 134;
            this.label47.Text = "(Requires restart)";
            // 
            // buttonSettingsSaveAcm
            // 
            this.buttonSettingsSaveAcm.Location = new System.Drawing.Point(6, 180);
            this.buttonSettingsSaveAcm.Name = "buttonSettingsSaveAcm";
            this.buttonSettingsSaveAcm.Size = new System.Drawing.Size(64, 23);
            this.buttonSettingsSaveAcm.TabIndex = 135;
            this.buttonSettingsSaveAcm.Text = "Save";
            this.buttonSettingsSaveAcm.UseVisualStyleBackColor = true;
            this.buttonSettingsSaveAcm.Click += new System.EventHandler(this.buttonSettingsSave_Click);
            // 
            // buttonSettingsDefaultsAcm
            // 
            this.buttonSettingsDefaultsAcm.Location = new System.Drawing.Point(76, 180);
            this.buttonSettingsDefaultsAcm.Name = "buttonSettingsDefaultsAcm";
            this.buttonSettingsDefaultsAcm.Size = new System.Drawing.Size(64, 23);
            this.buttonSettingsDefaultsAcm.TabIndex = 136;
            this.buttonSettingsDefaultsAcm.Text = "Defaults";
            this.buttonSettingsDefaultsAcm.UseVisualStyleBackColor = true;
            this.buttonSettingsDefaultsAcm.Click += new System.EventHandler(this.buttonSettingsDefaults_Click);
            // 
            // buttonSettingsUndoAcm
            // 
            this.buttonSettingsUndoAcm.Location = new System.Drawing.Point(146, 180);
            this.buttonSettingsUndoAcm.Name = "buttonSettingsUndoAcm";
            this.buttonSettingsUndoAcm.Size = new System.Drawing.Size(64, 23);
            this.buttonSettingsUndoAcm.TabIndex = 137;
            this.buttonSettingsUndoAcm.Text = "Undo";
            this.buttonSettingsUndoAcm.UseVisualStyleBackColor = true;
            this.buttonSettingsUndoAcm.Click += new System.EventHandler(this.buttonSettingsUndo_Click);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.checkBoxRunAsAService);
            this.groupBox4.Controls.Add(this.label54);
            this.groupBox4.Controls.Add(this.textBoxSrvcStartDelay);
            this.groupBox4.Controls.Add(this.labelSrvcLogDays);
            this.groupBox4.Controls.Add(this.textBoxSrvcLogDays);
            this.groupBox4.Location = new System.Drawing.Point(232, 216);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(220, 66);
            this.groupBox4.TabIndex = 138;
            this.groupBox4.Text = "Service";
            // 
            // checkBoxRunAsAService
            // 
            this.checkBoxRunAsAService.Enabled = false;
            this.checkBoxRunAsAService.AutoSize = true;
            this.checkBoxRunAsAService.Location = new System.Drawing.Point(6, 19);
            this.checkBoxRunAsAService.Name = "checkBoxRunAsAService";
            this.checkBoxRunAsAService.TabIndex = 139;
            this.checkBoxRunAsAService.Text = "Run as a service";
            this.checkBoxRunAsAService.UseVisualStyleBackColor = true;
            // 
            // label54
            // 
            this.label54.AutoSize = true;
            this.label54.Location = new System.Drawing.Point(6, 44);
            this.label54.Name = "label54";
            this.label54.TabIndex = 140;
            this.label54.Text = "Delay:";
            // 
            // textBoxSrvcStartDelay
            // 
            this.textBoxSrvcStartDelay.Location = new System.Drawing.Point(50, 41);
            this.textBoxSrvcStartDelay.Name = "textBoxSrvcStartDelay";
            this.textBoxSrvcStartDelay.Size = new System.Drawing.Size(36, 20);
            this.textBoxSrvcStartDelay.TabIndex = 141;
            // 
            // labelSrvcLogDays
            // 
            this.labelSrvcLogDays.AutoSize = true;
            this.labelSrvcLogDays.Location = new System.Drawing.Point(96, 44);
            this.labelSrvcLogDays.Name = "labelSrvcLogDays";
            this.labelSrvcLogDays.TabIndex = 142;
            this.labelSrvcLogDays.Text = "Log days:";
            // 
            // textBoxSrvcLogDays
            // 
            this.textBoxSrvcLogDays.Location = new System.Drawing.Point(160, 41);
            this.textBoxSrvcLogDays.Name = "textBoxSrvcLogDays";
            this.textBoxSrvcLogDays.Size = new System.Drawing.Size(36, 20);
            this.textBoxSrvcLogDays.TabIndex = 143;
            // 
            // groupBoxPluginSleep
            // 
            this.groupBoxPluginSleep.Controls.Add(this.textBoxPluginSleep);
            this.groupBoxPluginSleep.Controls.Add(this.buttonPluginSleepUse);
            this.groupBoxPluginSleep.Controls.Add(this.labelPluginSleep);
            this.groupBoxPluginSleep.Location = new System.Drawing.Point(232, 284);
            this.groupBoxPluginSleep.Name = "groupBoxPluginSleep";
            this.groupBoxPluginSleep.Size = new System.Drawing.Size(220, 46);
            this.groupBoxPluginSleep.TabIndex = 144;
            this.groupBoxPluginSleep.Text = "Plug-in Sleep (ms)";
            // 
            // textBoxPluginSleep
            // 
            this.textBoxPluginSleep.Location = new System.Drawing.Point(6, 17);
            this.textBoxPluginSleep.Name = "textBoxPluginSleep";
            this.textBoxPluginSleep.Size = new System.Drawing.Size(50, 20);
            this.textBoxPluginSleep.TabIndex = 145;
            this.textBoxPluginSleep.TextChanged += new System.EventHandler(this.textBoxPluginSleep_TextChanged);
            // 
            // buttonPluginSleepUse
            // 
            this.buttonPluginSleepUse.Location = new System.Drawing.Point(60, 16);
            this.buttonPluginSleepUse.Name = "buttonPluginSleepUse";
            this.buttonPluginSleepUse.Size = new System.Drawing.Size(45, 23);
            this.buttonPluginSleepUse.TabIndex = 146;
            this.buttonPluginSleepUse.Text = "Use";
            this.buttonPluginSleepUse.UseVisualStyleBackColor = true;
            this.buttonPluginSleepUse.Click += new System.EventHandler(this.buttonPluginSleepUse_Click);
            // 
            // labelPluginSleep
            // 
            this.labelPluginSleep.AutoSize = true;
            this.labelPluginSleep.Location = new System.Drawing.Point(110, 20);
            this.labelPluginSleep.Name = "labelPluginSleep";
            this.labelPluginSleep.TabIndex = 147;
            this.labelPluginSleep.Text = "Currently:";
            // 
            // buttonReqUsers
            // 
            this.buttonReqUsers.Location = new System.Drawing.Point(232, 334);
            this.buttonReqUsers.Name = "buttonReqUsers";
            this.buttonReqUsers.Size = new System.Drawing.Size(72, 23);
            this.buttonReqUsers.TabIndex = 148;
            this.buttonReqUsers.Text = "Req Users";
            this.buttonReqUsers.UseVisualStyleBackColor = true;
            this.buttonReqUsers.Click += new System.EventHandler(this.buttonReqUsers_Click);
            // 
            // buttonReqUsersAbort
            // 
            this.buttonReqUsersAbort.Enabled = false;
            this.buttonReqUsersAbort.Location = new System.Drawing.Point(306, 334);
            this.buttonReqUsersAbort.Name = "buttonReqUsersAbort";
            this.buttonReqUsersAbort.Size = new System.Drawing.Size(72, 23);
            this.buttonReqUsersAbort.TabIndex = 149;
            this.buttonReqUsersAbort.Text = "Abort";
            this.buttonReqUsersAbort.UseVisualStyleBackColor = true;
            this.buttonReqUsersAbort.Click += new System.EventHandler(this.buttonReqUsersAbort_Click);
            // 
            // buttonReqDoors
            // 
            this.buttonReqDoors.Location = new System.Drawing.Point(380, 334);
            this.buttonReqDoors.Name = "buttonReqDoors";
            this.buttonReqDoors.Size = new System.Drawing.Size(72, 23);
            this.buttonReqDoors.TabIndex = 150;
            this.buttonReqDoors.Text = "Req Doors";
            this.buttonReqDoors.UseVisualStyleBackColor = true;
            this.buttonReqDoors.Click += new System.EventHandler(this.buttonReqDoors_Click);
            // 
            // buttonTestUnlock
            // 
            this.buttonTestUnlock.Location = new System.Drawing.Point(232, 360);
            this.buttonTestUnlock.Name = "buttonTestUnlock";
            this.buttonTestUnlock.Size = new System.Drawing.Size(72, 23);
            this.buttonTestUnlock.TabIndex = 151;
            this.buttonTestUnlock.Text = "Unlock";
            this.buttonTestUnlock.UseVisualStyleBackColor = true;
            this.buttonTestUnlock.Click += new System.EventHandler(this.buttonTestUnlock_Click);
            // 
            // buttonTestLock
            // 
            this.buttonTestLock.Location = new System.Drawing.Point(306, 360);
            this.buttonTestLock.Name = "buttonTestLock";
            this.buttonTestLock.Size = new System.Drawing.Size(72, 23);
            this.buttonTestLock.TabIndex = 152;
            this.buttonTestLock.Text = "Lock";
            this.buttonTestLock.UseVisualStyleBackColor = true;
            this.buttonTestLock.Click += new System.EventHandler(this.buttonTestLock_Click);
            // 
            // buttonToggleTest1
            // 
            this.buttonToggleTest1.Location = new System.Drawing.Point(380, 360);
            this.buttonToggleTest1.Name = "buttonToggleTest1";
            this.buttonToggleTest1.Size = new System.Drawing.Size(72, 23);
            this.buttonToggleTest1.TabIndex = 153;
            this.buttonToggleTest1.Text = "Toggle";
            this.buttonToggleTest1.UseVisualStyleBackColor = true;
            this.buttonToggleTest1.Click += new System.EventHandler(this.buttonToggleTest1_Click);
            // 
            // label51
            // 
            this.label51.AutoSize = true;
            this.label51.Location = new System.Drawing.Point(232, 391);
            this.label51.Name = "label51";
            this.label51.TabIndex = 154;
            this.label51.Text = "Test user:";
            // 
            // comboBoxSendUserIDAsTest
            // 
            this.comboBoxSendUserIDAsTest.Items.AddRange(new object[] {
            "~~Blank (default)"});
            this.comboBoxSendUserIDAsTest.Location = new System.Drawing.Point(300, 388);
            this.comboBoxSendUserIDAsTest.Name = "comboBoxSendUserIDAsTest";
            this.comboBoxSendUserIDAsTest.Size = new System.Drawing.Size(152, 21);
            this.comboBoxSendUserIDAsTest.TabIndex = 155;
            this.comboBoxSendUserIDAsTest.TextChanged += new System.EventHandler(this.comboBoxSendUserIDAsTest_TextChanged);
            this.comboBoxSendUserIDAsTest.Click += new System.EventHandler(this.comboBoxSendUserIDAsTest_Click);
            this.comboBoxSendUserIDAsTest.SelectedIndexChanged += new System.EventHandler(this.comboBoxSendUserIDAsTest_SelectedIndexChanged);
            // 
            // label41
            // 
            this.label41.AutoSize = true;
            this.label41.Location = new System.Drawing.Point(232, 417);
            this.label41.Name = "label41";
            this.label41.TabIndex = 156;
            this.label41.Text = "Test events:";
            // 
            // comboBoxTest_ForcedOpen
            // 
            this.comboBoxTest_ForcedOpen.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxTest_ForcedOpen.Items.AddRange(new object[] {
            "No test",
            "UNLOCKED as UNAUTHORIZED OPEN",
            "UNLOCKED as EXTENDED OPEN",
            "No door status after admit"});
            this.comboBoxTest_ForcedOpen.Location = new System.Drawing.Point(300, 414);
            this.comboBoxTest_ForcedOpen.Name = "comboBoxTest_ForcedOpen";
            this.comboBoxTest_ForcedOpen.Size = new System.Drawing.Size(152, 21);
            this.comboBoxTest_ForcedOpen.TabIndex = 157;
            this.comboBoxTest_ForcedOpen.SelectedIndexChanged += new System.EventHandler(this.comboBoxTest_ForcedOpen_SelectedIndexChanged);
            // 
            // checkBoxAllLockDnTemp
            // 
            this.checkBoxAllLockDnTemp.AutoSize = true;
            this.checkBoxAllLockDnTemp.Location = new System.Drawing.Point(232, 442);
            this.checkBoxAllLockDnTemp.Name = "checkBoxAllLockDnTemp";
            this.checkBoxAllLockDnTemp.TabIndex = 158;
            this.checkBoxAllLockDnTemp.Text = "Lockdown:";
            this.checkBoxAllLockDnTemp.UseVisualStyleBackColor = true;
            this.checkBoxAllLockDnTemp.CheckedChanged += new System.EventHandler(this.checkBoxAllLockDnTemp_CheckedChanged);
            // 
            // comboBoxAllLockDnTemp
            // 
            this.comboBoxAllLockDnTemp.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAllLockDnTemp.Items.AddRange(new object[] {
            "OPENED",
            "CLOSED",
            "UNKNOWN",
            "Roll through all"});
            this.comboBoxAllLockDnTemp.Location = new System.Drawing.Point(320, 440);
            this.comboBoxAllLockDnTemp.Name = "comboBoxAllLockDnTemp";
            this.comboBoxAllLockDnTemp.Size = new System.Drawing.Size(132, 21);
            this.comboBoxAllLockDnTemp.TabIndex = 159;
            this.comboBoxAllLockDnTemp.SelectedIndexChanged += new System.EventHandler(this.comboBoxAllLockDnTemp_SelectedIndexChanged);
            // 
            // buttonTestMsgFromFile
            // 
            this.buttonTestMsgFromFile.Location = new System.Drawing.Point(232, 466);
            this.buttonTestMsgFromFile.Name = "buttonTestMsgFromFile";
            this.buttonTestMsgFromFile.Size = new System.Drawing.Size(72, 23);
            this.buttonTestMsgFromFile.TabIndex = 160;
            this.buttonTestMsgFromFile.Text = "From file";
            this.buttonTestMsgFromFile.UseVisualStyleBackColor = true;
            this.buttonTestMsgFromFile.Click += new System.EventHandler(this.buttonTestMsgFromFile_Click);
            // 
            // checkBoxTestMsgToFile
            // 
            this.checkBoxTestMsgToFile.AutoSize = true;
            this.checkBoxTestMsgToFile.Location = new System.Drawing.Point(310, 470);
            this.checkBoxTestMsgToFile.Name = "checkBoxTestMsgToFile";
            this.checkBoxTestMsgToFile.TabIndex = 161;
            this.checkBoxTestMsgToFile.Text = "To file";
            this.checkBoxTestMsgToFile.UseVisualStyleBackColor = true;
            // 
            // buttonDoorWcfSrvcStop
            // 
            this.buttonDoorWcfSrvcStop.Location = new System.Drawing.Point(380, 466);
            this.buttonDoorWcfSrvcStop.Name = "buttonDoorWcfSrvcStop";
            this.buttonDoorWcfSrvcStop.Size = new System.Drawing.Size(72, 23);
            this.buttonDoorWcfSrvcStop.TabIndex = 162;
            this.buttonDoorWcfSrvcStop.Text = "Stop Chnl";
            this.buttonDoorWcfSrvcStop.UseVisualStyleBackColor = true;
            this.buttonDoorWcfSrvcStop.Click += new System.EventHandler(this.buttonDoorWcfSrvcStop_Click);
            // 
            // textBoxACM_specs
            // 
            this.textBoxACM_specs.ReadOnly = true;
            this.textBoxACM_specs.Location = new System.Drawing.Point(6, 468);
            this.textBoxACM_specs.Name = "textBoxACM_specs";
            this.textBoxACM_specs.Size = new System.Drawing.Size(220, 22);
            this.textBoxACM_specs.TabIndex = 163;
            // 
            // _mxpbListGridDevMap
            // 
            this._mxpbListGridDevMap.Location = new System.Drawing.Point(3, 3);
            this._mxpbListGridDevMap.Name = "_mxpbListGridDevMap";
            this._mxpbListGridDevMap.Size = new System.Drawing.Size(452, 286);
            this._mxpbListGridDevMap.TabIndex = 164;
            this._mxpbListGridDevMap.Load += new System.EventHandler(this._mxpbListGridDevMap_Load);
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.buttonRefreshMilestoneCams);
            this.groupBox5.Controls.Add(this.progressBarRefreshMCams);
            this.groupBox5.Controls.Add(this.checkBoxMatchByCamGuid);
            this.groupBox5.Controls.Add(this.checkBoxClearCustomDevNames);
            this.groupBox5.Controls.Add(this.checkBoxDMRefreshOnStart);
            this.groupBox5.Controls.Add(this.label2);
            this.groupBox5.Controls.Add(this.comboBoxListenAnalyMode);
            this.groupBox5.Location = new System.Drawing.Point(6, 292);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(446, 96);
            this.groupBox5.TabIndex = 165;
            this.groupBox5.Text = "Milestone Cameras";
            // 
            // buttonRefreshMilestoneCams
            // 
            this.buttonRefreshMilestoneCams.Location = new System.Drawing.Point(6, 17);
            this.buttonRefreshMilestoneCams.Name = "buttonRefreshMilestoneCams";
            this.buttonRefreshMilestoneCams.Size = new System.Drawing.Size(170, 23);
            this.buttonRefreshMilestoneCams.TabIndex = 166;
            this.buttonRefreshMilestoneCams.Text = "Refresh Milestone Cameras";
            this.buttonRefreshMilestoneCams.UseVisualStyleBackColor = true;
            this.buttonRefreshMilestoneCams.Click += new System.EventHandler(this.buttonRefreshMilestoneCams_Click);
            // 
            // progressBarRefreshMCams
            // 
            this.progressBarRefreshMCams.Location = new System.Drawing.Point(182, 17);
            this.progressBarRefreshMCams.Name = "progressBarRefreshMCams";
            this.progressBarRefreshMCams.Size = new System.Drawing.Size(258, 23);
            this.progressBarRefreshMCams.TabIndex = 167;
            // 
            // checkBoxMatchByCamGuid
            // 
            this.checkBoxMatchByCamGuid.Checked = true;
            this.checkBoxMatchByCamGuid.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxMatchByCamGuid.AutoSize = true;
            this.checkBoxMatchByCamGuid.Location = new System.Drawing.Point(6, 47);
            this.checkBoxMatchByCamGuid.Name = "checkBoxMatchByCamGuid";
            this.checkBoxMatchByCamGuid.TabIndex = 168;
            this.checkBoxMatchByCamGuid.Text = "Match by camera GUID";
            this.checkBoxMatchByCamGuid.UseVisualStyleBackColor = true;
            // 
            // checkBoxClearCustomDevNames
            // 
            this.checkBoxClearCustomDevNames.AutoSize = true;
            this.checkBoxClearCustomDevNames.Location = new System.Drawing.Point(160, 47);
            this.checkBoxClearCustomDevNames.Name = "checkBoxClearCustomDevNames";
            this.checkBoxClearCustomDevNames.TabIndex = 169;
            this.checkBoxClearCustomDevNames.Text = "Clear custom device names";
            this.checkBoxClearCustomDevNames.UseVisualStyleBackColor = true;
            // 
            // checkBoxDMRefreshOnStart
            // 
            this.checkBoxDMRefreshOnStart.AutoSize = true;
            this.checkBoxDMRefreshOnStart.Location = new System.Drawing.Point(330, 47);
            this.checkBoxDMRefreshOnStart.Name = "checkBoxDMRefreshOnStart";
            this.checkBoxDMRefreshOnStart.TabIndex = 170;
            this.checkBoxDMRefreshOnStart.Text = "Refresh on start";
            this.checkBoxDMRefreshOnStart.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 71);
            this.label2.Name = "label2";
            this.label2.TabIndex = 171;
            this.label2.Text = "Analytics events from:";
            // 
            // comboBoxListenAnalyMode
            // 
            this.comboBoxListenAnalyMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxListenAnalyMode.Items.AddRange(new object[] {
            "Port",
            "Event server",
            "Port and event server"});
            this.comboBoxListenAnalyMode.Location = new System.Drawing.Point(130, 68);
            this.comboBoxListenAnalyMode.Name = "comboBoxListenAnalyMode";
            this.comboBoxListenAnalyMode.Size = new System.Drawing.Size(200, 21);
            this.comboBoxListenAnalyMode.TabIndex = 172;
            // 
            // labelSchedMsg
            // 
            this.labelSchedMsg.AutoSize = true;
            this.labelSchedMsg.Location = new System.Drawing.Point(6, 394);
            this.labelSchedMsg.Name = "labelSchedMsg";
            this.labelSchedMsg.TabIndex = 173;
            this.labelSchedMsg.Text = "Set a row's schedule with its \"Set\" button.";
            // 
            // mxShareSerial
            // 
            this.mxShareSerial.Location = new System.Drawing.Point(6, 6);
            this.mxShareSerial.Name = "mxShareSerial";
            this.mxShareSerial.Size = new System.Drawing.Size(466, 182);
            this.mxShareSerial.TabIndex = 174;
            this.mxShareSerial.Load += new System.EventHandler(this.mxShareSerial_Load);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.checkBoxZKSource);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.textBoxZKAddr);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.textBoxZKPollFreq);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.textBoxZKCommand);
            this.groupBox1.Controls.Add(this.label9);
            this.groupBox1.Controls.Add(this.textBoxZKUser);
            this.groupBox1.Controls.Add(this.label10);
            this.groupBox1.Controls.Add(this.textBoxZKPass);
            this.groupBox1.Location = new System.Drawing.Point(6, 192);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(446, 124);
            this.groupBox1.TabIndex = 175;
            this.groupBox1.Text = "ZK Access";
            // 
            // checkBoxZKSource
            // 
            this.checkBoxZKSource.AutoSize = true;
            this.checkBoxZKSource.Location = new System.Drawing.Point(6, 19);
            this.checkBoxZKSource.Name = "checkBoxZKSource";
            this.checkBoxZKSource.TabIndex = 176;
            this.checkBoxZKSource.Text = "Poll ZK Access server";
            this.checkBoxZKSource.UseVisualStyleBackColor = true;
            this.checkBoxZKSource.CheckedChanged += new System.EventHandler(this.checkBoxZKSource_CheckedChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 45);
            this.label4.Name = "label4";
            this.label4.TabIndex = 177;
            this.label4.Text = "Address:";
            // 
            // textBoxZKAddr
            // 
            this.textBoxZKAddr.Location = new System.Drawing.Point(90, 42);
            this.textBoxZKAddr.Name = "textBoxZKAddr";
            this.textBoxZKAddr.Size = new System.Drawing.Size(150, 20);
            this.textBoxZKAddr.TabIndex = 178;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(250, 45);
            this.label5.Name = "label5";
            this.label5.TabIndex = 179;
            this.label5.Text = "Poll frequency:";
            // 
            // textBoxZKPollFreq
            // 
            this.textBoxZKPollFreq.Location = new System.Drawing.Point(340, 42);
            this.textBoxZKPollFreq.Name = "textBoxZKPollFreq";
            this.textBoxZKPollFreq.Size = new System.Drawing.Size(60, 20);
            this.textBoxZKPollFreq.TabIndex = 180;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(405, 45);
            this.label7.Name = "label7";
            this.label7.TabIndex = 181;
            this.label7.Text = "ms";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(6, 71);
            this.label6.Name = "label6";
            this.label6.TabIndex = 182;
            this.label6.Text = "Command:";
            // 
            // textBoxZKCommand
            // 
            this.textBoxZKCommand.Location = new System.Drawing.Point(90, 68);
            this.textBoxZKCommand.Name = "textBoxZKCommand";
            this.textBoxZKCommand.Size = new System.Drawing.Size(350, 20);
            this.textBoxZKCommand.TabIndex = 183;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(6, 97);
            this.label9.Name = "label9";
            this.label9.TabIndex = 184;
            this.label9.Text = "User:";
            // 
            // textBoxZKUser
            // 
            this.textBoxZKUser.Location = new System.Drawing.Point(90, 94);
            this.textBoxZKUser.Name = "textBoxZKUser";
            this.textBoxZKUser.Size = new System.Drawing.Size(150, 20);
            this.textBoxZKUser.TabIndex = 185;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(250, 97);
            this.label10.Name = "label10";
            this.label10.TabIndex = 186;
            this.label10.Text = "Password:";
            // 
            // textBoxZKPass
            // 
            this.textBoxZKPass.UseSystemPasswordChar = true;
            this.textBoxZKPass.Location = new System.Drawing.Point(320, 94);
            this.textBoxZKPass.Name = "textBoxZKPass";
            this.textBoxZKPass.Size = new System.Drawing.Size(100, 20);
            this.textBoxZKPass.TabIndex = 187;
            // 
            // panelConfigOptionsLikeSmCli
            // 
            this.panelConfigOptionsLikeSmCli.Controls.Add(this.groupBox6);
            this.panelConfigOptionsLikeSmCli.Controls.Add(this.groupBoxConfigCams);
            this.panelConfigOptionsLikeSmCli.Controls.Add(this.groupBoxConfigDevices);
            this.panelConfigOptionsLikeSmCli.Location = new System.Drawing.Point(3, 3);
            this.panelConfigOptionsLikeSmCli.Name = "panelConfigOptionsLikeSmCli";
            this.panelConfigOptionsLikeSmCli.Size = new System.Drawing.Size(452, 482);
            this.panelConfigOptionsLikeSmCli.TabIndex = 188;
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.label15);
            this.groupBox6.Controls.Add(this.textBoxMXPBHost);
            this.groupBox6.Controls.Add(this.label16);
            this.groupBox6.Controls.Add(this.textBoxMXPBPort);
            this.groupBox6.Controls.Add(this.label17);
            this.groupBox6.Controls.Add(this.buttonConfigReadIn);
            this.groupBox6.Controls.Add(this.buttonConfigSave);
            this.groupBox6.Controls.Add(this.buttonFormatConfig);
            this.groupBox6.Controls.Add(this.checkBoxSaveChangesOnExit);
            this.groupBox6.Location = new System.Drawing.Point(3, 3);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(446, 75);
            this.groupBox6.TabIndex = 189;
            this.groupBox6.Text = "Side Panel Connection";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(6, 22);
            this.label15.Name = "label15";
            this.label15.TabIndex = 190;
            this.label15.Text = "Host:";
            // 
            // textBoxMXPBHost
            // 
            this.textBoxMXPBHost.Location = new System.Drawing.Point(50, 19);
            this.textBoxMXPBHost.Name = "textBoxMXPBHost";
            this.textBoxMXPBHost.Size = new System.Drawing.Size(150, 20);
            this.textBoxMXPBHost.TabIndex = 191;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(210, 22);
            this.label16.Name = "label16";
            this.label16.TabIndex = 192;
            this.label16.Text = "Port:";
            // 
            // textBoxMXPBPort
            // 
            this.textBoxMXPBPort.Location = new System.Drawing.Point(245, 19);
            this.textBoxMXPBPort.Name = "textBoxMXPBPort";
            this.textBoxMXPBPort.Size = new System.Drawing.Size(60, 20);
            this.textBoxMXPBPort.TabIndex = 193;
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(315, 22);
            this.label17.Name = "label17";
            this.label17.TabIndex = 194;
            this.label17.Text = "(MXPBConfig.xml)";
            // 
            // buttonConfigReadIn
            // 
            this.buttonConfigReadIn.Location = new System.Drawing.Point(6, 45);
            this.buttonConfigReadIn.Name = "buttonConfigReadIn";
            this.buttonConfigReadIn.Size = new System.Drawing.Size(75, 23);
            this.buttonConfigReadIn.TabIndex = 195;
            this.buttonConfigReadIn.Text = "Read";
            this.buttonConfigReadIn.UseVisualStyleBackColor = true;
            this.buttonConfigReadIn.Click += new System.EventHandler(this.buttonConfigReadIn_Click);
            // 
            // buttonConfigSave
            // 
            this.buttonConfigSave.Location = new System.Drawing.Point(87, 45);
            this.buttonConfigSave.Name = "buttonConfigSave";
            this.buttonConfigSave.Size = new System.Drawing.Size(75, 23);
            this.buttonConfigSave.TabIndex = 196;
            this.buttonConfigSave.Text = "Save";
            this.buttonConfigSave.UseVisualStyleBackColor = true;
            this.buttonConfigSave.Click += new System.EventHandler(this.buttonConfigSave_Click);
            // 
            // buttonFormatConfig
            // 
            this.buttonFormatConfig.Location = new System.Drawing.Point(168, 45);
            this.buttonFormatConfig.Name = "buttonFormatConfig";
            this.buttonFormatConfig.Size = new System.Drawing.Size(75, 23);
            this.buttonFormatConfig.TabIndex = 197;
            this.buttonFormatConfig.Text = "Format";
            this.buttonFormatConfig.UseVisualStyleBackColor = true;
            this.buttonFormatConfig.Click += new System.EventHandler(this.buttonFormatConfig_Click);
            // 
            // checkBoxSaveChangesOnExit
            // 
            this.checkBoxSaveChangesOnExit.AutoSize = true;
            this.checkBoxSaveChangesOnExit.Location = new System.Drawing.Point(260, 49);
            this.checkBoxSaveChangesOnExit.Name = "checkBoxSaveChangesOnExit";
            this.checkBoxSaveChangesOnExit.TabIndex = 198;
            this.checkBoxSaveChangesOnExit.Text = "Save changes";
            this.checkBoxSaveChangesOnExit.UseVisualStyleBackColor = true;
            // 
            // groupBoxConfigCams
            // 
            this.groupBoxConfigCams.Controls.Add(this.label18);
            this.groupBoxConfigCams.Controls.Add(this.listBoxCamsAvailable);
            this.groupBoxConfigCams.Controls.Add(this.buttonActivate);
            this.groupBoxConfigCams.Controls.Add(this.buttonDeActivate);
            this.groupBoxConfigCams.Controls.Add(this.checkBoxMulti);
            this.groupBoxConfigCams.Controls.Add(this.label19);
            this.groupBoxConfigCams.Controls.Add(this.listBoxCamsActive);
            this.groupBoxConfigCams.Location = new System.Drawing.Point(3, 82);
            this.groupBoxConfigCams.Name = "groupBoxConfigCams";
            this.groupBoxConfigCams.Size = new System.Drawing.Size(446, 190);
            this.groupBoxConfigCams.TabIndex = 199;
            this.groupBoxConfigCams.Text = "Cameras";
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(6, 18);
            this.label18.Name = "label18";
            this.label18.TabIndex = 200;
            this.label18.Text = "Available:";
            // 
            // listBoxCamsAvailable
            // 
            this.listBoxCamsAvailable.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.listBoxCamsAvailable.Location = new System.Drawing.Point(6, 34);
            this.listBoxCamsAvailable.Name = "listBoxCamsAvailable";
            this.listBoxCamsAvailable.Size = new System.Drawing.Size(180, 147);
            this.listBoxCamsAvailable.TabIndex = 201;
            // 
            // buttonActivate
            // 
            this.buttonActivate.Location = new System.Drawing.Point(192, 70);
            this.buttonActivate.Name = "buttonActivate";
            this.buttonActivate.Size = new System.Drawing.Size(60, 23);
            this.buttonActivate.TabIndex = 202;
            this.buttonActivate.Text = ">>";
            this.buttonActivate.UseVisualStyleBackColor = true;
            this.buttonActivate.Click += new System.EventHandler(this.buttonActivate_Click);
            // 
            // buttonDeActivate
            // 
            this.buttonDeActivate.Location = new System.Drawing.Point(192, 100);
            this.buttonDeActivate.Name = "buttonDeActivate";
            this.buttonDeActivate.Size = new System.Drawing.Size(60, 23);
            this.buttonDeActivate.TabIndex = 203;
            this.buttonDeActivate.Text = "<<";
            this.buttonDeActivate.UseVisualStyleBackColor = true;
            this.buttonDeActivate.Click += new System.EventHandler(this.buttonDeActivate_Click);
            // 
            // checkBoxMulti
            // 
            this.checkBoxMulti.AutoSize = true;
            this.checkBoxMulti.Location = new System.Drawing.Point(192, 135);
            this.checkBoxMulti.Name = "checkBoxMulti";
            this.checkBoxMulti.TabIndex = 204;
            this.checkBoxMulti.Text = "Multi";
            this.checkBoxMulti.UseVisualStyleBackColor = true;
            this.checkBoxMulti.CheckedChanged += new System.EventHandler(this.checkBoxMulti_CheckedChanged);
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(258, 18);
            this.label19.Name = "label19";
            this.label19.TabIndex = 205;
            this.label19.Text = "Active:";
            // 
            // listBoxCamsActive
            // 
            this.listBoxCamsActive.Location = new System.Drawing.Point(258, 34);
            this.listBoxCamsActive.Name = "listBoxCamsActive";
            this.listBoxCamsActive.Size = new System.Drawing.Size(180, 147);
            this.listBoxCamsActive.TabIndex = 206;
            this.listBoxCamsActive.SelectedIndexChanged += new System.EventHandler(this.listBoxCamsActive_SelectedIndexChanged);
            // 
            // groupBoxConfigDevices
            // 
            this.groupBoxConfigDevices.Controls.Add(this.textBoxDeviceToAdd);
            this.groupBoxConfigDevices.Controls.Add(this.buttonDeviceAdd);
            this.groupBoxConfigDevices.Controls.Add(this.buttonDevSample);
            this.groupBoxConfigDevices.Controls.Add(this.buttonDevCopy);
            this.groupBoxConfigDevices.Controls.Add(this.buttonDeviceRemove);
            this.groupBoxConfigDevices.Controls.Add(this.listBoxDeviceNames);
            this.groupBoxConfigDevices.Controls.Add(this.checkBoxAdmit);
            this.groupBoxConfigDevices.Controls.Add(this.checkBoxOpen);
            this.groupBoxConfigDevices.Controls.Add(this.checkBoxClose);
            this.groupBoxConfigDevices.Controls.Add(this.checkBoxNormal);
            this.groupBoxConfigDevices.Location = new System.Drawing.Point(3, 276);
            this.groupBoxConfigDevices.Name = "groupBoxConfigDevices";
            this.groupBoxConfigDevices.Size = new System.Drawing.Size(446, 200);
            this.groupBoxConfigDevices.TabIndex = 207;
            this.groupBoxConfigDevices.Text = "Devices";
            // 
            // textBoxDeviceToAdd
            // 
            this.textBoxDeviceToAdd.Location = new System.Drawing.Point(6, 19);
            this.textBoxDeviceToAdd.Name = "textBoxDeviceToAdd";
            this.textBoxDeviceToAdd.Size = new System.Drawing.Size(150, 20);
            this.textBoxDeviceToAdd.TabIndex = 208;
            // 
            // buttonDeviceAdd
            // 
            this.buttonDeviceAdd.Location = new System.Drawing.Point(162, 18);
            this.buttonDeviceAdd.Name = "buttonDeviceAdd";
            this.buttonDeviceAdd.Size = new System.Drawing.Size(65, 23);
            this.buttonDeviceAdd.TabIndex = 209;
            this.buttonDeviceAdd.Text = "Add";
            this.buttonDeviceAdd.UseVisualStyleBackColor = true;
            this.buttonDeviceAdd.Click += new System.EventHandler(this.buttonDeviceAdd_Click);
            // 
            // buttonDevSample
            // 
            this.buttonDevSample.Location = new System.Drawing.Point(231, 18);
            this.buttonDevSample.Name = "buttonDevSample";
            this.buttonDevSample.Size = new System.Drawing.Size(65, 23);
            this.buttonDevSample.TabIndex = 210;
            this.buttonDevSample.Text = "Sample";
            this.buttonDevSample.UseVisualStyleBackColor = true;
            this.buttonDevSample.Click += new System.EventHandler(this.buttonDevSample_Click);
            // 
            // buttonDevCopy
            // 
            this.buttonDevCopy.Location = new System.Drawing.Point(300, 18);
            this.buttonDevCopy.Name = "buttonDevCopy";
            this.buttonDevCopy.Size = new System.Drawing.Size(65, 23);
            this.buttonDevCopy.TabIndex = 211;
            this.buttonDevCopy.Text = "Copy";
            this.buttonDevCopy.UseVisualStyleBackColor = true;
            this.buttonDevCopy.Click += new System.EventHandler(this.buttonDevCopy_Click);
            // 
            // buttonDeviceRemove
            // 
            this.buttonDeviceRemove.Location = new System.Drawing.Point(369, 18);
            this.buttonDeviceRemove.Name = "buttonDeviceRemove";
            this.buttonDeviceRemove.Size = new System.Drawing.Size(65, 23);
            this.buttonDeviceRemove.TabIndex = 212;
            this.buttonDeviceRemove.Text = "Remove";
            this.buttonDeviceRemove.UseVisualStyleBackColor = true;
            this.buttonDeviceRemove.Click += new System.EventHandler(this.buttonDeviceRemove_Click);
            // 
            // listBoxDeviceNames
            // 
            this.listBoxDeviceNames.Location = new System.Drawing.Point(6, 47);
            this.listBoxDeviceNames.Name = "listBoxDeviceNames";
            this.listBoxDeviceNames.Size = new System.Drawing.Size(296, 147);
            this.listBoxDeviceNames.TabIndex = 213;
            this.listBoxDeviceNames.SelectedIndexChanged += new System.EventHandler(this.listBoxDeviceNames_SelectedIndexChanged);
            // 
            // checkBoxAdmit
            // 
            this.checkBoxAdmit.Enabled = false;
            this.checkBoxAdmit.AutoSize = true;
            this.checkBoxAdmit.Location = new System.Drawing.Point(320, 50);
            this.checkBoxAdmit.Name = "checkBoxAdmit";
            this.checkBoxAdmit.TabIndex = 214;
            this.checkBoxAdmit.Text = "Admit";
            this.checkBoxAdmit.UseVisualStyleBackColor = true;
            this.checkBoxAdmit.CheckedChanged += new System.EventHandler(this.checkBoxAdmit_CheckedChanged);
            // 
            // checkBoxOpen
            // 
            this.checkBoxOpen.Enabled = false;
            this.checkBoxOpen.AutoSize = true;
            this.checkBoxOpen.Location = new System.Drawing.Point(320, 75);
            this.checkBoxOpen.Name = "checkBoxOpen";
            this.checkBoxOpen.TabIndex = 215;
            this.checkBoxOpen.Text = "Open";
            this.checkBoxOpen.UseVisualStyleBackColor = true;
            this.checkBoxOpen.CheckedChanged += new System.EventHandler(this.checkBoxOpen_CheckedChanged);
            // 
            // checkBoxClose
            // 
            this.checkBoxClose.Enabled = false;
            this.checkBoxClose.AutoSize = true;
            this.checkBoxClose.Location = new System.Drawing.Point(320, 100);
            this.checkBoxClose.Name = "checkBoxClose";
            this.checkBoxClose.TabIndex = 216;
            this.checkBoxClose.Text = "Close";
            this.checkBoxClose.UseVisualStyleBackColor = true;
            this.checkBoxClose.CheckedChanged += new System.EventHandler(this.checkBoxClose_CheckedChanged);
            // 
            // checkBoxNormal
            // 
            this.checkBoxNormal.Enabled = false;
            this.checkBoxNormal.AutoSize = true;
            this.checkBoxNormal.Location = new System.Drawing.Point(320, 125);
            this.checkBoxNormal.Name = "checkBoxNormal";
            this.checkBoxNormal.TabIndex = 217;
            this.checkBoxNormal.Text = "Normal";
            this.checkBoxNormal.UseVisualStyleBackColor = true;
            this.checkBoxNormal.CheckedChanged += new System.EventHandler(this.checkBoxNormal_CheckedChanged);
            // 
            // splitContainerAlarmRem1
            // 
            this.splitContainerAlarmRem1.Panel1.Controls.Add(this.buttonAVRefresh);
            this.splitContainerAlarmRem1.Panel1.Controls.Add(this.buttonInprogress);
            this.splitContainerAlarmRem1.Panel1.Controls.Add(this.buttonCompleted);
            this.splitContainerAlarmRem1.Panel1.Controls.Add(this.buttonRenew);
            this.splitContainerAlarmRem1.Panel1.Controls.Add(this.dataGridViewAlarm);
            this.splitContainerAlarmRem1.Panel2.Controls.Add(this.splitContainerAlarmRem2);
            this.splitContainerAlarmRem1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerAlarmRem1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainerAlarmRem1.Location = new System.Drawing.Point(3, 3);
            this.splitContainerAlarmRem1.Name = "splitContainerAlarmRem1";
            this.splitContainerAlarmRem1.Size = new System.Drawing.Size(456, 426);
            this.splitContainerAlarmRem1.TabIndex = 218;
            this.splitContainerAlarmRem1.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainerAlarmRem1_SplitterMoved);
            // 
            // buttonAVRefresh
            // 
            this.buttonAVRefresh.Location = new System.Drawing.Point(3, 3);
            this.buttonAVRefresh.Name = "buttonAVRefresh";
            this.buttonAVRefresh.Size = new System.Drawing.Size(75, 23);
            this.buttonAVRefresh.TabIndex = 219;
            this.buttonAVRefresh.Text = "Refresh";
            this.buttonAVRefresh.UseVisualStyleBackColor = true;
            this.buttonAVRefresh.Click += new System.EventHandler(this.buttonAVRefresh_Click);
            // 
            // buttonInprogress
            // 
            this.buttonInprogress.Enabled = false;
            this.buttonInprogress.Location = new System.Drawing.Point(84, 3);
            this.buttonInprogress.Name = "buttonInprogress";
            this.buttonInprogress.Size = new System.Drawing.Size(75, 23);
            this.buttonInprogress.TabIndex = 220;
            this.buttonInprogress.Text = "In Progress";
            this.buttonInprogress.UseVisualStyleBackColor = true;
            this.buttonInprogress.Click += new System.EventHandler(this.buttonInprogress_Click);
            // 
            // buttonCompleted
            // 
            this.buttonCompleted.Enabled = false;
            this.buttonCompleted.Location = new System.Drawing.Point(165, 3);
            this.buttonCompleted.Name = "buttonCompleted";
            this.buttonCompleted.Size = new System.Drawing.Size(75, 23);
            this.buttonCompleted.TabIndex = 221;
            this.buttonCompleted.Text = "Completed";
            this.buttonCompleted.UseVisualStyleBackColor = true;
            this.buttonCompleted.Click += new System.EventHandler(this.buttonCompleted_Click_1);
            // 
            // buttonRenew
            // 
            this.buttonRenew.Location = new System.Drawing.Point(246, 3);
            this.buttonRenew.Name = "buttonRenew";
            this.buttonRenew.Size = new System.Drawing.Size(75, 23);
            this.buttonRenew.TabIndex = 222;
            this.buttonRenew.Text = "Renew";
            this.buttonRenew.UseVisualStyleBackColor = true;
            this.buttonRenew.Click += new System.EventHandler(this.buttonRenew_Click);
            // 
            // dataGridViewAlarm
            // 
            this.dataGridViewAlarm.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridViewAlarm.AllowUserToAddRows = false;
            this.dataGridViewAlarm.ReadOnly = true;
            this.dataGridViewAlarm.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewAlarm.MultiSelect = false;
            this.dataGridViewAlarm.Location = new System.Drawing.Point(3, 32);
            this.dataGridViewAlarm.Name = "dataGridViewAlarm";
            this.dataGridViewAlarm.Size = new System.Drawing.Size(450, 180);
            this.dataGridViewAlarm.TabIndex = 223;
            this.dataGridViewAlarm.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.OnCellClick);
            this.dataGridViewAlarm.RowEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewAlarm_RowEnter);
            // 
            // splitContainerAlarmRem2
            // 
            this.splitContainerAlarmRem2.Panel1.Controls.Add(this.groupBoxHistory);
            this.splitContainerAlarmRem2.Panel2.Controls.Add(this.groupBoxTimers);
            this.splitContainerAlarmRem2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerAlarmRem2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainerAlarmRem2.Location = new System.Drawing.Point(0, 0);
            this.splitContainerAlarmRem2.Name = "splitContainerAlarmRem2";
            this.splitContainerAlarmRem2.Size = new System.Drawing.Size(456, 205);
            this.splitContainerAlarmRem2.TabIndex = 224;
            this.splitContainerAlarmRem2.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainerAlarmRem2_SplitterMoved);
            // 
            // groupBoxHistory
            // 
            this.groupBoxHistory.Controls.Add(this.buttonGetAlarmHistory);
            this.groupBoxHistory.Controls.Add(this.checkBoxAutoHistory);
            this.groupBoxHistory.Controls.Add(this.dataGridViewHistory);
            this.groupBoxHistory.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxHistory.Location = new System.Drawing.Point(0, 0);
            this.groupBoxHistory.Name = "groupBoxHistory";
            this.groupBoxHistory.Size = new System.Drawing.Size(456, 130);
            this.groupBoxHistory.TabIndex = 225;
            this.groupBoxHistory.Text = "Alarm History";
            // 
            // buttonGetAlarmHistory
            // 
            this.buttonGetAlarmHistory.Location = new System.Drawing.Point(6, 16);
            this.buttonGetAlarmHistory.Name = "buttonGetAlarmHistory";
            this.buttonGetAlarmHistory.Size = new System.Drawing.Size(90, 23);
            this.buttonGetAlarmHistory.TabIndex = 226;
            this.buttonGetAlarmHistory.Text = "Get History";
            this.buttonGetAlarmHistory.UseVisualStyleBackColor = true;
            this.buttonGetAlarmHistory.Click += new System.EventHandler(this.buttonGetAlarmHistory_Click);
            // 
            // checkBoxAutoHistory
            // 
            this.checkBoxAutoHistory.AutoSize = true;
            this.checkBoxAutoHistory.Location = new System.Drawing.Point(105, 20);
            this.checkBoxAutoHistory.Name = "checkBoxAutoHistory";
            this.checkBoxAutoHistory.TabIndex = 227;
            this.checkBoxAutoHistory.Text = "Automatic";
            this.checkBoxAutoHistory.UseVisualStyleBackColor = true;
            this.checkBoxAutoHistory.CheckedChanged += new System.EventHandler(this.checkBoxAutoHistory_CheckedChanged);
            // 
            // dataGridViewHistory
            // 
            this.dataGridViewHistory.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridViewHistory.AllowUserToAddRows = false;
            this.dataGridViewHistory.ReadOnly = true;
            this.dataGridViewHistory.Location = new System.Drawing.Point(6, 44);
            this.dataGridViewHistory.Name = "dataGridViewHistory";
            this.dataGridViewHistory.Size = new System.Drawing.Size(444, 80);
            this.dataGridViewHistory.TabIndex = 228;
            // 
            // groupBoxTimers
            // 
            this.groupBoxTimers.Controls.Add(this.comboBoxEmailTimers);
            this.groupBoxTimers.Controls.Add(this.buttonSendSelected);
            this.groupBoxTimers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxTimers.Location = new System.Drawing.Point(0, 0);
            this.groupBoxTimers.Name = "groupBoxTimers";
            this.groupBoxTimers.Size = new System.Drawing.Size(456, 70);
            this.groupBoxTimers.TabIndex = 229;
            this.groupBoxTimers.Text = "E-mail Timers";
            // 
            // comboBoxEmailTimers
            // 
            this.comboBoxEmailTimers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxEmailTimers.Location = new System.Drawing.Point(6, 19);
            this.comboBoxEmailTimers.Name = "comboBoxEmailTimers";
            this.comboBoxEmailTimers.Size = new System.Drawing.Size(344, 21);
            this.comboBoxEmailTimers.TabIndex = 230;
            this.comboBoxEmailTimers.SelectedIndexChanged += new System.EventHandler(this.comboBoxEmailTimers_SelectedIndexChanged);
            // 
            // buttonSendSelected
            // 
            this.buttonSendSelected.Location = new System.Drawing.Point(356, 18);
            this.buttonSendSelected.Name = "buttonSendSelected";
            this.buttonSendSelected.Size = new System.Drawing.Size(94, 23);
            this.buttonSendSelected.TabIndex = 231;
            this.buttonSendSelected.Text = "Send Selected";
            this.buttonSendSelected.UseVisualStyleBackColor = true;
            this.buttonSendSelected.Click += new System.EventHandler(this.buttonSendSelected_Click);
            // 
            // dataGridViewUsers
            // 
            this.dataGridViewUsers.AllowUserToAddRows = false;
            this.dataGridViewUsers.Location = new System.Drawing.Point(6, 6);
            this.dataGridViewUsers.Name = "dataGridViewUsers";
            this.dataGridViewUsers.Size = new System.Drawing.Size(446, 240);
            this.dataGridViewUsers.TabIndex = 232;
            // 
            // buttonSettingsSave2
            // 
            this.buttonSettingsSave2.Location = new System.Drawing.Point(6, 252);
            this.buttonSettingsSave2.Name = "buttonSettingsSave2";
            this.buttonSettingsSave2.Size = new System.Drawing.Size(75, 23);
            this.buttonSettingsSave2.TabIndex = 233;
            this.buttonSettingsSave2.Text = "Save";
            this.buttonSettingsSave2.UseVisualStyleBackColor = true;
            this.buttonSettingsSave2.Click += new System.EventHandler(this.buttonSettingsSave2_Click);
            // 
            // groupBoxEmail
            // 
            this.groupBoxEmail.Controls.Add(this.label23);
            this.groupBoxEmail.Controls.Add(this.textBoxEmailSrvr);
            this.groupBoxEmail.Controls.Add(this.label24);
            this.groupBoxEmail.Controls.Add(this.textBoxEmailPort);
            this.groupBoxEmail.Controls.Add(this.checkBoxEmailSSL);
            this.groupBoxEmail.Controls.Add(this.label25);
            this.groupBoxEmail.Controls.Add(this.textBoxEmailFrom);
            this.groupBoxEmail.Controls.Add(this.label28);
            this.groupBoxEmail.Controls.Add(this.textBoxEmailSubject);
            this.groupBoxEmail.Controls.Add(this.label29);
            this.groupBoxEmail.Controls.Add(this.textBoxEmailUser);
            this.groupBoxEmail.Controls.Add(this.label27);
            this.groupBoxEmail.Controls.Add(this.textBoxEmailPass);
            this.groupBoxEmail.Controls.Add(this.buttonTestEmail);
            this.groupBoxEmail.Location = new System.Drawing.Point(6, 280);
            this.groupBoxEmail.Name = "groupBoxEmail";
            this.groupBoxEmail.Size = new System.Drawing.Size(446, 130);
            this.groupBoxEmail.TabIndex = 234;
            this.groupBoxEmail.Text = "E-mail";
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.Location = new System.Drawing.Point(6, 22);
            this.label23.Name = "label23";
            this.label23.TabIndex = 235;
            this.label23.Text = "Server:";
            // 
            // textBoxEmailSrvr
            // 
            this.textBoxEmailSrvr.Location = new System.Drawing.Point(70, 19);
            this.textBoxEmailSrvr.Name = "textBoxEmailSrvr";
            this.textBoxEmailSrvr.Size = new System.Drawing.Size(150, 20);
            this.textBoxEmailSrvr.TabIndex = 236;
            // 
            // label24
            // 
            this.label24.AutoSize = true;
            this.label24.Location = new System.Drawing.Point(230, 22);
            this.label24.Name = "label24";
            this.label24.TabIndex = 237;
            this.label24.Text = "Port:";
            // 
            // textBoxEmailPort
            // 
            this.textBoxEmailPort.Location = new System.Drawing.Point(265, 19);
            this.textBoxEmailPort.Name = "textBoxEmailPort";
            this.textBoxEmailPort.Size = new System.Drawing.Size(50, 20);
            this.textBoxEmailPort.TabIndex = 238;
            // 
            // checkBoxEmailSSL
            // 
            this.checkBoxEmailSSL.AutoSize = true;
            this.checkBoxEmailSSL.Location = new System.Drawing.Point(330, 21);
            this.checkBoxEmailSSL.Name = "checkBoxEmailSSL";
            this.checkBoxEmailSSL.TabIndex = 239;
            this.checkBoxEmailSSL.Text = "SSL";
            this.checkBoxEmailSSL.UseVisualStyleBackColor = true;
            // 
            // label25
            // 
            this.label25.AutoSize = true;
            this.label25.Location = new System.Drawing.Point(6, 48);
            this.label25.Name = "label25";
            this.label25.TabIndex = 240;
            this.label25.Text = "From:";
            // 
            // textBoxEmailFrom
            // 
            this.textBoxEmailFrom.Location = new System.Drawing.Point(70, 45);
            this.textBoxEmailFrom.Name = "textBoxEmailFrom";
            this.textBoxEmailFrom.Size = new System.Drawing.Size(150, 20);
            this.textBoxEmailFrom.TabIndex = 241;
            // 
            // label28
            // 
            this.label28.AutoSize = true;
            this.label28.Location = new System.Drawing.Point(230, 48);
            this.label28.Name = "label28";
            this.label28.TabIndex = 242;
            this.label28.Text = "Subject:";
            // 
            // textBoxEmailSubject
            // 
            this.textBoxEmailSubject.Location = new System.Drawing.Point(290, 45);
            this.textBoxEmailSubject.Name = "textBoxEmailSubject";
            this.textBoxEmailSubject.Size = new System.Drawing.Size(150, 20);
            this.textBoxEmailSubject.TabIndex = 243;
            // 
            // label29
            // 
            this.label29.AutoSize = true;
            this.label29.Location = new System.Drawing.Point(6, 74);
            this.label29.Name = "label29";
            this.label29.TabIndex = 244;
            this.label29.Text = "User:";
            // 
            // textBoxEmailUser
            // 
            this.textBoxEmailUser.Location = new System.Drawing.Point(70, 71);
            this.textBoxEmailUser.Name = "textBoxEmailUser";
            this.textBoxEmailUser.Size = new System.Drawing.Size(150, 20);
            this.textBoxEmailUser.TabIndex = 245;
            // 
            // label27
            // 
            this.label27.AutoSize = true;
            this.label27.Location = new System.Drawing.Point(230, 74);
            this.label27.Name = "label27";
            this.label27.TabIndex = 246;
            this.label27.Text = "Password:";
            // 
            // textBoxEmailPass
            // 
            this.textBoxEmailPass.UseSystemPasswordChar = true;
            this.textBoxEmailPass.Location = new System.Drawing.Point(290, 71);
            this.textBoxEmailPass.Name = "textBoxEmailPass";
            this.textBoxEmailPass.Size = new System.Drawing.Size(150, 20);
            this.textBoxEmailPass.TabIndex = 247;
            // 
            // buttonTestEmail
            // 
            this.buttonTestEmail.Location = new System.Drawing.Point(6, 98);
            this.buttonTestEmail.Name = "buttonTestEmail";
            this.buttonTestEmail.Size = new System.Drawing.Size(90, 23);
            this.buttonTestEmail.TabIndex = 248;
            this.buttonTestEmail.Text = "Test E-mail";
            this.buttonTestEmail.UseVisualStyleBackColor = true;
            this.buttonTestEmail.Click += new System.EventHandler(this.buttonTestEmail_Click);
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.buttonTestsDisconnect85);
            this.groupBox7.Controls.Add(this.buttonTestsDisconnect86);
            this.groupBox7.Controls.Add(this.buttonTestsDisconnect85and86);
            this.groupBox7.Location = new System.Drawing.Point(6, 6);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Size = new System.Drawing.Size(446, 50);
            this.groupBox7.TabIndex = 249;
            this.groupBox7.Text = "Disconnect";
            // 
            // buttonTestsDisconnect85
            // 
            this.buttonTestsDisconnect85.Location = new System.Drawing.Point(6, 17);
            this.buttonTestsDisconnect85.Name = "buttonTestsDisconnect85";
            this.buttonTestsDisconnect85.Size = new System.Drawing.Size(100, 23);
            this.buttonTestsDisconnect85.TabIndex = 250;
            this.buttonTestsDisconnect85.Text = "Port 85";
            this.buttonTestsDisconnect85.UseVisualStyleBackColor = true;
            this.buttonTestsDisconnect85.Click += new System.EventHandler(this.buttonTestsDisconnect85_Click);
            // 
            // buttonTestsDisconnect86
            // 
            this.buttonTestsDisconnect86.Location = new System.Drawing.Point(112, 17);
            this.buttonTestsDisconnect86.Name = "buttonTestsDisconnect86";
            this.buttonTestsDisconnect86.Size = new System.Drawing.Size(100, 23);
            this.buttonTestsDisconnect86.TabIndex = 251;
            this.buttonTestsDisconnect86.Text = "Port 86";
            this.buttonTestsDisconnect86.UseVisualStyleBackColor = true;
            this.buttonTestsDisconnect86.Click += new System.EventHandler(this.buttonTestsDisconnect86_Click);
            // 
            // buttonTestsDisconnect85and86
            // 
            this.buttonTestsDisconnect85and86.Location = new System.Drawing.Point(218, 17);
            this.buttonTestsDisconnect85and86.Name = "buttonTestsDisconnect85and86";
            this.buttonTestsDisconnect85and86.Size = new System.Drawing.Size(100, 23);
            this.buttonTestsDisconnect85and86.TabIndex = 252;
            this.buttonTestsDisconnect85and86.Text = "Ports 85 and 86";
            this.buttonTestsDisconnect85and86.UseVisualStyleBackColor = true;
            this.buttonTestsDisconnect85and86.Click += new System.EventHandler(this.buttonTestsDisconnect85and86_Click);
            // 
            // panelHideMipEvntGen
            // 
            this.panelHideMipEvntGen.Controls.Add(this.groupBox2);
            this.panelHideMipEvntGen.Location = new System.Drawing.Point(6, 60);
            this.panelHideMipEvntGen.Name = "panelHideMipEvntGen";
            this.panelHideMipEvntGen.Size = new System.Drawing.Size(446, 210);
            this.panelHideMipEvntGen.TabIndex = 253;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label11);
            this.groupBox2.Controls.Add(this.comboBoxMipItemName);
            this.groupBox2.Controls.Add(this.buttonMipFillItems);
            this.groupBox2.Controls.Add(this._buttonMipSelectItem);
            this.groupBox2.Controls.Add(this._labelEvent);
            this.groupBox2.Controls.Add(this._textBoxEventName);
            this.groupBox2.Controls.Add(this._labelEventType);
            this.groupBox2.Controls.Add(this._textBoxEventType);
            this.groupBox2.Controls.Add(this._labelMessage);
            this.groupBox2.Controls.Add(this._textBoxMessage);
            this.groupBox2.Controls.Add(this.label12);
            this.groupBox2.Controls.Add(this.pictureBoxSample);
            this.groupBox2.Controls.Add(this.buttonMipImgSelect);
            this.groupBox2.Controls.Add(this.buttonMipSendEvent);
            this.groupBox2.Controls.Add(this.buttonMipSendAlarm);
            this.groupBox2.Location = new System.Drawing.Point(0, 0);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(446, 210);
            this.groupBox2.TabIndex = 254;
            this.groupBox2.Text = "Send Event or Alarm";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(6, 22);
            this.label11.Name = "label11";
            this.label11.TabIndex = 255;
            this.label11.Text = "Item:";
            // 
            // comboBoxMipItemName
            // 
            this.comboBoxMipItemName.Items.AddRange(new object[] {
            "Camera 1",
            "Device 1"});
            this.comboBoxMipItemName.Location = new System.Drawing.Point(80, 19);
            this.comboBoxMipItemName.Name = "comboBoxMipItemName";
            this.comboBoxMipItemName.Size = new System.Drawing.Size(150, 21);
            this.comboBoxMipItemName.TabIndex = 256;
            // 
            // buttonMipFillItems
            // 
            this.buttonMipFillItems.Location = new System.Drawing.Point(236, 18);
            this.buttonMipFillItems.Name = "buttonMipFillItems";
            this.buttonMipFillItems.Size = new System.Drawing.Size(50, 23);
            this.buttonMipFillItems.TabIndex = 257;
            this.buttonMipFillItems.Text = "Fill";
            this.buttonMipFillItems.UseVisualStyleBackColor = true;
            // 
            // _buttonMipSelectItem
            // 
            this._buttonMipSelectItem.Location = new System.Drawing.Point(292, 18);
            this._buttonMipSelectItem.Name = "_buttonMipSelectItem";
            this._buttonMipSelectItem.Size = new System.Drawing.Size(148, 23);
            this._buttonMipSelectItem.TabIndex = 258;
            this._buttonMipSelectItem.Text = "Select Item...";
            this._buttonMipSelectItem.UseVisualStyleBackColor = true;
            this._buttonMipSelectItem.Click += new System.EventHandler(this._buttonMipSelectItem_Click);
            // 
            // _labelEvent
            // 
            this._labelEvent.AutoSize = true;
            this._labelEvent.Location = new System.Drawing.Point(6, 48);
            this._labelEvent.Name = "_labelEvent";
            this._labelEvent.TabIndex = 259;
            this._labelEvent.Text = "Event name:";
            // 
            // _textBoxEventName
            // 
            this._textBoxEventName.Location = new System.Drawing.Point(80, 45);
            this._textBoxEventName.Name = "_textBoxEventName";
            this._textBoxEventName.Size = new System.Drawing.Size(150, 20);
            this._textBoxEventName.TabIndex = 260;
            // 
            // _labelEventType
            // 
            this._labelEventType.AutoSize = true;
            this._labelEventType.Location = new System.Drawing.Point(6, 74);
            this._labelEventType.Name = "_labelEventType";
            this._labelEventType.TabIndex = 261;
            this._labelEventType.Text = "Event type:";
            // 
            // _textBoxEventType
            // 
            this._textBoxEventType.Location = new System.Drawing.Point(80, 71);
            this._textBoxEventType.Name = "_textBoxEventType";
            this._textBoxEventType.Size = new System.Drawing.Size(150, 20);
            this._textBoxEventType.TabIndex = 262;
            // 
            // _labelMessage
            // 
            this._labelMessage.AutoSize = true;
            this._labelMessage.Location = new System.Drawing.Point(6, 100);
            this._labelMessage.Name = "_labelMessage";
            this._labelMessage.TabIndex = 263;
            this._labelMessage.Text = "Message:";
            // 
            // _textBoxMessage
            // 
            this._textBoxMessage.Location = new System.Drawing.Point(80, 97);
            this._textBoxMessage.Name = "_textBoxMessage";
            this._textBoxMessage.Size = new System.Drawing.Size(150, 20);
            this._textBoxMessage.TabIndex = 264;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(236, 48);
            this.label12.Name = "label12";
            this.label12.TabIndex = 265;
            this.label12.Text = "Image:";
            // 
            // pictureBoxSample
            // 
            this.pictureBoxSample.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBoxSample.Location = new System.Drawing.Point(292, 45);
            this.pictureBoxSample.Name = "pictureBoxSample";
            this.pictureBoxSample.Size = new System.Drawing.Size(148, 100);
            this.pictureBoxSample.TabIndex = 266;
            // 
            // buttonMipImgSelect
            // 
            this.buttonMipImgSelect.Location = new System.Drawing.Point(236, 70);
            this.buttonMipImgSelect.Name = "buttonMipImgSelect";
            this.buttonMipImgSelect.Size = new System.Drawing.Size(52, 23);
            this.buttonMipImgSelect.TabIndex = 267;
            this.buttonMipImgSelect.Text = "Image...";
            this.buttonMipImgSelect.UseVisualStyleBackColor = true;
            this.buttonMipImgSelect.Click += new System.EventHandler(this.buttonMipImgSelect_Click);
            // 
            // buttonMipSendEvent
            // 
            this.buttonMipSendEvent.Location = new System.Drawing.Point(80, 130);
            this.buttonMipSendEvent.Name = "buttonMipSendEvent";
            this.buttonMipSendEvent.Size = new System.Drawing.Size(95, 23);
            this.buttonMipSendEvent.TabIndex = 268;
            this.buttonMipSendEvent.Text = "Send Event";
            this.buttonMipSendEvent.UseVisualStyleBackColor = true;
            this.buttonMipSendEvent.Click += new System.EventHandler(this.buttonMipSendEvent_Click);
            // 
            // buttonMipSendAlarm
            // 
            this.buttonMipSendAlarm.Location = new System.Drawing.Point(185, 130);
            this.buttonMipSendAlarm.Name = "buttonMipSendAlarm";
            this.buttonMipSendAlarm.Size = new System.Drawing.Size(95, 23);
            this.buttonMipSendAlarm.TabIndex = 269;
            this.buttonMipSendAlarm.Text = "Send Alarm";
            this.buttonMipSendAlarm.UseVisualStyleBackColor = true;
            this.buttonMipSendAlarm.Click += new System.EventHandler(this.buttonMipSendAlarm_Click);
            // 
            // panelHideAlarmViewer
            // 
            this.panelHideAlarmViewer.Controls.Add(this.buttonClose);
            this.panelHideAlarmViewer.Controls.Add(this.button3);
            this.panelHideAlarmViewer.Location = new System.Drawing.Point(6, 274);
            this.panelHideAlarmViewer.Name = "panelHideAlarmViewer";
            this.panelHideAlarmViewer.Size = new System.Drawing.Size(446, 40);
            this.panelHideAlarmViewer.TabIndex = 270;
            // 
            // buttonClose
            // 
            this.buttonClose.Location = new System.Drawing.Point(6, 8);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 23);
            this.buttonClose.TabIndex = 271;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(87, 8);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(75, 23);
            this.button3.TabIndex = 272;
            this.button3.Text = "In Progress";
            this.button3.UseVisualStyleBackColor = true;
            // 
            // panelHideZKBrowser
            // 
            this.panelHideZKBrowser.Location = new System.Drawing.Point(6, 318);
            this.panelHideZKBrowser.Name = "panelHideZKBrowser";
            this.panelHideZKBrowser.Size = new System.Drawing.Size(446, 100);
            this.panelHideZKBrowser.TabIndex = 273;
            // 
            // panelAbout
            // 
            this.panelAbout.Controls.Add(this.tableLayoutPanel1);
            this.panelAbout.Controls.Add(this.pictureBoxAboutLogo2ApTch);
            this.panelAbout.Controls.Add(this.pictureBoxAboutLogo3Qntm);
            this.panelAbout.Controls.Add(this.pictureBoxAboutLogo1Ison);
            this.panelAbout.Controls.Add(this.pictureBox2DeletableControl);
            this.panelAbout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelAbout.Location = new System.Drawing.Point(3, 3);
            this.panelAbout.Name = "panelAbout";
            this.panelAbout.Size = new System.Drawing.Size(456, 426);
            this.panelAbout.TabIndex = 274;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Controls.Add(this.panelAboutLogo1);
            this.tableLayoutPanel1.Controls.Add(this.pictureBoxAboutLogo1MX);
            this.tableLayoutPanel1.Controls.Add(this.labelAboutTitle);
            this.tableLayoutPanel1.Controls.Add(this.labelAboutAppVersion);
            this.tableLayoutPanel1.Controls.Add(this.labelAboutText);
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel2);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowCount = 6;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.Size = new System.Drawing.Size(456, 426);
            this.tableLayoutPanel1.TabIndex = 275;
            // 
            // panelAboutLogo1
            // 
            this.panelAboutLogo1.Location = new System.Drawing.Point(3, 3);
            this.panelAboutLogo1.Name = "panelAboutLogo1";
            this.panelAboutLogo1.Size = new System.Drawing.Size(450, 9);
            this.panelAboutLogo1.TabIndex = 276;
            // 
            // pictureBoxAboutLogo1MX
            // 
            this.pictureBoxAboutLogo1MX.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBoxAboutLogo1MX.Location = new System.Drawing.Point(3, 18);
            this.pictureBoxAboutLogo1MX.Name = "pictureBoxAboutLogo1MX";
            this.pictureBoxAboutLogo1MX.Size = new System.Drawing.Size(450, 60);
            this.pictureBoxAboutLogo1MX.TabIndex = 277;
            // 
            // labelAboutTitle
            // 
            this.labelAboutTitle.Font = new System.Drawing.Font("Tahoma", 16F, System.Drawing.FontStyle.Bold);
            this.labelAboutTitle.AutoSize = true;
            this.labelAboutTitle.Location = new System.Drawing.Point(3, 84);
            this.labelAboutTitle.Name = "labelAboutTitle";
            this.labelAboutTitle.TabIndex = 278;
            this.labelAboutTitle.Text = "MELRAVIA IM-ACX";
            // 
            // labelAboutAppVersion
            // 
            this.labelAboutAppVersion.AutoSize = true;
            this.labelAboutAppVersion.Location = new System.Drawing.Point(3, 115);
            this.labelAboutAppVersion.Name = "labelAboutAppVersion";
            this.labelAboutAppVersion.TabIndex = 279;
            this.labelAboutAppVersion.Text = "Version";
            // 
            // labelAboutText
            // 
            this.labelAboutText.AutoSize = true;
            this.labelAboutText.Location = new System.Drawing.Point(3, 135);
            this.labelAboutText.Name = "labelAboutText";
            this.labelAboutText.TabIndex = 280;
            this.labelAboutText.Text = "";
            // 
            // flowLayoutPanel2
            // 
            this.flowLayoutPanel2.Controls.Add(this.linkLabelElroTorSite);
            this.flowLayoutPanel2.Controls.Add(this.labelElroTorEmail);
            this.flowLayoutPanel2.Controls.Add(this.linkLabelElroTorEmail);
            this.flowLayoutPanel2.Controls.Add(this.label1);
            this.flowLayoutPanel2.Controls.Add(this.linkLabelLicenseView);
            this.flowLayoutPanel2.Controls.Add(this.label3);
            this.flowLayoutPanel2.AutoSize = true;
            this.flowLayoutPanel2.Location = new System.Drawing.Point(3, 200);
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            this.flowLayoutPanel2.Size = new System.Drawing.Size(450, 60);
            this.flowLayoutPanel2.TabIndex = 281;
            // 
            // linkLabelElroTorSite
            // 
            this.linkLabelElroTorSite.AutoSize = true;
            this.linkLabelElroTorSite.Name = "linkLabelElroTorSite";
            this.linkLabelElroTorSite.TabIndex = 282;
            this.linkLabelElroTorSite.Text = "www.vendor.example";
            this.linkLabelElroTorSite.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelElroTorSite_LinkClicked);
            // 
            // labelElroTorEmail
            // 
            this.labelElroTorEmail.AutoSize = true;
            this.labelElroTorEmail.Name = "labelElroTorEmail";
            this.labelElroTorEmail.TabIndex = 283;
            this.labelElroTorEmail.Text = "E-mail:";
            // 
            // linkLabelElroTorEmail
            // 
            this.linkLabelElroTorEmail.AutoSize = true;
            this.linkLabelElroTorEmail.Name = "linkLabelElroTorEmail";
            this.linkLabelElroTorEmail.TabIndex = 284;
            this.linkLabelElroTorEmail.Text = "sales@vendor.example";
            this.linkLabelElroTorEmail.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelElroTorEmail_LinkClicked);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Name = "label1";
            this.label1.TabIndex = 285;
            this.label1.Text = "|";
            // 
            // linkLabelLicenseView
            // 
            this.linkLabelLicenseView.AutoSize = true;
            this.linkLabelLicenseView.Name = "linkLabelLicenseView";
            this.linkLabelLicenseView.TabIndex = 286;
            this.linkLabelLicenseView.Text = "View licence file";
            this.linkLabelLicenseView.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelLicenseView_LinkClicked);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Name = "label3";
            this.label3.TabIndex = 287;
            this.label3.Text = "";
            // 
            // pictureBoxAboutLogo2ApTch
            // 
            this.pictureBoxAboutLogo2ApTch.Visible = false;
            this.pictureBoxAboutLogo2ApTch.Location = new System.Drawing.Point(6, 340);
            this.pictureBoxAboutLogo2ApTch.Name = "pictureBoxAboutLogo2ApTch";
            this.pictureBoxAboutLogo2ApTch.Size = new System.Drawing.Size(120, 60);
            this.pictureBoxAboutLogo2ApTch.TabIndex = 288;
            // 
            // pictureBoxAboutLogo3Qntm
            // 
            this.pictureBoxAboutLogo3Qntm.Visible = false;
            this.pictureBoxAboutLogo3Qntm.Location = new System.Drawing.Point(140, 340);
            this.pictureBoxAboutLogo3Qntm.Name = "pictureBoxAboutLogo3Qntm";
            this.pictureBoxAboutLogo3Qntm.Size = new System.Drawing.Size(120, 60);
            this.pictureBoxAboutLogo3Qntm.TabIndex = 289;
            // 
            // pictureBoxAboutLogo1Ison
            // 
            this.pictureBoxAboutLogo1Ison.Visible = false;
            this.pictureBoxAboutLogo1Ison.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxAboutLogo1Ison.Image")));
            this.pictureBoxAboutLogo1Ison.Location = new System.Drawing.Point(280, 340);
            this.pictureBoxAboutLogo1Ison.Name = "pictureBoxAboutLogo1Ison";
            this.pictureBoxAboutLogo1Ison.Size = new System.Drawing.Size(64, 64);
            this.pictureBoxAboutLogo1Ison.TabIndex = 290;
            // 
            // pictureBox2DeletableControl
            // 
            this.pictureBox2DeletableControl.Visible = false;
            this.pictureBox2DeletableControl.Location = new System.Drawing.Point(360, 340);
            this.pictureBox2DeletableControl.Name = "pictureBox2DeletableControl";
            this.pictureBox2DeletableControl.Size = new System.Drawing.Size(32, 32);
            this.pictureBox2DeletableControl.TabIndex = 291;
            // 
            // flowStatusStripAcm
            // 
            this.flowStatusStripAcm.Controls.Add(this.labelSBarMilestoneSubSys);
            this.flowStatusStripAcm.Controls.Add(this.pictureBoxStatC88);
            this.flowStatusStripAcm.Controls.Add(this.pictureBoxStatC89);
            this.flowStatusStripAcm.Controls.Add(this.labelStatMX);
            this.flowStatusStripAcm.Controls.Add(this.label50);
            this.flowStatusStripAcm.Controls.Add(this.labelSBarExtSysName);
            this.flowStatusStripAcm.Controls.Add(this.pictureBoxMelraviaRemote);
            this.flowStatusStripAcm.Controls.Add(this.pictureBoxMelraviaListener);
            this.flowStatusStripAcm.Controls.Add(this.labelSBarSrvcChannel);
            this.flowStatusStripAcm.Controls.Add(this.labelStatWcf);
            this.flowStatusStripAcm.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.flowStatusStripAcm.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.flowStatusStripAcm.Location = new System.Drawing.Point(0, 458);
            this.flowStatusStripAcm.Name = "flowStatusStripAcm";
            this.flowStatusStripAcm.Size = new System.Drawing.Size(470, 24);
            this.flowStatusStripAcm.TabIndex = 292;
            // 
            // labelSBarMilestoneSubSys
            // 
            this.labelSBarMilestoneSubSys.Margin = new System.Windows.Forms.Padding(3, 4, 0, 0);
            this.labelSBarMilestoneSubSys.AutoSize = true;
            this.labelSBarMilestoneSubSys.Name = "labelSBarMilestoneSubSys";
            this.labelSBarMilestoneSubSys.TabIndex = 293;
            this.labelSBarMilestoneSubSys.Text = "Plug-in:";
            // 
            // pictureBoxStatC88
            // 
            this.pictureBoxStatC88.Margin = new System.Windows.Forms.Padding(1, 2, 1, 0);
            this.pictureBoxStatC88.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxStatC88.Image")));
            this.pictureBoxStatC88.Name = "pictureBoxStatC88";
            this.pictureBoxStatC88.Size = new System.Drawing.Size(16, 16);
            this.pictureBoxStatC88.TabIndex = 294;
            // 
            // pictureBoxStatC89
            // 
            this.pictureBoxStatC89.Margin = new System.Windows.Forms.Padding(1, 2, 1, 0);
            this.pictureBoxStatC89.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxStatC89.Image")));
            this.pictureBoxStatC89.Name = "pictureBoxStatC89";
            this.pictureBoxStatC89.Size = new System.Drawing.Size(16, 16);
            this.pictureBoxStatC89.TabIndex = 295;
            // 
            // labelStatMX
            // 
            this.labelStatMX.Margin = new System.Windows.Forms.Padding(3, 4, 0, 0);
            this.labelStatMX.AutoSize = true;
            this.labelStatMX.Name = "labelStatMX";
            this.labelStatMX.TabIndex = 296;
            this.labelStatMX.Text = "";
            // 
            // label50
            // 
            this.label50.Margin = new System.Windows.Forms.Padding(3, 4, 0, 0);
            this.label50.AutoSize = true;
            this.label50.Name = "label50";
            this.label50.TabIndex = 297;
            this.label50.Text = "|";
            // 
            // labelSBarExtSysName
            // 
            this.labelSBarExtSysName.Margin = new System.Windows.Forms.Padding(3, 4, 0, 0);
            this.labelSBarExtSysName.AutoSize = true;
            this.labelSBarExtSysName.Name = "labelSBarExtSysName";
            this.labelSBarExtSysName.TabIndex = 298;
            this.labelSBarExtSysName.Text = "MELRAVIA:";
            // 
            // pictureBoxMelraviaRemote
            // 
            this.pictureBoxMelraviaRemote.Margin = new System.Windows.Forms.Padding(1, 2, 1, 0);
            this.pictureBoxMelraviaRemote.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxMelraviaRemote.Image")));
            this.pictureBoxMelraviaRemote.Name = "pictureBoxMelraviaRemote";
            this.pictureBoxMelraviaRemote.Size = new System.Drawing.Size(16, 16);
            this.pictureBoxMelraviaRemote.TabIndex = 299;
            // 
            // pictureBoxMelraviaListener
            // 
            this.pictureBoxMelraviaListener.Margin = new System.Windows.Forms.Padding(1, 2, 1, 0);
            this.pictureBoxMelraviaListener.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxMelraviaListener.Image")));
            this.pictureBoxMelraviaListener.Name = "pictureBoxMelraviaListener";
            this.pictureBoxMelraviaListener.Size = new System.Drawing.Size(16, 16);
            this.pictureBoxMelraviaListener.TabIndex = 300;
            // 
            // labelSBarSrvcChannel
            // 
            this.labelSBarSrvcChannel.Margin = new System.Windows.Forms.Padding(3, 4, 0, 0);
            this.labelSBarSrvcChannel.AutoSize = true;
            this.labelSBarSrvcChannel.Name = "labelSBarSrvcChannel";
            this.labelSBarSrvcChannel.TabIndex = 301;
            this.labelSBarSrvcChannel.Text = "| Service Channel:";
            // 
            // labelStatWcf
            // 
            this.labelStatWcf.Margin = new System.Windows.Forms.Padding(3, 4, 0, 0);
            this.labelStatWcf.AutoSize = true;
            this.labelStatWcf.Name = "labelStatWcf";
            this.labelStatWcf.TabIndex = 302;
            this.labelStatWcf.Text = "Off";
            // 
            // statusStripAnalytics
            // 
            this.statusStripAnalytics.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabelMilestone,
            this.toolStripStatusLabel1,
            this.toolStripLabelSep,
            this.toolStripStatusLabelMyMsg,
            this.toolStripLabelAnalytics,
            this.toolStripStatusLabel2});
            this.statusStripAnalytics.Visible = false;
            this.statusStripAnalytics.Location = new System.Drawing.Point(0, 460);
            this.statusStripAnalytics.Name = "statusStripAnalytics";
            this.statusStripAnalytics.Size = new System.Drawing.Size(470, 22);
            this.statusStripAnalytics.TabIndex = 303;
            // 
            // toolStripLabelMilestone
            // 
            this.toolStripLabelMilestone.Name = "toolStripLabelMilestone";
            this.toolStripLabelMilestone.Text = "Milestone:";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Text = "OFF";
            // 
            // toolStripLabelSep
            // 
            this.toolStripLabelSep.Name = "toolStripLabelSep";
            this.toolStripLabelSep.Text = "|";
            // 
            // toolStripStatusLabelMyMsg
            // 
            this.toolStripStatusLabelMyMsg.Name = "toolStripStatusLabelMyMsg";
            this.toolStripStatusLabelMyMsg.Text = "";
            // 
            // toolStripLabelAnalytics
            // 
            this.toolStripLabelAnalytics.Name = "toolStripLabelAnalytics";
            this.toolStripLabelAnalytics.Text = "Analytics:";
            // 
            // toolStripStatusLabel2
            // 
            this.toolStripStatusLabel2.Name = "toolStripStatusLabel2";
            this.toolStripStatusLabel2.Text = "OFF";
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(470, 482);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(400, 300);
            this.Name = "FormMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "MXPBridge";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResizeEnd += new System.EventHandler(this.FormMain_ResizeEnd);
            this.LocationChanged += new System.EventHandler(this.FormMain_LocationChanged);
            this.Move += new System.EventHandler(this.FormMain_Move);
            this.Resize += new System.EventHandler(this.FormMain_Resize);
            this.Controls.Add(this.tabControlMain);
            this.Controls.Add(this.flowStatusStripAcm);
            this.Controls.Add(this.statusStripAnalytics);
            this.statusStripAnalytics.ResumeLayout(false);
            this.statusStripAnalytics.PerformLayout();
            this.flowStatusStripAcm.ResumeLayout(false);
            this.flowStatusStripAcm.PerformLayout();
            this.flowLayoutPanel2.ResumeLayout(false);
            this.flowLayoutPanel2.PerformLayout();
            this.panelAboutLogo1.ResumeLayout(false);
            this.panelAboutLogo1.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.panelAbout.ResumeLayout(false);
            this.panelAbout.PerformLayout();
            this.panelHideZKBrowser.ResumeLayout(false);
            this.panelHideZKBrowser.PerformLayout();
            this.panelHideAlarmViewer.ResumeLayout(false);
            this.panelHideAlarmViewer.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.panelHideMipEvntGen.ResumeLayout(false);
            this.panelHideMipEvntGen.PerformLayout();
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            this.groupBoxEmail.ResumeLayout(false);
            this.groupBoxEmail.PerformLayout();
            this.groupBoxTimers.ResumeLayout(false);
            this.groupBoxTimers.PerformLayout();
            this.groupBoxHistory.ResumeLayout(false);
            this.groupBoxHistory.PerformLayout();
            this.splitContainerAlarmRem2.Panel1.ResumeLayout(false);
            this.splitContainerAlarmRem2.Panel2.ResumeLayout(false);
            this.splitContainerAlarmRem2.ResumeLayout(false);
            this.splitContainerAlarmRem1.Panel1.ResumeLayout(false);
            this.splitContainerAlarmRem1.Panel2.ResumeLayout(false);
            this.splitContainerAlarmRem1.ResumeLayout(false);
            this.groupBoxConfigDevices.ResumeLayout(false);
            this.groupBoxConfigDevices.PerformLayout();
            this.groupBoxConfigCams.ResumeLayout(false);
            this.groupBoxConfigCams.PerformLayout();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.panelConfigOptionsLikeSmCli.ResumeLayout(false);
            this.panelConfigOptionsLikeSmCli.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.groupBoxPluginSleep.ResumeLayout(false);
            this.groupBoxPluginSleep.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBoxSaveButtonAcm.ResumeLayout(false);
            this.groupBoxSaveButtonAcm.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBoxRecipientACM.ResumeLayout(false);
            this.groupBoxRecipientACM.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.groupBoxListenMELRAVIA.ResumeLayout(false);
            this.groupBoxListenMELRAVIA.PerformLayout();
            this.groupBoxLocalListenACM.ResumeLayout(false);
            this.groupBoxLocalListenACM.PerformLayout();
            this.groupBoxPhHome.ResumeLayout(false);
            this.groupBoxPhHome.PerformLayout();
            this.groupBoxSaveButton.ResumeLayout(false);
            this.groupBoxSaveButton.PerformLayout();
            this.groupBoxMilesEvents.ResumeLayout(false);
            this.groupBoxMilesEvents.PerformLayout();
            this.groupBoxRecipient.ResumeLayout(false);
            this.groupBoxRecipient.PerformLayout();
            this.panelListenForDrSys.ResumeLayout(false);
            this.panelListenForDrSys.PerformLayout();
            this.panelListenForSC.ResumeLayout(false);
            this.panelListenForSC.PerformLayout();
            this.groupBoxLocalListen.ResumeLayout(false);
            this.groupBoxLocalListen.PerformLayout();
            this.tabPageAbout.ResumeLayout(false);
            this.tabPageAbout.PerformLayout();
            this.tabPageTests.ResumeLayout(false);
            this.tabPageTests.PerformLayout();
            this.tabPageAlarmCnfg.ResumeLayout(false);
            this.tabPageAlarmCnfg.PerformLayout();
            this.tabPageAlarmRem.ResumeLayout(false);
            this.tabPageAlarmRem.PerformLayout();
            this.tabPageAppCtrlDMP.ResumeLayout(false);
            this.tabPageAppCtrlDMP.PerformLayout();
            this.tabPageSerial2Milestone.ResumeLayout(false);
            this.tabPageSerial2Milestone.PerformLayout();
            this.tabPageDeviceMap.ResumeLayout(false);
            this.tabPageDeviceMap.PerformLayout();
            this.tabPageACM.ResumeLayout(false);
            this.tabPageACM.PerformLayout();
            this.tabPageAppCtrlMELRAVIA.ResumeLayout(false);
            this.tabPageAppCtrlMELRAVIA.PerformLayout();
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabControlMain.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.trackBarPurgeLog)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerAlarmRem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewAlarm)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerAlarmRem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewHistory)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewUsers)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSample)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxAboutLogo1MX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxAboutLogo2ApTch)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxAboutLogo3Qntm)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxAboutLogo1Ison)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2DeletableControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxStatC88)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxStatC89)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMelraviaRemote)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMelraviaListener)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
