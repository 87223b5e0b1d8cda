/*
 * Shared settings for the bridge: placeholder tags, timing and retry limits, labels, command and
 * status texts, event and field names, status colors and door error names. Two small methods sit
 * among them. isNew_PLUGINCONNECTMODE turns a numeric connect mode into a flag, and isAlert checks
 * an event name against the alert list, ignoring case. Const members are copied into each calling
 * assembly when it is compiled, so changing one requires rebuilding its callers. The few static
 * fields that are not readonly can instead be changed at run time.
 */
using System;

using MXSHARE;

namespace MXSHARE
{
    public class FOR_ACM
    {
        public const string _DeepLinkTagAddUser = "[USERID]";
        /// <summary>
        /// A bracketed token stands in for the ampersand, which XML text cannot hold unescaped.
        /// </summary>
        public const string _DeepLinkTagAmpersand = "[AMP]";
             //xml does not like & ... http://msdn.microsoft.com/en-us/library/ms762579(v=VS.85).aspx 

        public const int _SLEEPMSEC_PLUGIN_MAINLOOP = 125;
        /// <summary>
        /// This is const false, so any code guarded by it is fixed at compile time, unlike the
        /// field below.
        /// </summary>
        public const bool _SLEEPMSEC_AFTERPLUGINEVENTADD_enabled = false; // if ever true, use _SLEEPMSEC_AFTERPLUGINEVENTADD
        /// <summary>
        /// This is static and not readonly, so any code can change it while the program runs.
        /// </summary>
        public static int _SLEEPMSEC_AFTERPLUGINEVENTADD = 100; // in case we ever need it to change

        /// <summary>
        /// Any mode of 1 or more counts as new, and 0 or a negative value does not. The starting
        /// _CUSTOM_CONNECTMODE of 1 gives true.
        /// </summary>
        public static bool isNew_PLUGINCONNECTMODE(int pluginConnectMode) // in case we ever need it to change
        {
            if (pluginConnectMode >= 1) return true;
            return false;
        }


        /// <summary>
        /// This is mutable and starts at 1, a value isNew_PLUGINCONNECTMODE treats as new.
        /// </summary>
        public static int _CUSTOM_CONNECTMODE = 1;

        /// <summary>
        /// All three brand constants hold the same text, so comparing against any one of them gives
        /// the same result.
        /// </summary>
        public const string _BrandNameForMelravia = "MELRAVIA_IM-ACX";
        public const string _BrandName = "MELRAVIA_IM-ACX";
        public const string _BrandNameMX = "MELRAVIA_IM-ACX";
        /// <summary>
        /// The default endpoint is the loopback address on port 85.
        /// </summary>
        public const string _DEFAULT_IPADDR = "127.0.0.1";
        public const int _DEFAULT_PORT = 85;
        /// <summary>
        /// 20 * 60 = 1200 seconds, which is twenty minutes.
        /// </summary>
        public const int _reqDataFromTcp_TimeoutSeconds = 20*60;

        public const string _LABEL_ISONAStoMilestone = "Analytics to Milestone";
        public const string _LABEL_BoschAllegiant = "BOSCH Allegiant to Milestone";
        public const string _LABEL_groupBoxLocalListenAnalytics = "Listener for Events from Analytics Server";
        public const string _LABEL_groupBoxLocalListenBosch = "Listener for Incomming Events from Server or Application";

        public const int _LOGFREQUENCY_CTRLR_ONLINE = 60; //minutes
        public const int _USER_COUNT_PERBLOCK = 50;
        /// <summary>
        /// The user separator is a backquote, a single character.
        /// </summary>
        public const string _USER_SEPERATOR = "`";
        public const string _FILE_BEGIN = ":fileBegin:";
        public const string _FILE_END = ":fileEnd:";
        /// <summary>
        /// Both members are built from the same code point, so the string is the one-character form
        /// of the char. They are static readonly because a method call such as Convert.ToChar
        /// cannot initialise a const.
        /// </summary>
        public static readonly string _TILDE_STR = System.Convert.ToChar(166).ToString();
        public static readonly char _TILDE_CHR = System.Convert.ToChar(166);
        public const bool STOP_ON_TILDA_USER = false; //change to true for debugging only

