/*
 * Loads the bridge's settings from an INI file into public static fields that the rest of the
 * program reads. Most settings have a default constant and a key-name constant ending in _vname.
 * The three-argument constructor reads appMode first, then loads the file through the base iniFile
 * class, or initializes it if the user answers Yes. It then calls ensureAllIniVarsAreAdded to
 * append any absent key with the current static value, and reads every key back into its static
 * field, pushing some values straight into FormMain and localSrvrTCP. Because results live in
 * statics, each construction overwrites what an earlier one loaded. The other methods forward key
 * access to the base class, add "only if absent" variants, and read a text file into a line array.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;


namespace MXPBridge
{
  /// <summary>
  /// Settings loader built on iniFile. An instance mainly drives the load, and the loaded values
  /// end up in the static fields below, where other classes read them.
  /// </summary>
  public class iniFileMX : iniFile
  {
    #region application constants

    /// <summary>
    /// Poll interval in milliseconds for sleepTillSystemReady. For example, a 2-second wait sleeps
    /// about 2000 / 400 = 5 times.
    /// </summary>
    private const Int32 slp_400 = 400;

    public const string _DOORSYS_MELRAVIA = "MELRAVIA";
    public const string _DOORSYS_DMP = "DMP";
    public const string _DOORSYS_ACM = "ACM";

    /// <summary>
    /// Values stored under the appMode key. The constructor also forces 5 into _appMode in
    /// email-sender mode, whatever the file holds.
    /// </summary>
    public const Int32 _APPMODE_SC2ISON = 0;
    public const Int32 _APPMODE_ISON2MILE = 1;
    public const Int32 _APPMODE_ACM2AC = 2;
    public const Int32 _APPMODE_BOSCH2MILE = 3;
    public const Int32 _APPMODE_ZK = 4;
    public const Int32 _APPMODE_ALARMREM = 5;
    /// <summary>
    /// The default mode equals _APPMODE_ACM2AC.
    /// </summary>
    public const Int32 _APPMODE_DFLT = 2;

    /// <summary>
    /// The constructor sets these from the file's appMode through preIniLookup before the file is
    /// loaded. If that lookup fails, they keep these initial values, true and false. They decide
    /// whether the matrix, alarm-list and email-server keys are added and read.
    /// </summary>
    public static bool is_APPMODE_ISON2MILE = true;
    public static bool is_APPMODE_BOSCH2MILE = false;
    /// <summary>
    /// _appMode is the mode in effect. _appMode_iniBackup keeps the value stored in the file, so
    /// the two differ when the constructor runs in email-sender mode.
    /// </summary>
    public static Int32 _appMode = _APPMODE_DFLT;
    public static Int32 _appMode_iniBackup = _APPMODE_DFLT;

    /// <summary>
    /// Values stored under the localRcvWhen key; the default is _LOCALRCV_DISCON.
    /// </summary>
    public const Int32 _LOCALRCV_CR = 0;
    public const Int32 _LOCALRCV_DISCON = 1;

    public const Int32 _LOGTIMESTAMP_DFLT = 2;

    /// <summary>
    /// Log levels of the status lines (see FormMain.formMain_UpdateStatus): a line shows when its
    /// level is at or below the log level setting.
    /// </summary>
    public const Int32 _level_Error = 1;
    public const Int32 _level_Info = 3;
    public const Int32 _level_Trivial = 4;

    /// <summary>
    /// Eight Y/N characters, stored and read back as a single string under the dmp_BCDEFGHN key.
    /// </summary>
    public const string _DMP_BCDEFGHN_DFLT = "YNNYNNNY";

    public const Int32 _DEFAULT_LISTEN4ACM_PORT = 85;

    /// <summary>
    /// Default for acCtrlCallEverySeconds. 2100 seconds is 35 minutes; the constructor replaces the
    /// static with the file value.
    /// </summary>
    public const Int32  _ACCTRLCALLEVERYSECONDS = 2100;
    public const string _ACCTRLCALLEVERYSECONDS_vname = "acCtrlCallEverySeconds";
    public const Int32 _acCtrlCallEverySecondsMinimum = 60;
    public static Int32  _acCtrlCallEverySeconds = _ACCTRLCALLEVERYSECONDS;

    public static bool _phHomeReadingLoop = false; // When reading loop runs.

    public const string _phHomeGroupBoxText = "Non-Connect Alarm";

    public const Int32  _ANALYMAXEVENTSATATIME = 4; // Analyze events, allow how many at once?
    public const string _ANALYMAXEVENTSATATIME_vname = "analyMaxEventsAtATime";
    public static Int32 _analyMaxEventsAtATime = _ANALYMAXEVENTSATATIME;

    /// <summary>
    /// Configured length of localSrvrTCP._melravia_reqAy. The constructor reallocates that buffer
    /// only when the file value is 5 or more.
    /// </summary>
    public const Int32 _ACMISONARRAYLEN = 1000;
    public const string _ACMISONARRAYLEN_vname = "acmIsonArrayLen";
    public static Int32 _acmIsonArrayLen = _ACMISONARRAYLEN;

    /// <summary>
    /// Values stored under the analyMode key; the default is _ANALYMODE_BOTH (2).
    /// </summary>
    public const Int32 _ANALYMODE_PORT = 0;
    public const Int32 _ANALYMODE_EVNT = 1;
    public const Int32 _ANALYMODE_BOTH = 2;
    public const Int32 _ANALYMODE = _ANALYMODE_BOTH;
    public const string _ANALYMODE_vname = "analyMode";
    public static Int32 _analyMode = _ANALYMODE;

    public const Int32 _INIDOEVENTONNUM = 2;
    public const string _INIDOEVENTONNUM_vname = "iniOnlyDoEventOnNum";
    public static Int32 _iniDoEventOnNum = _INIDOEVENTONNUM;

    public const Int32 _INIDOEVENTMSEC = 10000;
    public const string _INIDOEVENTMSEC_vname = "iniOnlyDoEventMillsec";
    public static Int32 _iniDoEventMSec = _INIDOEVENTMSEC;

    public const Int32 _PLUGINSLEEP = 100;
    public const string _PLUGINSLEEP_vname = "pluginSleep";
    public static Int32 _pluginSleep = _PLUGINSLEEP;

    public const Int32 _PLUGINCONNECTMODE = 1;
    public const string _PLUGINCONNECTMODE_vname = "pluginConnectMode";
    public static Int32 _pluginConnectMode = _PLUGINCONNECTMODE;

    public const string _REMOTEHOST = "127.0.0.1";
    public const string _REMOTEHOST_vname = "remoteHost";
    public static string _remoteHost = _REMOTEHOST;
    public const Int32 _REMOTEPORT = 7101;
    public const string _REMOTEPORT_vname = "remotePort";
    public static Int32  _remotePort = _REMOTEPORT;

    /// <summary>
    /// Default credentials for mUser and mPass. The constructor adds these keys if absent and reads
    /// them right after ensureAllIniVarsAreAdded, before any initializing write.
    /// </summary>
    public const string _MUSER = "admin";
    public const string _MUSER_vname = "mUser";
    public static string _mUser = _MUSER;
    public const string _MPASS = "apassword";
    public const string _MPASS_vname = "mPass";
    public static string _mPass = _MPASS;

    public const bool _BASICAUTH = false;
    public const string _BASICAUTH_vname = "basicAuth";
    public static bool _basicAuth = _BASICAUTH;

    public const bool _IGNOREREQUSEERS = true;
    public const string _IGNOREREQUSEERS_vname = "ignoreReqUsers";
    public static bool _ignoreReqUsers = _IGNOREREQUSEERS;

    public const bool _IGNOREREX = true;
    public const string _IGNOREREX_vname = "ignoreREX";
    public static bool _ignoreREX = _IGNOREREX;

    /// <summary>
    /// Defaults for keys whose static fields are declared further down.
    /// </summary>
    public const Int32 _LOGCTRL = 3;
    public const bool _CONNECTSTAT = false;
    public const bool _LOGTOFILE = false;
    public const Int32  _SRVC_DELAY_DFLT = 8;
    public const bool _SRVC_INUSE_DFLT = false;


    /// <summary>
    /// Window position, size and splitter defaults. Each is stored under its own key and read into
    /// the int statics declared after the constants region.
    /// </summary>
    public const Int32 _I2MLX = 20;
    public const Int32 _I2MLY = 20;
    public const Int32 _SPLITAR1DIST = 257;
    public const Int32 _SPLITAR2DIST = 157;
    public const Int32 _S2ISWIDTH = 580;
    public const Int32 _S2ISHEIGHT = 393;
    public const Int32 _S2ILX = 70;
    public const Int32 _S2ILY = 70;

    public const bool _LOCALIPV6_ON = false;

    public const string _ZKADDR = "10.11.11.175:81";
    public const Int32  _ZKPOLLFRQ = 1000;
    public const bool _ZK_ON = false;
    public const string _ZKCOMMAND = "/iaccess/ProcessAccData/?type=all&logid=0&step=100";
    public const string _ZKLUSER = "user";
    public const string _ZKLPASS = "pass";

    public const bool _RECIPDISCONIFNOTUSE = true;
    public const bool _MATRIXALARM = true;
    public const bool _MATRIXEVENT = false;

    public const bool _ALWAYSEVENT = false;
    /// <summary>
    /// Comma-separated text stored as is under alarmKeys.
    /// </summary>
    public const string _ALARMKEYS = "FAIL,REJECT";
    /// <summary>
    /// Entry the constructor puts first in the tilde-separated alarm user list, together with
    /// _ALARMEMAIL, a send flag of "true" and the two delays below.
    /// </summary>
    public const string _ALARMUSERDFLT = "DEFAULT USER";
    public const string _ALARMEMAIL = "youremail@xyz.com";
    public const bool   _ALARMSEND = false;
    public const float  _ALARMSEND1ST = 0.5f;       // 0.5 hour = 30 min
    public const float  _ALARMSENDNEXT = 12f;       // 12.0 hours
    public const string   _EMAILSRVR = "mail.sample-mailhost.example";

    public const Int32  _EMAILPORT = 25;
    public const string _EMAILFROM = "youremail@xyz.com";
    public const string _EMAILUSER = "youremail@xyz.com";
    public const string _EMAILPASS = "";
    public const string _EMAILSUBJECT = "Alarm still open";
    public const bool   _EMAILSSL = false;

    /// <summary>
    /// Bounds and default for log_MaxBytes; the key name itself carries the maximum.
    /// </summary>
    public const Int32  _LOG_MAXBYTES_MAX = 32767;
    public const Int32  _LOG_MAXBYTES_MIN = 1000;
    public const Int32  _LOG_MAXBYTES     = 17000;

    /// <summary>
    /// The default door system is _DOORSYS_MELRAVIA, and _doorSys starts at this value until the
    /// file's doorSys entry is read.
    /// </summary>
    public const string _DOORSYS_DFLT = _DOORSYS_MELRAVIA;
    public const string _DOORSYS_vname = "doorSys";

    public const Int32 _REMOTEMETHOD = 2;
    public const string _REMOTEMETHOD_vname = "remoteMethod";

    public const Int32 _SRVC_LOGDAYS_DFLT = 30;
    public const Int32 _LOCALRCV_DFLT = _LOCALRCV_DISCON;

    public const string _LSTN_IPBRDG = "localhost";
    public const Int32 _LOCALPORT = _DEFAULT_LISTEN4ACM_PORT; // 85;
    public const Int32 _ACLISTENPORT = 1225;

    public const string _LSTN_ACCTDSYS =  "8143";
    public const string _LSTN_IPDSYS   =  "localhost";
    public const Int32  _LSTN_PORTDSYS =  2001;

    public const bool _AUTOSTART = true;
    public const string _AUTOSTART_vname = "autoStart";
    public const bool _HIDEMINIMIZED = true;
    public const string _HIDEMINIMIZED_vname = "hideMinimized";

    public const string _DEVMAPCOL1 = "undefined";
    public const string _DEVMAPCOL1_vname = "devMapCol1";
    public const string _DEVMAPCOL2 = "undefined";
    public const string _DEVMAPCOL2_vname = "devMapCol2";
    public const string _DEVMAPCOLGUID = "undefined";
    public const string _DEVMAPCOLGUID_vname = "devMapColGuid";
    public const string _DEVMAPCOLDBMSECDflt = "0.0";
    public const string _DEVMAPCOLDBMSEC = "undefined";
    public const string _DEVMAPCOLDBMSEC_vname = "devMapColDBMSec";
    public const string _DEVMAPCOLDBEVNTDflt = "0";
    public const string _DEVMAPCOLDBEVNT = "undefined";
    public const string _DEVMAPCOLDBEVNT_vname = "devMapColDBEvent";
    /// <summary>
    /// Seven tilde-separated groups of Y characters, kept as one default row text.
    /// </summary>
    public const string _DEVMAPCOLDBSCHD_rowDflt = "YYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYY~YYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYY~YYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYY~YYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYY~YYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYY~YYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYY~YYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYY";
    public const Int32 _devMapColDBGuidColNum = 3;
    public const Int32 _devMapColDBSchedOnColNum = 6;
    public const Int32 _devMapColDBSchedColNum = 8;

    public const bool _AUTODEVMAP = true;
    public const string _AUTODEVMAP_vname = "autoDevMap";

    /// <summary>
    /// Tilde-separated name list. The constructor reads tildaUsers with this as fallback and copies
    /// the result into FormMain._tildaUsers.
    /// </summary>
    public const string _TILDAUSERS = "ADMINISTRATOR~AUTO_UNLOCK~AUX~BADGE_UNLOCK~KEYPAD~MONITOR~OPERATIONS~OPERATIONS1~OPERATIONS2~OPERATIONS3~REX~SCHED_EVENT~TAMPER~UNLOCK_INTERVAL";
    public const string _TILDAUSERS_vname = "tildaUsers";

    public const string _SYSTEMNAME = "MELRAVIA";
    public const string _SYSTEMNAME_vname = "systemName";

    public const string _PLUGIN_IP = "127.0.0.1";
    public const string _PLUGIN_IP_vname = "plugin_IP";

    public const string _FREQ_REQDOORS = "180";
    public const string _FREQ_REQDOORS_vname = "Freq_ReqDoors";

    public const bool _UPDTDOOR_ONADMIT = true;
    public const string _UPDTDOOR_ONADMIT_vname = "UpdtDoorOnAdmit";
    public const bool _UPDTDOOR_ONNONPA = true;
    public const string _UPDTDOOR_ONNONPA_vname = "UpdtDoorOnNonPA";

    public const string _IMGPATH = "C:\\Apps\\Melravia_DBCrystal\\Images";
    public const string _IMGPATH_vname = "ImgPath";

    /// <summary>
    /// Both _DeepLink and the value given for an absent DeepLink key use _DEEPLINK_PA below. The
    /// suffix text carries the literal tokens [AMP] and [USERID].
    /// </summary>
    public const string _DEEPLINK = "http://localhost:8091/";
    public const string _DEEPLINK_vname = "DeepLink";
    public const string _DEEPLINK_PA = "https://pureaccesscloud.com/#sampletenant/";
    public const string _DEEPLINKSUFX_PA = "users/users/[USERID]";
    public const string _DEEPLINKSUFX = "login?requestedAction=modifyPerson[AMP]uniqueId=[USERID]";
    public const string _DEEPLINKSUFX_vname = "DeepLinkSUFX";

    public const string _APPMODE_vname = "appMode";
    public const string _DMP_BCDEFGHN_vname = "dmp_BCDEFGHN";
    public const string _SRVC_LOGDAYS_vname = "srvcLogDays";
    public const string _SRVC_DELAY_vname = "srvcDelay";
    public const string _SRVC_INUSE_vname = "srvcInUse";
    public const string _LOCALRCV_vname = "localRcvWhen";
    public const string _LOGTIMESTAMP_vname = "logTimeStamp";
    public const string _LSTN_IPBRDG_vname = "lstn_IPBrdg";
    public const string _LOCALPORT_vname = "localPort";
    public const string _ACLISTENPORT_vname = "acListenPort";
    public const string _LSTN_ACCTDSYS_vname = "lstn_AcctDSys";
    public const string _LSTN_IPDSYS_vname = "lstn_IPdSys";
    public const string _LSTN_PORTDSYS_vname = "lstn_PortDSys";
    public const string _LOGCTRL_vname = "logCtrl";
    public const string _CONNECTSTAT_vname = "ConnectStat";
    public const string _LOGTOFILE_vname = "LogToFile";

    public const Int32 _I2MSWIDTH = 570;
    public const string _I2MSWIDTH_vname = "i2mSWidth";
    public const Int32 _I2MSHEIGHT = 625;
    public const string _I2MSHEIGHT_vname = "i2mSHeight";
    public const string _I2MLX_vname = "i2mLX";
    public const string _I2MLY_vname = "i2mLY";
    public const string _SPLITAR1DIST_vname = "splitAR1Dist";
    public const string _SPLITAR2DIST_vname = "splitAR2Dist";
    public const string _S2ISWIDTH_vname = "s2iSWidth";
    public const string _S2ISHEIGHT_vname = "s2iSHeight";
    public const string _S2ILX_vname = "s2iLX";
    public const string _S2ILY_vname = "s2iLY";
    public const string _LOCALIPV6_ON_vname = "ipv6On";

    public const string _ZKADDR_vname = "zkAddr";
    public const string _ZKPOLLFRQ_vname = "zkPollFrq";
    public const string _ZK_ON_vname = "zkOn";
    public const string _ZKCOMMAND_vname = "zkCommand";
    public const string _ZKLUSER_vname = "zkLUser";
    public const string _ZKLPASS_vname = "zkLPass";

    public const string _RECIPDISCONIFNOTUSE_vname = "MelraviaDiscon";
    public const string _MATRIXALARM_vname = "matrixAlarm";

    public const string _LOG_MAXBYTES_vname = "log_MaxMAX32767";

    #endregion

    #region application constructor and methods

    /// <summary>
    /// Each static from here on starts at its constant default and is replaced by the file value in
    /// the constructor. ensureAllIniVarsAreAdded writes these current values for keys the file
    /// lacks.
    /// </summary>
    public static int _i2mLX = _I2MLX;
    public static int _i2mLY = _I2MLY;
    public static int _splitAR1Dist = _SPLITAR1DIST;
    public static int _splitAR2Dist = _SPLITAR2DIST;
    public static int _s2iSWidth = _S2ISWIDTH;
    public static int _s2iSHeight = _S2ISHEIGHT;
    public static int _s2iLX = _S2ILX;
    public static int _s2iLY = _S2ILY;
    public static bool _localIPv6 = _LOCALIPV6_ON;

    public static string _zkAddr = _ZKADDR;
    public static Int32  _zkPollFrq = _ZKPOLLFRQ;
    public static bool _zkOn = _ZK_ON;
    public static string _zkCommand = _ZKCOMMAND;
    public static string _zkLUser = _ZKLUSER;
    public static string _zkLPass = _ZKLPASS;

    public static bool _RecipDisconIfNotInUse = _RECIPDISCONIFNOTUSE;

    public static bool _matrixAlarm = _MATRIXALARM;
    public static bool _matrixEvent = _MATRIXEVENT;

    public const bool _REQUSERSQUICK = false;
    public const string _REQUSERSQUICK_vname="reqUsersQuick";
    public static bool _reqUsersQuick = _REQUSERSQUICK;

    public const bool _USERCTLALARM = true;
    public const string _USERCTLALARM_vname="userCtlAlarm";
    public static bool _userCtlAlarm = _USERCTLALARM;

    public const bool _USERCTLEVENT = true;
    public const string _USERCTLEVENT_vname="userCtlEvent";
    public static bool _userCtlEvent = _USERCTLEVENT;
    public const string _MATRIXEVENT_vname = "matrixEvent";
    public const string _ALWAYSEVENT_vname = "alwaysEvent";
    public const string _ALARMKEYS_vname = "alarmKeys";
    public const string _ALARMUSERS_vname = "alarmUsers";
    public const string _ALARMEMAILS_vname = "alarmEmails";
    public const string _ALARMSENDS_vname = "alarmSends";
    public const string _ALARMSEND1STS_vname = "alarmSend1sts";
    public const string _ALARMSENDNEXTS_vname = "alarmSendNexts";

    public const string _EMAILSRVR_vname = "emailSrvr";
    public const string _EMAILPORT_vname = "emailPort";
    public const string _EMAILFROM_vname = "emailFrom";
    public const string _EMAILUSER_vname = "emailUser";
    public const string _EMAILPASS_vname = "emailPass";
    public const string _EMAILSUBJECT_vname = "emailSubject";
    public const string _EMAILSSL_vname = "emailSsl";
    public static bool _alwaysEvent = _ALWAYSEVENT;
    public static string _alarmKeys = _ALARMKEYS;

    /// <summary>
    /// Five tilde-separated lists that the constructor keeps aligned: it prepends the default
    /// user's entry to all five together. They start empty and are read from the file only in
    /// ISON2MILE mode.
    /// </summary>
    public static string _alarmUsers = "";
    public static string _alarmEmails = "";
    public static string _alarmSends = "";
    public static string _alarmSend1sts = "";
    public static string _alarmSendNexts = "";

    public static string _emailSrvr = _EMAILSRVR;
    public static Int32 _emailPort = _EMAILPORT;
    public static string _emailFrom = _EMAILFROM;
    public static string _emailUser = _EMAILUSER;
    public static string _emailPass = _EMAILPASS;
    public static string _emailSubject = _EMAILSUBJECT;
    public static bool _emailSsl = _EMAILSSL;

    public static int _log_MaxBytes = _LOG_MAXBYTES;

    public static string _plugin_IP = _PLUGIN_IP;

    public static string _Freq_ReqDoors = _FREQ_REQDOORS;

    public static bool _UpdtDoor_OnAdmit = _UPDTDOOR_ONADMIT;
    public static bool _UpdtDoor_OnNonPA = _UPDTDOOR_ONNONPA;
    public static string _ImgPath = _IMGPATH;
    public static string _DeepLink = _DEEPLINK_PA;
    public static string _DeepLinkSUFX = _DEEPLINKSUFX;

    /// <summary>
    /// The two _str fields are computed once when the class is initialized, from the built-in
    /// codes, not from the arrowLeft and arrowRight values later read from the file.
    /// </summary>
    public static string _ARROWLEFT = "231";
    public static string _ARROWRIGHT = "232";
    public static string _ARROWFONT = "Wingdings";
    public static string _ARROWLEFT_vname = "arrowLeft";
    public static string _ARROWRIGHT_vname = "arrowRight";
    public static string _ARROWFONT_vname = "arrowFont";
    public static string _ARROWLEFT_str = SharedFiles.myTools.strOfIntToStr("231", 231, ">");
    public static string _ARROWRIGHT_str = SharedFiles.myTools.strOfIntToStr("232", 232, "<");
    public static string _arrowLeft = _ARROWLEFT;
    public static string _arrowRight = _ARROWRIGHT;
    public static string _arrowFont = _ARROWFONT;

    public static Int32 _i2mSWidth = _I2MSWIDTH;
    public static Int32 _i2mSHeight = _I2MSHEIGHT;


    public static string _doorSys = _DOORSYS_DFLT;

    public static Int32 _remoteMethod = _REMOTEMETHOD;

    public static string _dmp_BCDEFGHN = _DMP_BCDEFGHN_DFLT;

    /// <summary>
    /// Becomes true only after the constructor has read srvcLogDays, srvcDelay and srvcInUse.
    /// </summary>
    public static bool _srvrLogDaysReady = false;

    public static Int32 _srvcLogDays = _SRVC_LOGDAYS_DFLT;
    public static Int32 _srvcDelay = _SRVC_DELAY_DFLT;
    public static bool _srvcInUse = _SRVC_INUSE_DFLT;
    /// <summary>
    /// Readiness bits combined with OR. The constructor adds bit value 1, and sleepTillSystemReady
    /// waits until the value reaches 7.
    /// </summary>
    public static Int32 _mxIsReady = 0;

    public static bool _autoStart = _AUTOSTART;
    public static bool _hideMinimized = _HIDEMINIMIZED;

    public static string _devMapCol1 = _DEVMAPCOL1;
    public static string _devMapCol2 = _DEVMAPCOL2;
    public static string _devMapColGuid = _DEVMAPCOLGUID;

    public static string _devMapColDBMSec = _DEVMAPCOLDBMSEC;
    public static string _devMapColDBEvent = _DEVMAPCOLDBEVNT;

    public static bool _autoDevMap = _AUTODEVMAP;

    public static string _tildaUsers = _TILDAUSERS;

    public static int _localRcvWhen = _LOCALRCV_DFLT;

    public static int _logTimeStamp = _LOGTIMESTAMP_DFLT;

    public static string _lstn_IPBrdg = _LSTN_IPBRDG;

    public static int _localPort = _LOCALPORT;
    public static Int32 _acListenPort = _ACLISTENPORT;

    public static string _systemName = _SYSTEMNAME;

    public static string _lstn_AcctDSys = _LSTN_ACCTDSYS;
    public static string _lstn_IPdSys = _LSTN_IPDSYS;
    public static int _lstn_PortDSys = _LSTN_PORTDSYS;



    public static Int32 _logCtrl = _LOGCTRL;

    public static bool _ConnectStat = _CONNECTSTAT;

    public static bool _LogToFile = _LOGTOFILE;

    /// <summary>
    /// Builds a second instance through the three-argument constructor with a discarded title
    /// string. Callers get the results through the static fields that constructor fills.
    /// </summary>
    public iniFileMX(string iniFilePathAndName, bool emailSenderMode)
    { string this_Text="";
      new iniFileMX(iniFilePathAndName, emailSenderMode, ref this_Text);
    }

    /// <summary>
    /// Appends the file name in parentheses to this_Text. For example, title "Bridge" with path
    /// "C:\\cfg\\mx.ini" becomes "Bridge (C:\\cfg\\mx.ini)". When emailSenderMode is true, _appMode
    /// becomes _APPMODE_ALARMREM instead of the file's mode.
    /// </summary>
    public iniFileMX(string iniFilePathAndName, bool emailSenderMode, ref string this_Text)
    {
      Program.EventLog_WriteEntry(4, "MX:iniFileMX", "before ensureAllIniVarsAreAdded()");
      // A null or empty argument falls back to INI_DEFAULT_NAME for the appMode pre-lookup.
      string path = ((iniFilePathAndName != null) && 
                     (iniFilePathAndName.Length > 0)) ? iniFilePathAndName : INI_DEFAULT_NAME;
      long iniValue = -1;
      // Reads appMode before the full load, because the mode flags decide which keys
      // ensureAllIniVarsAreAdded adds and which keys are read below.
      if (preIniLookup(path, _APPMODE_vname, ref iniValue))
      {
        is_APPMODE_ISON2MILE = (iniValue == _APPMODE_ISON2MILE);
        is_APPMODE_BOSCH2MILE = (iniValue == _APPMODE_BOSCH2MILE);
      }

      // Records a progress code in shared state before each stage of the load.
      MXSHARE.FOR_MXLIB._ernum = "12000";
      if ((iniFilePathAndName != null) && (iniFilePathAndName.Length > 0)) 
      {
        Program.EventLog_WriteEntry(3, "MX:iniFileMX", "before new iniFile(" + iniFilePathAndName + ")");
        // A separate base iniFile object is built for the path, and only its resolved file name is
        // copied into this instance.
        _iniFileName = new iniFile(iniFilePathAndName)._iniFileName;
        this_Text = this_Text + " (" + iniFilePathAndName + ")";
      }
      else
      {
        // For the default file only the part after the last backslash is shown. For example,
        // "cfg\\mx.ini" adds " (mx.ini)"; with no backslash the whole name is used.
        new iniFile(INI_DEFAULT_NAME);
        string s = INI_DEFAULT_NAME;
        int i = s.LastIndexOf("\\");
        if (i > -1) s = s.Substring(i + 1);
        this_Text = this_Text + " (" + s + ")";
      }
      
      bool wroteIt = false;

      // Shared base-class flag that is passed to initializeIni.
      bool tested2015_09_18 = iniFile._oldTested2015_09_18;

      // Read file, or initialize and read.
      if (!initializeIni(tested2015_09_18))
        wroteIt = (MessageBox.Show("Ini could not be read. Initialize now?", "Read Settings", MessageBoxButtons.YesNo)
                                == DialogResult.Yes);

      // Runs after the file is loaded, so indexOf sees the existing keys. Absent keys get the
      // static values as they stand now: the defaults on a first construction.
      ensureAllIniVarsAreAdded(is_APPMODE_ISON2MILE);
      _mUser = getStr(_MUSER_vname);
      _mPass = getStr(_MPASS_vname);
      _tildaUsers=getStr(_TILDAUSERS_vname, _TILDAUSERS);
      FormMain._tildaUsers = _tildaUsers;

      if(wroteIt)
      {
        // The write happens only after the keys were added above, so an initialized file is
        // written with them, and the user is told once it is done.
        writeAllVariables();
        MessageBox.Show("Settings have been initialized.");
      }

      MXSHARE.FOR_MXLIB._ernum = "12010";
      // Keeps the file's mode even when email-sender mode overrides _appMode below.
      _appMode_iniBackup = (int)getLong(_APPMODE_vname);

      Program.EventLog_WriteEntry(5, "MX:iniFileMX", "_doorSys before set: " + _doorSys);
      // Extra event-log output is switched on only around the doorSys lookup.
      iniFile._ExtraEventLogMessage = true;
      _doorSys = getStr(_DOORSYS_vname);
      iniFile._ExtraEventLogMessage = false;
      Program.EventLog_WriteEntry(3, "MX:iniFileMX", "_doorSys after set: " + _doorSys);
      _dmp_BCDEFGHN = getStr(_DMP_BCDEFGHN_vname);
      if (emailSenderMode)
      {
        _appMode = _APPMODE_ALARMREM;
      }
      else
      {
        _appMode = _appMode_iniBackup;
      }
      // These three values are read together, then _srvrLogDaysReady signals that they are
      // available.
      _srvcLogDays = (Int32)getLong(_SRVC_LOGDAYS_vname);
      _srvcDelay = (Int32)getLong(_SRVC_DELAY_vname);
      _srvcInUse = getBool(_SRVC_INUSE_vname);
      _srvrLogDaysReady = true;

      _localRcvWhen = (int)getLong(_LOCALRCV_vname);
      _logTimeStamp = (int)getLong(_LOGTIMESTAMP_vname);

      _lstn_IPBrdg = getStr(_LSTN_IPBRDG_vname);

      _localPort = (int)getLong(_LOCALPORT_vname);
      _acListenPort = (int)getLong(_ACLISTENPORT_vname);

      _systemName = getStr(_SYSTEMNAME_vname);

      _lstn_AcctDSys = getStr(_LSTN_ACCTDSYS_vname);
      _lstn_IPdSys = getStr(_LSTN_IPDSYS_vname);
      _lstn_PortDSys = (int)getLong(_LSTN_PORTDSYS_vname);


      _acCtrlCallEverySeconds = (Int32)getLong(_ACCTRLCALLEVERYSECONDS_vname);

      _analyMaxEventsAtATime = (Int32)getLong(_ANALYMAXEVENTSATATIME_vname);
      _acmIsonArrayLen = (Int32)getLong(_ACMISONARRAYLEN_vname);
      // Values below 5 leave the current buffer and its indices as they are. Otherwise a new array
      // of that length replaces the old one, and both indices restart at 0.
      if (_acmIsonArrayLen >= 5)
      {
        localSrvrTCP._melravia_reqAy = new string[_acmIsonArrayLen];
        localSrvrTCP._melravia_reqAyAvailableIdx = 0;
        localSrvrTCP._melravia_reqAyReadyIdx = 0;
      }
      _analyMode = (int)getLong(_ANALYMODE_vname);

      _iniDoEventMSec = (int)getLong(_INIDOEVENTMSEC_vname);
      _iniDoEventOnNum = (int)getLong(_INIDOEVENTONNUM_vname);

      _pluginSleep = (int)getLong(_PLUGINSLEEP_vname);
      // FormMain._this must already exist when this constructor runs; otherwise these calls throw
      // NullReferenceException.
      FormMain._this.set_pluginMillisecondsSleep(_pluginSleep);

      _pluginConnectMode = (int)getLong(_PLUGINCONNECTMODE_vname);
      FormMain._this.set_pluginConnectMode(_pluginConnectMode);

      _localIPv6 = getBool(_LOCALIPV6_ON_vname);

      _remoteHost = getStr(_REMOTEHOST_vname);
      _remotePort = (int)getLong(_REMOTEPORT_vname);
      _remoteMethod = (int)getLong(_REMOTEMETHOD_vname);

      _logCtrl = (int)getLong(_LOGCTRL_vname);
      _ConnectStat = getBool(_CONNECTSTAT_vname);
      _LogToFile = getBool(_LOGTOFILE_vname);
      _autoDevMap = getBool(_AUTODEVMAP_vname);
      // Each long from getLong is narrowed to a 32-bit int by the cast.
      _i2mSWidth = (int)getLong(_I2MSWIDTH_vname);
      _i2mSHeight = (int)getLong(_I2MSHEIGHT_vname);
      _i2mLX = (int)getLong(_I2MLX_vname);
      _i2mLY = (int)getLong(_I2MLY_vname);
      _splitAR1Dist = (int)getLong(_SPLITAR1DIST_vname);
      _splitAR2Dist = (int)getLong(_SPLITAR2DIST_vname);
      _s2iSWidth = (int)getLong(_S2ISWIDTH_vname);
      _s2iSHeight = (int)getLong(_S2ISHEIGHT_vname);
      _s2iLX = (int)getLong(_S2ILX_vname);
      _s2iLY = (int)getLong(_S2ILY_vname);

      _zkAddr = getStr(_ZKADDR_vname);
      _zkPollFrq = (int)getLong(_ZKPOLLFRQ_vname);

      // _zkOn starts false on every load; the constructor does not read the stored zkOn entry.
      _zkOn = false;

      _zkCommand = getStr(_ZKCOMMAND_vname);
      _zkLUser = getStr(_ZKLUSER_vname);
      _zkLPass = getStr(_ZKLPASS_vname);

      _autoStart = getBool(_AUTOSTART_vname);
      _hideMinimized = getBool(_HIDEMINIMIZED_vname);

      _RecipDisconIfNotInUse = getBool(_RECIPDISCONIFNOTUSE_vname);
      _reqUsersQuick = getBool(_REQUSERSQUICK_vname);

      _matrixAlarm = getBool(_MATRIXALARM_vname);
      _matrixEvent = getBool(_MATRIXEVENT_vname);

      // In email-sender mode _appMode is 5, so only the file-based BOSCH2MILE flag can enable this
      // read. When the read is skipped, both fields keep their current values.
      if ((_appMode == _APPMODE_ISON2MILE) || (is_APPMODE_BOSCH2MILE))
      {
        _userCtlAlarm = getBool(_USERCTLALARM_vname);
        _userCtlEvent = getBool(_USERCTLEVENT_vname);
      }
      _basicAuth = getBool(_BASICAUTH_vname);
      _ignoreReqUsers = getBool(_IGNOREREQUSEERS_vname);
      _ignoreREX = getBool(_IGNOREREX_vname);

      _log_MaxBytes = (int)getLong(_LOG_MAXBYTES_vname);
      _plugin_IP = getStr(_PLUGIN_IP_vname);
      _Freq_ReqDoors = getStr(_FREQ_REQDOORS_vname);
      _UpdtDoor_OnAdmit = getBool(_UPDTDOOR_ONADMIT_vname);
      _UpdtDoor_OnNonPA = getBool(_UPDTDOOR_ONNONPA_vname);
      _ImgPath = getStr(_IMGPATH_vname);
      _DeepLink = getStr(_DEEPLINK_vname);
      _DeepLinkSUFX = getStr(_DEEPLINKSUFX_vname);

      _arrowLeft = getStr(_ARROWLEFT_vname);
      _arrowRight = getStr(_ARROWRIGHT_vname);
      _arrowFont = getStr(_ARROWFONT_vname);

      _alwaysEvent = getBool(_ALWAYSEVENT_vname);
      _alarmKeys = getStr(_ALARMKEYS_vname);

      // Outside ISON2MILE mode the five lists and _emailSrvr keep their current values, initially
      // empty. The default-user step below then fills the lists.
      if (is_APPMODE_ISON2MILE)
      {
        _alarmUsers = getStr(_ALARMUSERS_vname);
        _alarmEmails = getStr(_ALARMEMAILS_vname);
        _alarmSends = getStr(_ALARMSENDS_vname);
        _alarmSend1sts = getStr(_ALARMSEND1STS_vname);
        _alarmSendNexts = getStr(_ALARMSENDNEXTS_vname);

        _emailSrvr = getStr(_EMAILSRVR_vname);
      }
      // Unlike the server name, the remaining email settings are read in every mode, and
      // ensureAllIniVarsAreAdded adds their keys in every mode.
      _emailPort = (int)getLong(_EMAILPORT_vname);
      _emailFrom = getStr(_EMAILFROM_vname);
      _emailUser = getStr(_EMAILUSER_vname);
      _emailPass = getStr(_EMAILPASS_vname);
      _emailSubject = getStr(_EMAILSUBJECT_vname);
      _emailSsl = getBool(_EMAILSSL_vname);

      MXSHARE.FOR_MXLIB._ernum = "12090";
      bool add = true;
      // Splitting an empty list gives one empty entry, which never matches the default user, so
      // add stays true.
      string[] theUsers = _alarmUsers.Split(MXSHARE.FOR_ACM._TILDE_CHR);
      foreach (string s in theUsers)
      {
        if (s.Equals(_ALARMUSERDFLT)) { add = false; break; }
      }
      // Example: with _alarmUsers "OPS", the user list becomes "DEFAULT USER~OPS" and the send
      // flags become "true~" plus the old flags. The delays are prefixed with 0.5 and 12 as text,
      // formatted under the current culture.
      if (add)
      { // Set up default
        if (_alarmUsers.Length < 1)
        {
          _alarmUsers = _ALARMUSERDFLT;
          _alarmEmails = _ALARMEMAIL;
          _alarmSends = "true";
          _alarmSend1sts = _ALARMSEND1ST + "";
          _alarmSendNexts = _ALARMSENDNEXT + "";
        }
        else
        {
          _alarmUsers = _ALARMUSERDFLT + MXSHARE.FOR_ACM._TILDE_STR + _alarmUsers;
          _alarmEmails = _ALARMEMAIL + MXSHARE.FOR_ACM._TILDE_STR + _alarmEmails;
          _alarmSends = "true" + MXSHARE.FOR_ACM._TILDE_STR + _alarmSends;
          _alarmSend1sts = _ALARMSEND1ST + MXSHARE.FOR_ACM._TILDE_STR + _alarmSend1sts;
          _alarmSendNexts = _ALARMSENDNEXT + MXSHARE.FOR_ACM._TILDE_STR + _alarmSendNexts;
        }
      }

      // Marks this loader's readiness bit (value 1) without clearing bits set elsewhere.
      Int32 who = 0;
      who |= 1;
      _mxIsReady |= who;
    }

    
    /// <summary>
    /// Appends each key absent from the loaded file, using its static field as value and its
    /// constant as default. Keys already present are left untouched, so a second call adds nothing
    /// new. The parameter hides the static field of the same name.
    /// </summary>
    private void ensureAllIniVarsAreAdded(bool is_APPMODE_ISON2MILE)
    {
      MXSHARE.FOR_MXLIB._ernum = "13000";
      Program.EventLog_WriteEntry(3, "MX:iniFileMX", "inside-001 ensureAllIniVarsAreAdded(_appMode:" + _appMode.ToString() + ")");
      // At this point _appMode has not yet been set from the file, so an absent appMode key is
      // added with the value _appMode already holds (2 on a first run).
      AddVarLongIfNotThere(_APPMODE_vname, _appMode, _APPMODE_DFLT);
      Program.EventLog_WriteEntry(3, "MX:iniFileMX", "inside-002 ensureAllIniVarsAreAdded(" + _doorSys.ToString() + ")");
      AddVarStringIfNotThere(_DOORSYS_vname, _doorSys, _DOORSYS_DFLT);

      Program.EventLog_WriteEntry(5, "MX:iniFileMX", "inside-003 ensureAllIniVarsAreAdded(" + _dmp_BCDEFGHN.ToString() + ")");
      AddVarStringIfNotThere(_DMP_BCDEFGHN_vname, _dmp_BCDEFGHN, _DMP_BCDEFGHN_DFLT);


      // FormMain._tildaUsers gets the static value here; the constructor overwrites it after
      // reading the file.
      AddVarStringIfNotThere(_TILDAUSERS_vname, _tildaUsers, _TILDAUSERS);
      FormMain._tildaUsers = _tildaUsers;

      AddVarLongIfNotThere(_SRVC_LOGDAYS_vname, _srvcLogDays, _SRVC_LOGDAYS_DFLT);
      AddVarLongIfNotThere(_SRVC_DELAY_vname, _srvcDelay, _SRVC_DELAY_DFLT);
      AddVarBoolIfNotThere(_SRVC_INUSE_vname, _srvcInUse, _SRVC_INUSE_DFLT);


      AddVarLongIfNotThere(_LOCALRCV_vname, _localRcvWhen, _LOCALRCV_DFLT);
      AddVarLongIfNotThere(_LOGTIMESTAMP_vname, _logTimeStamp, _LOGTIMESTAMP_DFLT);


      AddVarStringIfNotThere(_LSTN_IPBRDG_vname, _lstn_IPBrdg, _LSTN_IPBRDG);

      AddVarLongIfNotThere(_LOCALPORT_vname, _localPort, _LOCALPORT);
      AddVarLongIfNotThere(_ACLISTENPORT_vname, _acListenPort, _ACLISTENPORT);

      AddVarStringIfNotThere(_SYSTEMNAME_vname, _systemName, _SYSTEMNAME);


      AddVarStringIfNotThere(_LSTN_ACCTDSYS_vname, _lstn_AcctDSys, _LSTN_ACCTDSYS);
      AddVarStringIfNotThere(_LSTN_IPDSYS_vname, _lstn_IPdSys, _LSTN_IPDSYS);
      AddVarLongIfNotThere(_LSTN_PORTDSYS_vname, _lstn_PortDSys, _LSTN_PORTDSYS);

      AddVarLongIfNotThere(_ACCTRLCALLEVERYSECONDS_vname, _acCtrlCallEverySeconds, (Int32)_ACCTRLCALLEVERYSECONDS);

      AddVarLongIfNotThere(_ANALYMAXEVENTSATATIME_vname, _analyMaxEventsAtATime, (Int32)_ANALYMAXEVENTSATATIME);
      AddVarLongIfNotThere(_ACMISONARRAYLEN_vname, _acmIsonArrayLen, (Int32)_ACMISONARRAYLEN);
      AddVarLongIfNotThere(_ANALYMODE_vname, _analyMode, _ANALYMODE);

      AddVarLongIfNotThere(_INIDOEVENTMSEC_vname, _iniDoEventMSec, _INIDOEVENTMSEC);
      AddVarLongIfNotThere(_INIDOEVENTONNUM_vname, _iniDoEventOnNum, _INIDOEVENTONNUM);

      AddVarLongIfNotThere(_PLUGINSLEEP_vname, _pluginSleep, _PLUGINSLEEP);
      AddVarLongIfNotThere(_PLUGINCONNECTMODE_vname, _pluginConnectMode, _PLUGINCONNECTMODE);

      AddVarStringIfNotThere(_REMOTEHOST_vname, _remoteHost, _REMOTEHOST);
      AddVarLongIfNotThere(_REMOTEPORT_vname, _remotePort, _REMOTEPORT);
      AddVarLongIfNotThere(_REMOTEMETHOD_vname, _remoteMethod, _REMOTEMETHOD);

      AddVarLongIfNotThere(_LOGCTRL_vname, _logCtrl, _LOGCTRL);
      AddVarBoolIfNotThere(_CONNECTSTAT_vname, _ConnectStat, _CONNECTSTAT);
      AddVarBoolIfNotThere(_LOGTOFILE_vname, _LogToFile, _LOGTOFILE);
      AddVarBoolIfNotThere(_AUTODEVMAP_vname, _autoDevMap, _AUTODEVMAP);
      AddVarLongIfNotThere(_I2MSWIDTH_vname, _i2mSWidth, _I2MSWIDTH);

      AddVarLongIfNotThere(_I2MSHEIGHT_vname, _i2mSHeight, _I2MSHEIGHT);
      AddVarLongIfNotThere(_I2MLX_vname, _i2mLX, _I2MLX);
      AddVarLongIfNotThere(_I2MLY_vname, _i2mLY, _I2MLY);


      AddVarLongIfNotThere(_SPLITAR1DIST_vname, _splitAR1Dist, _SPLITAR1DIST);
      AddVarLongIfNotThere(_SPLITAR2DIST_vname, _splitAR2Dist, _SPLITAR2DIST);

      AddVarLongIfNotThere(_S2ISWIDTH_vname, _s2iSWidth, _S2ISWIDTH);
      AddVarLongIfNotThere(_S2ISHEIGHT_vname, _s2iSHeight, _S2ISHEIGHT);
      AddVarLongIfNotThere(_S2ILX_vname, _s2iLX, _S2ILX);
      AddVarLongIfNotThere(_S2ILY_vname, _s2iLY, _S2ILY);

      AddVarBoolIfNotThere(_LOCALIPV6_ON_vname, _localIPv6, _LOCALIPV6_ON);

      AddVarStringIfNotThere(_ZKADDR_vname, _zkAddr, _ZKADDR);
      AddVarLongIfNotThere(_ZKPOLLFRQ_vname, _zkPollFrq, _ZKPOLLFRQ);

      // The zkOn key is added with false as its value, not with the _zkOn field.
      AddVarBoolIfNotThere(_ZK_ON_vname, _zkOn, false);

      AddVarStringIfNotThere(_ZKCOMMAND_vname, _zkCommand, _ZKCOMMAND);
      AddVarStringIfNotThere(_ZKLUSER_vname, _zkLUser, _ZKLUSER);
      AddVarStringIfNotThere(_ZKLPASS_vname, _zkLPass, _ZKLPASS);

      AddVarBoolIfNotThere(_AUTOSTART_vname, _autoStart, _AUTOSTART);
      AddVarBoolIfNotThere(_HIDEMINIMIZED_vname, _hideMinimized, _HIDEMINIMIZED);
      AddVarBoolIfNotThere(_RECIPDISCONIFNOTUSE_vname, _RecipDisconIfNotInUse, _RECIPDISCONIFNOTUSE);
      AddVarBoolIfNotThere(_REQUSERSQUICK_vname, _reqUsersQuick, _REQUSERSQUICK);

      // The matrix, user-control, alarm-list and email-server keys are added only in ISON2MILE
      // mode. This matches the mode checks the constructor uses when reading alarm lists and the
      // server name.
      if (is_APPMODE_ISON2MILE)
      {
        AddVarBoolIfNotThere(_MATRIXALARM_vname, _matrixAlarm, _MATRIXALARM);
        AddVarBoolIfNotThere(_MATRIXEVENT_vname, _matrixEvent, _MATRIXEVENT);
        AddVarBoolIfNotThere(_USERCTLALARM_vname, _userCtlAlarm, _USERCTLALARM);
        AddVarBoolIfNotThere(_USERCTLEVENT_vname, _userCtlEvent, _USERCTLEVENT);


        AddVarStringIfNotThere(_ALARMKEYS_vname, _alarmKeys, _ALARMKEYS);
        AddVarBoolIfNotThere(_ALWAYSEVENT_vname, _alwaysEvent, _ALWAYSEVENT);
        // Alarm lists are added empty; the constructor then supplies the default user in memory.
        AddVarStringIfNotThere(_ALARMUSERS_vname, _alarmUsers, "");
        AddVarStringIfNotThere(_ALARMEMAILS_vname, _alarmEmails, "");
        AddVarStringIfNotThere(_ALARMSENDS_vname, _alarmSends, "");
        AddVarStringIfNotThere(_ALARMSEND1STS_vname, _alarmSend1sts, "");
        AddVarStringIfNotThere(_ALARMSENDNEXTS_vname, _alarmSendNexts, "");

        AddVarStringIfNotThere(_EMAILSRVR_vname, _emailSrvr, "");
      }

      AddVarBoolIfNotThere(_BASICAUTH_vname, _basicAuth, _BASICAUTH);
      AddVarBoolIfNotThere(_IGNOREREQUSEERS_vname, _ignoreReqUsers, _IGNOREREQUSEERS);
      AddVarBoolIfNotThere(_IGNOREREX_vname, _ignoreREX, _IGNOREREX);

      AddVarLongIfNotThere(_LOG_MAXBYTES_vname, _log_MaxBytes, _LOG_MAXBYTES);

      AddVarStringIfNotThere(_PLUGIN_IP_vname, _plugin_IP, _PLUGIN_IP);
      AddVarStringIfNotThere(_FREQ_REQDOORS_vname, _Freq_ReqDoors, _FREQ_REQDOORS);
      AddVarBoolIfNotThere(_UPDTDOOR_ONADMIT_vname, _UpdtDoor_OnAdmit, _UPDTDOOR_ONADMIT);
      AddVarBoolIfNotThere(_UPDTDOOR_ONNONPA_vname, _UpdtDoor_OnNonPA, _UPDTDOOR_ONNONPA);
      AddVarStringIfNotThere(_IMGPATH_vname, _ImgPath, _IMGPATH);
      AddVarStringIfNotThere(_DEEPLINK_vname, _DeepLink, _DEEPLINK_PA);
      AddVarStringIfNotThere(_DEEPLINKSUFX_vname, _DeepLinkSUFX, _DEEPLINKSUFX);

      AddVarStringIfNotThere(_ARROWLEFT_vname, _arrowLeft, _ARROWLEFT);
      AddVarStringIfNotThere(_ARROWRIGHT_vname, _arrowRight, _ARROWRIGHT);
      AddVarStringIfNotThere(_ARROWFONT_vname, _arrowFont, _ARROWFONT);

      // The credential keys are added even though the constructor reads them just after this call.
      AddVarStringIfNotThere(_MUSER_vname, _mUser, _MUSER);
      AddVarStringIfNotThere(_MPASS_vname, _mPass, _MPASS);


      AddVarLongIfNotThere(_EMAILPORT_vname, _emailPort, _EMAILPORT);
      AddVarStringIfNotThere(_EMAILFROM_vname, _emailFrom, _EMAILFROM);
      AddVarStringIfNotThere(_EMAILUSER_vname, _emailUser, _EMAILUSER);
      AddVarStringIfNotThere(_EMAILPASS_vname, _emailPass, _EMAILPASS);
      AddVarStringIfNotThere(_EMAILSUBJECT_vname, _emailSubject, _EMAILSUBJECT);
      AddVarBoolIfNotThere(_EMAILSSL_vname, _emailSsl, _EMAILSSL);

      AddVarStringIfNotThere(_DEVMAPCOL1_vname, _devMapCol1, _DEVMAPCOL1);
      AddVarStringIfNotThere(_DEVMAPCOL2_vname, _devMapCol2, _DEVMAPCOL2);
      AddVarStringIfNotThere(_DEVMAPCOLGUID_vname, _devMapColGuid, _DEVMAPCOLGUID);
      AddVarStringIfNotThere(_DEVMAPCOLDBMSEC_vname, _devMapColDBMSec, _DEVMAPCOLDBMSEC);
      AddVarStringIfNotThere(_DEVMAPCOLDBEVNT_vname, _devMapColDBEvent, _DEVMAPCOLDBEVNT);
    }

    #endregion

    #region plugin INI file control - Read / Write methods

    /// <summary>
    /// Generic sleep until _mxIsReady reaches expected value, then continue.
    /// </summary>
    /// <param name="secondsToWait"></param>
    /// <returns></returns>
    public static int sleepTillSystemReady(int secondsToWait)
    {

      // Deadline after which the wait gives up, even if the system is not ready.
      DateTime dtBeforeQuit = DateTime.Now.AddSeconds((double)secondsToWait);

      // Checks readiness before each sleep. With secondsToWait of 0 or less, the loop never runs
      // and the current value is returned at once.
      while ((_mxIsReady < 7) && (DateTime.Now < dtBeforeQuit))
      {
        System.Threading.Thread.Sleep(slp_400);
      }
      // Returns the bits reached, which can be below 7 on timeout. Callers compare the result
      // themselves.
      Program.EventLog_WriteEntry(1, "MX:INIgetStr", "sleepTillSystemReady() returning (" + _mxIsReady.ToString() + ")");
      return _mxIsReady;
    }

    /// <summary>
    /// Reads a text file into an array of lines at least minLineLen characters long. An absent file
    /// gives an empty array, and errors are reported on the status display instead of being thrown.
    /// </summary>
    public static string[] fileToAy(int minLineLen, string filename)
    {

      string stepping = "0";
      string[] theStrAy = new string[0];
      try
      {
        List<string> iniLines_list = new List<string>();
        // stepping records the last step reached, so the exception message shows where the read
        // stopped.
        stepping = "1.count=" + iniLines_list.Count;
        if (System.IO.File.Exists(filename))
        {
          System.IO.StreamReader theReader = new System.IO.StreamReader(filename);
          System.IO.FileInfo fi = new System.IO.FileInfo(filename);
          stepping = "2.count=" + iniLines_list.Count;
          string onLine;
          while ((onLine = theReader.ReadLine()) != null)
          {
            stepping = "3.count=" + iniLines_list.Count;
            // Strips any trailing CR or LF characters before the length test.
            while (onLine.EndsWith("\r") || onLine.EndsWith("\n"))
              onLine = onLine.Substring(0, onLine.Length - 1);
            stepping = "4.count=" + iniLines_list.Count;
            // minLineLen 0 keeps blank lines; minLineLen 3 drops a line such as "ab".
            if (onLine.Length >= minLineLen)
            {
              stepping = "5.count=" + iniLines_list.Count;
              iniLines_list.Add(onLine);
              stepping = "6.count=" + iniLines_list.Count;
            }
            stepping = "7.count=" + iniLines_list.Count;
          }
          stepping = "8.count=" + iniLines_list.Count;
          theReader.Close();
        }
        stepping = "9.count=" + iniLines_list.Count;
        // Copies the kept lines into an exactly sized array, which is the value returned.
        theStrAy = new string[iniLines_list.Count];
        stepping = "A";
        for (int i = 0; i < theStrAy.Length; i++)
        {
          stepping = "B." + i;

          theStrAy[i] = iniLines_list[i];

          stepping = "C." + i;
        }
        stepping = "D";
      }
      catch (Exception e)
      {
        // The error goes to the status display at level 3. The caller still gets theStrAy: an
        // empty array if the failure came before the copy, otherwise an array with null slots that
        // were not yet filled.
        FormMain._this.formMain_UpdateStatus(3, "Exception fileToAy(" + 
                                                 minLineLen + ", \"" +
                                                 filename + "\") Exception(at:" + 
                                                 stepping + "): " + e.Message);
      }
      return theStrAy;
    }
    #endregion


    #region Variable reading/writing

    /// <summary>
    /// Adds the key only when indexOf reports it absent (-1). An existing entry keeps its stored
    /// value even if it differs from value.
    /// </summary>
    public void AddVarStringIfNotThere(string varName, string value, string defaultValue)
    {
      int ndx = indexOf(varName);
      if (ndx < 0)
        AddVarString(varName, value, defaultValue);
    }

    /// <summary>
    /// Hides the base method and forwards to it unchanged, returning the base result.
    /// </summary>
    new public bool AddVarString(string varName, string value, string defaultValue)
    {
      return base.AddVarString(varName, value, defaultValue);
    }

    public void AddVarBoolIfNotThere(string varName, bool value, bool defaultValue)
    {
      int ndx = indexOf(varName);
      if (ndx < 0)
        AddVarBool(varName, value, defaultValue);
    }
  
    new public bool AddVarBool(string varName, bool value, bool defaultValue)
    {
      return base.AddVarBool(varName, value, defaultValue);
    }

    new public bool AddVarDouble(string varName, double value, double defaultValue)
    {
      return base.AddVarDouble(varName, value, defaultValue);
    }

    public void AddVarLongIfNotThere(string varName, long value, long defaultValue)
    {
      int ndx = indexOf(varName);
      if (ndx < 0)
        AddVarLong(varName, value, defaultValue);
    }

    new public bool AddVarLong(string varName, long value, long defaultValue)
    {
      return base.AddVarLong(varName, value, defaultValue);
    }

    /// <summary>
    /// Returns the stored text when the lookup finds the key, otherwise defaultValue. For example,
    /// reading tildaUsers with _TILDAUSERS returns the built-in list when the file has no such key.
    /// </summary>
    new public string getStr(string varName, string defaultValue)
    {
      if (iniFile._ExtraEventLogMessage)
        Program.EventLog_WriteEntry(5, "MX:INIgetStr", "Before. varName is: " + varName);
      if (iniFile._ExtraEventLogMessage)
        Program.EventLog_WriteEntry(5, "MX:INIgetStr", "After. varName is: " + varName);
      // Calls the one-argument getStr inherited from iniFile. The result is trusted only if that
      // call set _lastIniVarWasFound.
      string retStr = getStr(varName);
      if (_lastIniVarWasFound)
      {
        return retStr;
      }
      return defaultValue;
    }

    /// <summary>
    /// The typed getters hide the base versions and forward to them; the constructor's reads go
    /// through these.
    /// </summary>
    new public Boolean getBool(String varName)
    {
      return base.getBool(varName);
    }

    new public double getDouble(String varName)
    {
      return base.getDouble(varName);
    }

    new public Int64 getLong(String varName)
    {
      return base.getLong(varName);
    }

    /// <summary>
    /// The setters forward to the base class and return whatever it returns; they do not touch the
    /// static fields of this class.
    /// </summary>
    new public Int64 setLong(String varName, Int64 val)
    {
      return base.setLong(varName, val);
    }
    new public string setStr(String varName, string val)
    {
      return base.setStr(varName, val);
    }
    new public bool setBool(String varName, bool val)
    {
      return base.setBool(varName, val);
    }
    new public double setDouble(String varName, double val)
    {
      return base.setDouble(varName, val);
    }

    #endregion
  }
}