        /// <summary>
        /// The valid range runs from 15 seconds up to 7 * 24 * 60 * 60 = 604800 seconds, one week.
        /// The value 0 lies outside that range.
        /// </summary>
        public const int _FREQ_REQDOORSMIN = 15; //seconds, yes, this is seconds
        public const int _FREQ_REQDOORSMAX = 7 * 24 * 60 * 60; //seconds, yes, this is seconds
        public const int _FREQ_REQDOORS_NONE = 0; //seconds, yes, this is seconds

        /// <summary>
        /// These are fractions of one, not whole percents: 0.20 is twenty percent and 0.40 is
        /// forty.
        /// </summary>
        public const float _MAXBYTES_PERCNT_4BIGLOG = 0.20f;
        public const float _MAXBYTES_PERCNT_4SMALLLOG = 0.40f;
        /// <summary>
        /// These waits are in seconds as floats: 0.20 before the first query and 2.25 before later
        /// ones.
        /// </summary>
        public const float _DEFAULT_waitB4Query1stSec = 0.20f;
        public const float _DEFAULT_waitB4QuerySec = 2.25f;
        public const string _TellPluginToggleTest1 = "TellPluginToggleTest1";

        /// <summary>
        /// Three tries are allowed, with a 20000-byte read buffer and an 1100 ms read time.
        /// </summary>
        public const int CONNECT2ACMTRYMAX = 3; //3 tries
        public const int READBYT_BUFSIZ = 20000;
        public const int READBYT_MILSEC = 1100;


        public const int _V_NonAcmIdxMilestone = 1;
        public const int _V_NonAcmIdxAnalytics = 5;
        /// <summary>
        /// Each status comes as an _ON and _OFF pair of texts. The WCF status instead has six texts
        /// covering its start and stop stages.
        /// </summary>
        public const string _V_P88_ON = "C88_ON";
        public const string _V_P88_OFF = "C88_OFF";
        public const string _V_P89_ON = "C89_ON";
        public const string _V_P89_OFF = "C89_OFF";
        public const string _V_NonAcmMilestone_ON = "M_ON";
        public const string _V_NonAcmMilestone_OFF = "M_OFF";
        public const string _V_NonAcmAnalytics_ON = "A_ON";
        public const string _V_NonAcmAnalytics_OFF = "A_OFF";
        public const string _V_PAccessListnr_ON = "CAL_ON";
        public const string _V_PAccessListnr_OFF = "CAL_OFF";
        public const string _V_PAccessRemote_ON = "CAR_ON";
        public const string _V_PAccessRemote_OFF = "CAR_OFF";
        public const string _V_PAccessWcf_Working = "WCF_ON";
        public const string _V_PAccessWcf_Starting = "WCF_Starting";
        public const string _V_PAccessWcf_Started = "WCF_Started";
        public const string _V_PAccessWcf_OFF = "WCF_OFF";
        public const string _V_PAccessWcf_Stopping = "WCF_Stopping";
        public const string _V_PAccessWcf_Ready = "WCF_Ready";
        public const string _DoorWcfSrvc_StartDoorSrv = "StartDoorSrv";
        public const string _DoorWcfSrvc_DrSrvStarted = "DrSrvStarted";
        /// <summary>
        /// Static field initialisers run in the order they are written. The two aliases below must
        /// stay after these colors, or they would receive the default empty Color.
        /// </summary>
        public static readonly System.Drawing.Color _PORTSTAT_RED = System.Drawing.Color.FromArgb(255, 115, 115);
        public static readonly System.Drawing.Color _PORTSTAT_GREEN = System.Drawing.Color.FromArgb(10, 235, 10);
        /// <summary>
        /// The ON and OFF colors point at the port status colors, so editing a port color changes
        /// the matching ON or OFF color too.
        /// </summary>
        public static readonly System.Drawing.Color _V_Color_ON = _PORTSTAT_GREEN;
        public static readonly System.Drawing.Color _V_Color_OFF = _PORTSTAT_RED;
        public const int MAX_ALARMSTAT_COUNT = 9;
        public const string MX_CNFG_REQDOORS = "reqDoors";
        public const string MX_CNFG_REQDR_CTRLRS = "reqDoorCtrlrs";
        public const string MX_CNFG_REQUSERS = "reqUsers";
        public const string MX_CNFG_REQUSER1 = "reqUser1";
        public const string MX_CONTINUE_LASTREQ = "continueLastReq";
        public const string MX_CNFG_REQDOOR1 = "reqDoor1";
        public const string MX_CNFG_PLUGINSET_SLEEPMSEC = "SET_SLEEPMSEC";
        public const string MX_CNFG_PLUGINSET_CONNECTMODE = "SET_CONNECTMODE";

        public const string MX_CONNECT_L = "CONNECT_A2MX";
        public const string MX_STARTING_REQUSERS = "MXREQ_USERS";
        public const string MX_ABORT_REQUSERS = "MXABORT_REQUSERS";
        public const string MX_DISCONNECT89 = "DISCONNECT89";
        /// <summary>
        /// These start with a dot, so they read as suffixes on a longer name.
        /// </summary>
        public const string MX_89_EVENT = ".EVENT";
        public const string MX_89_STATUS = ".STATUS";
        public const string MX_89_ALERT = ".ALERT";



        public const string MX_DOOR_UNLOCKED = "UNLOCKED";
        public const string MX_DOOR_LOCKED = "NORMAL";
        public const string MX_DOOR_LOCKDOWN = "LOCKDOWN";
        public const string MX_DOOR_UNKNOWN = "UNKNOWN";
        /// <summary>
        /// MX_ACCS_GRANT and MX_ACCS_APPROVE both hold "ADMIT", and MX_ACCS_DENY holds "REJECT"
        /// like the three decline constants below. A received value therefore cannot tell these
        /// constants apart.
        /// </summary>
        public const string MX_ACCS_GRANT = "ADMIT";
        public const string MX_ACCS_GRANT_NOCREDENTIALS = "OPERATIONS ADMIT";
        public const string MX_ACCS_DENY = "REJECT";
        public const string MX_DOOR_ERROR = "DOORERR";

        public const string MX_DOOR_ONCONNECTEDSTATUS = "onConnectedStatus";
        /// <summary>
        /// This is the same word as the one above in upper case, for comparisons against
        /// upper-cased text.
        /// </summary>
        public const string MX_DOOR_ONCONNECTEDSTATUSUPPER = "ONCONNECTEDSTATUS";
        public const string MX_ACCS_APPROVE = "ADMIT";
        public const string MX_ACCS_DECLINENOBADGE = "REJECT";
        public const string MX_ACCS_DECLINENOTIMEZONE = "REJECT";
        public const string MX_ACCS_DECLINELOCKDOWN = "REJECT";
        public const string MX_DOOR_STATE_OPEN = "OPENED";
        public const string MX_DOOR_STATE_CLOSED = "CLOSED";
        public const string MX_DOOR_STATE_FAULT = "FAULT";
        /// <summary>
        /// These two texts equal MX_DOOR_UNKNOWN and MX_DOOR_LOCKDOWN, so a door state and a lock
        /// state with these values cannot be told apart by text alone.
        /// </summary>
        public const string MX_DOOR_STATE_UNKNOWN = "UNKNOWN";
        public const string MX_DOOR_STATE_LOCKDOWN = "LOCKDOWN";


        public const string _EV_SystemConnected = "SystemConnected";
        public const string _EV_DoorControllerConnected = "DoorControllerConnected";
        public const string _EV_AccessGranted = "AccessGranted";
        public const string _EV_AccessGranted_NOCREDENTIALS = "AccessGrantedNoC";
        public const string _EV_AccessDenied = "AccessDenied";
        public const string _EV_AccessDeniedUserNotFound = "AccessDeniedUserNotFound";
        public const string _EV_DoorUnlock = "DoorUnlock";
        public const string _EV_DoorLock = "DoorLock";
        /// <summary>
        /// These share their texts with _doorEr_DoorForcedOpen and _doorEr_DoorOpenTooLong.
        /// </summary>
        public const string _EV_DoorForcedOpen = "DoorForcedOpen";
        public const string _EV_DoorOpenTooLong = "DoorOpenTooLong";



        public const string _EV_SmartCli_Lock = "Smart Client - Lock";    //custom
        public const string _EV_SmartCli_Unlock = "Smart Client - Unlock";    //custom
        public const string _EV_SmartCli_Admit = "Smart Client - Admit";    //custom

        public const string _xpTimeAccessCtrl = "AccessCtrl";
        public const string _xpTimeIMACX = "IM-ACX";
        public const string _xpTimePLUGIN = "PLUGIN";
        public const string _xP_time = "xpTime";
        public const string _xP_doorId = "doorId";
        public const string _xP_doorRdrId = "doorRdrId";
        public const string _xP_userId = "userId";
        public const string _xP_eventName = "eventName";
        public const string _xP_eventType = "eventType";
        public const string _xP_message = "message";
        public const string _xP_isOpen = "isOpen";
        public const string _xP_isLocked = "isLocked";
        public const string _xP_badge = "badge";

        //logfriendly ints for smartclient button messages
        public const int _logLvl_setVisual = 900;
        /// <summary>
        /// Log level numbers 900 to 902 mark the button message kinds.
        /// </summary>
        public const int _logLvl_setButtonTest1Text = 901;
        public const int _logLvl_MyMsg = 902;

        public static readonly int _SMARTCLI_BMODE_ZERO = 0;
        public static readonly int _SMARTCLI_BMODE_TIMESTAMP = 1;
        /// <summary>
        /// The button mode is fixed at zero here, and being readonly it cannot change after type
        /// initialisation.
        /// </summary>
        public static readonly int _SMARTCLI_BUTTONMODE = _SMARTCLI_BMODE_ZERO;
        public static readonly bool _UNLOCKBTN_DOESADMIT = false;
        public static readonly bool _CONTAINSADMIT_affectsPLUGIN = false;







        public const int _handlePluginReq_HAVE_READMSG = 1;
        public const int _handlePluginReq_NEED_READMSG = 2;

        public const int SEND_EVENT = 1;
        public const int SEND_ALARM = 2;


        /// <summary>
        /// The six names match the AccessPt door error constants further down.
        /// </summary>
        public static readonly string[] _PA_AlertsAy = new string[] {
            "AccessPtDisabled",
            "AccessPtAUXALARM",
            "AccessPtREXALARM",
            "AccessPtCREDENTIALREJECTED",
            "AccessPtCREDENTIALEXPIRED",
            "AccessPtCREDENTIALOVERLIMIT"
        };

        /// <summary>
        /// Both sides are upper-cased before each comparison, so "accessptauxalarm" matches
        /// "AccessPtAUXALARM". The search is linear over the six entries. A null argument throws
        /// NullReferenceException from ToUpper.
        /// </summary>
        public static bool isAlert(string accessPtEvent)
        {
            string accessPtEventUPPER = accessPtEvent.ToUpper();
            for (int ii = 0; ii < _PA_AlertsAy.Length; ii++)
            {
                if (_PA_AlertsAy[ii].ToUpper().Equals(accessPtEventUPPER)) return true;
            }
            return false;
        }

        /// <summary>
        /// isAlert returns true for the AccessPt texts here and false for DoorForcedOpen,
        /// DoorOpenTooLong and ConnectionLost.
        /// </summary>
        public const string _doorEr_DoorForcedOpen = "DoorForcedOpen";
        public const string _doorEr_DoorOpenTooLong = "DoorOpenTooLong";
        public const string _doorEr_ConnectionLost = "ConnectionLost";
        public const string _doorEr_AccessPtDisabled = "AccessPtDisabled";
        public const string _doorEr_AccessPtTAMPER = "AccessPtDisabled";
        public const string _doorEr_AccessPtAUXALARM = "AccessPtAUXALARM";
        public const string _doorEr_AccessPtREXALARM = "AccessPtREXALARM";
        public const string _doorEr_AccessPtCREDENTIALREJECTED = "AccessPtCREDENTIALREJECTED";
        public const string _doorEr_AccessPtCREDENTIALEXPIRED = "AccessPtCREDENTIALEXPIRED";
        public const string _doorEr_AccessPtCREDENTIALOVERLIMIT = "AccessPtCREDENTIALOVERLIMIT";


        public const string _doorCmd_AcknwlgAlarm = "AcknwlgAlarm";
        /// <summary>
        /// This command text contains a space, unlike the other command names.
        /// </summary>
        public const string _cmdIn_ClearAlarm = "CLEAR ALARM";
    }
}
