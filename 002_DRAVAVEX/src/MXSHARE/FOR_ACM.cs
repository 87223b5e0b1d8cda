/*
 * Holds the shared vocabulary of an access-control bridge: protocol tokens, event and state names,
 * config keys, UI labels, timing values and status colours. It also holds a state manager that
 * turns server, controller and door changes into ACState lists and publishes them through the
 * inherited FireStatesChanged. Taking a server offline cascades to each of its controllers, and
 * each controller resets and republishes its doors. One static timestamp, shared by all manager
 * instances, limits the controller-online log to once a minute. Two builder methods map
 * single-character flags to ACState values, which callers can pass to ACStateChanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using VideoOS.Platform.AccessControl;
using VideoOS.Platform.AccessControl.Plugin;
using DRAVAVEX.Plugin;

namespace MXSHARE
{
    /// <summary>
    /// Has no instance state; it is a bag of public constants, a few process-wide statics and one
    /// helper, all used through the class name.
    /// </summary>
    public class FOR_ACM
    {
        /// <summary>
        /// Public const values are copied into the code that references them when that code is
        /// compiled, so changing one here needs every user rebuilt; the static fields further down
        /// are read at run time instead.
        /// </summary>
        public const string _DeepLinkTagAddUser = "[USERID]";
        public const string _DeepLinkTagAmpersand = "[AMP]";
        public const int _SLEEPMSEC_PLUGIN_MAINLOOP = 125;
        public const bool _SLEEPMSEC_AFTERPLUGINEVENTADD_enabled = false;
        public const string _BrandNameForMelravia = "MELRAVIA_IM-ACX";
        public const string _BrandName = "MXPBridge";
        public const string _BrandNameMX = "MXPBridge";
        public const string _DEFAULT_IPADDR = "127.0.0.1";
        public const int _DEFAULT_PORT = 85;
        public const int _reqDataFromTcp_TimeoutSeconds = 1200;
        public const string _LABEL_ISONAStoMilestone = "Analytics to Milestone";
        public const string _LABEL_BoschAllegiant = "BOSCH Allegiant to Milestone";
        public const string _LABEL_groupBoxLocalListenAnalytics = "Listener for Events from Analytics Server";
        public const string _LABEL_groupBoxLocalListenBosch = "Listener for Incomming Events from Server or Application";
        public const int _LOGFREQUENCY_CTRLR_ONLINE = 60;
        public const int _USER_COUNT_PERBLOCK = 50;
        public const string _USER_SEPERATOR = "`";
        public const string _FILE_BEGIN = ":fileBegin:";
        public const string _FILE_END = ":fileEnd:";
        public const bool STOP_ON_TILDA_USER = false;
        public const int _FREQ_REQDOORSMIN = 15;
        public const int _FREQ_REQDOORSMAX = 604800;
        public const int _FREQ_REQDOORS_NONE = 0;
        public const float _MAXBYTES_PERCNT_4BIGLOG = 0.2f;
        public const float _MAXBYTES_PERCNT_4SMALLLOG = 0.4f;
        public const float _DEFAULT_waitB4Query1stSec = 0.2f;
        public const float _DEFAULT_waitB4QuerySec = 2.25f;
        public const string _TellPluginToggleTest1 = "TellPluginToggleTest1";
        public const int CONNECT2ACMTRYMAX = 3;
        public const int READBYT_BUFSIZ = 20000;
        public const int READBYT_MILSEC = 1100;
        public const int SEND_EVENT = 1;
        public const int SEND_ALARM = 2;
        public const int _handlePluginReq_HAVE_READMSG = 1;
        public const int _handlePluginReq_NEED_READMSG = 2;
        /// <summary>
        /// Distinct small codes: SEND_EVENT and SEND_ALARM are 1 and 2, and the two
        /// _handlePluginReq values are also 1 and 2, so each pair must be compared only with its
        /// own partner.
        /// </summary>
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
        public const string MX_89_EVENT = ".EVENT";
        public const string MX_89_STATUS = ".STATUS";
        public const string MX_89_ALERT = ".ALERT";
        public const string MX_DOOR_UNLOCKED = "UNLOCKED";
        public const string MX_DOOR_LOCKED = "NORMAL";
        public const string MX_DOOR_LOCKDOWN = "LOCKDOWN";
        public const string MX_DOOR_UNKNOWN = "UNKNOWN";
        /// <summary>
        /// "OPERATIONS ADMIT" contains "ADMIT", so a substring test for the grant token also
        /// matches the no-credentials grant; only an exact comparison tells them apart.
        /// </summary>
        public const string MX_ACCS_GRANT = "ADMIT";
        public const string MX_ACCS_GRANT_NOCREDENTIALS = "OPERATIONS ADMIT";
        public const string MX_ACCS_DENY = "REJECT";
        public const string MX_DOOR_ERROR = "DOORERR";
        public const string MX_DOOR_ONCONNECTEDSTATUS = "onConnectedStatus";
        /// <summary>
        /// Same word as the line above in upper case, for comparison against text that has been
        /// upper-cased.
        /// </summary>
        public const string MX_DOOR_ONCONNECTEDSTATUSUPPER = "ONCONNECTEDSTATUS";
        public const string MX_ACCS_APPROVE = "ADMIT";
        /// <summary>
        /// The three decline reasons share the "REJECT" token with MX_ACCS_DENY, so a received
        /// "REJECT" equals all four constants.
        /// </summary>
        public const string MX_ACCS_DECLINENOBADGE = "REJECT";
        public const string MX_ACCS_DECLINENOTIMEZONE = "REJECT";
        public const string MX_ACCS_DECLINELOCKDOWN = "REJECT";
        public const string MX_DOOR_STATE_OPEN = "OPENED";
        public const string MX_DOOR_STATE_CLOSED = "CLOSED";
        public const string MX_DOOR_STATE_FAULT = "FAULT";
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
        public const string _EV_DoorForcedOpen = "DoorForcedOpen";
        public const string _EV_DoorOpenTooLong = "DoorOpenTooLong";
        public const string _EV_SmartCli_Lock = "Smart Client - Lock";
        public const string _EV_SmartCli_Unlock = "Smart Client - Unlock";
        public const string _EV_SmartCli_Admit = "Smart Client - Admit";
        public const string _EV_SmartCli_Lockdown = "Smart Client - Lockdown";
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
        public const int _logLvl_setVisual = 900;
        public const int _logLvl_setButtonTest1Text = 901;
        public const int _logLvl_MyMsg = 902;
        public const int _V_NonAcmIdxMilestone = 1;
        public const int _V_NonAcmIdxAnalytics = 5;
        public const string _V_NonAcmMilestone_ON = "M_ON";
        public const string _V_NonAcmMilestone_OFF = "M_OFF";
        public const string _V_NonAcmAnalytics_ON = "A_ON";
        public const string _V_NonAcmAnalytics_OFF = "A_OFF";
        public const string _V_P88_ON = "C88_ON";
        public const string _V_P88_OFF = "C88_OFF";
        public const string _V_P89_ON = "C89_ON";
        public const string _V_P89_OFF = "C89_OFF";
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
        public const string _cmdIn_ClearAlarm = "CLEAR ALARM";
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
        /// Mutable static, unlike the surrounding constants: one value for the whole process, and
        /// any code may change it while running.
        /// </summary>
        public static int _SLEEPMSEC_AFTERPLUGINEVENTADD = 100;
        /// <summary>
        /// Starts at 1, which isNew_PLUGINCONNECTMODE treats as a new connect mode.
        /// </summary>
        public static int _CUSTOM_CONNECTMODE = 1;

        /// <summary>
        /// The string and char forms are built from the same code point, so the string always holds
        /// exactly that one character.
        /// </summary>
        public static readonly string _TILDE_STR = Convert.ToChar(166).ToString();
        public static readonly char _TILDE_CHR = Convert.ToChar(166);

        public static readonly bool _UNLOCKBTN_DOESADMIT = false;
        public static readonly bool _CONTAINSADMIT_affectsPLUGIN = false;

        public static readonly int _SMARTCLI_BMODE_ZERO = 0;
        public static readonly int _SMARTCLI_BMODE_TIMESTAMP = 1;
        /// <summary>
        /// Static readonly fields initialise in textual order, so _SMARTCLI_BMODE_ZERO is already 0
        /// here; moving this line above it would still give 0, but only by default.
        /// </summary>
        public static readonly int _SMARTCLI_BUTTONMODE = _SMARTCLI_BMODE_ZERO;

        /// <summary>
        /// FromArgb with three arguments makes a fully opaque colour (alpha 255).
        /// </summary>
        public static readonly System.Drawing.Color _PORTSTAT_RED = System.Drawing.Color.FromArgb(255, 115, 115);
        public static readonly System.Drawing.Color _PORTSTAT_GREEN = System.Drawing.Color.FromArgb(10, 235, 10);
        /// <summary>
        /// These copy the colours declared just above; if they were moved above those fields, they
        /// would read the still-empty default Color.
        /// </summary>
        public static readonly System.Drawing.Color _V_Color_ON = _PORTSTAT_GREEN;
        public static readonly System.Drawing.Color _V_Color_OFF = _PORTSTAT_RED;

        /// <summary>
        /// Any mode of 1 or more counts as new: 1 or 7 gives true, while 0 or any negative value
        /// gives false.
        /// </summary>
        public static bool isNew_PLUGINCONNECTMODE(int pluginConnectMode)
        {
            if (pluginConnectMode >= 1)
            {
                return true;
            }

            return false;
        }
    } // end class

}
namespace DRAVAVEX.Managers {
	/// <summary>
	/// The State manager is responsible for the Status information of all AC elements.
	/// </summary>
	public class MXPBridgeStateManager : ACStateManager
	{
		/// <summary>
		/// Private and const; nothing else in this class reads it.
		/// </summary>
		private const bool _USE_BuiltInIcons = false;

		/// <summary>
		/// Set once by the constructor; GetStates uses its ConfigurationManager to look up items by
		/// id.
		/// </summary>
		private ISystem _system;

		/// <summary>
		/// Internal, so only code in this assembly can create the manager and pass in the system it
		/// reads items from.
		/// </summary>
		internal MXPBridgeStateManager(ISystem system)
		{
			_system = system;
		}

		/// <summary>
		/// Update Panels for the <see cref="ACManagedPanel"/> defined operationableInstanceIds with current states.
		/// </summary>
		/// <param name="operationableInstanceIds">Panel Ids</param>
		/// <returns></returns>
		public override IEnumerable<ACState> GetStates(IEnumerable<string> operationableInstanceIds)
		{
			// Search items and return currect states for all found items
			return (from string id in operationableInstanceIds select _system.ConfigurationManager.LookupItem<ConfigurationItem>(id) into item where item != null select item.Status).ToArray();
		}

		/// <summary>
		/// Publishes the server's status on its own first, then walks its children. The foreach
		/// casts each child to DoorControllerItem, so every child must be of that type. Each
		/// controller then fires its own event with its doors, so one server going offline raises 1
		/// + N events for N controllers.
		/// </summary>
		internal void SetServerOffline(ServerItem serverItem)
		{
			serverItem.Connected = false;

			var states = new List<ACState>
			             	{
			             		serverItem.Status,
			             	};

			FireStatesChanged(states);

			foreach (DoorControllerItem doorCtrlr in serverItem.Children)
			{
				SetDoorControllerOffline(doorCtrlr);
			}
		}

		/// <summary>
		/// Only the server's own status is published; its controllers stay as they were until
		/// SetDoorControllerOnline is called for each one.
		/// </summary>
		internal void SetServerOnline(ServerItem serverItem)
		{
			serverItem.Connected = true;

			var states = new List<ACState>
			             	{
			             		serverItem.Status,
			             	};

			FireStatesChanged(states);
		}

		/// <summary>
		/// Resets every door under the controller before building the list, so the published door
		/// states are the reset ones. The list also carries the parent server's status, so Parent
		/// must not be null.
		/// </summary>
		internal void SetDoorControllerOffline(DoorControllerItem doorController)
		{
			doorController.Connected = false;

			foreach (DoorItem door in doorController.Children)
			{
				door.ResetStatus();
			}

			var states = new List<ACState>
			             	{
			             		doorController.Parent.Status,
			             		doorController.Status,
			             	};

			// Appends one status per door: a controller with 3 doors publishes 5 states in one
			// event (server, controller and 3 doors).
			states.AddRange(doorController.Children.Select(door => door.Status));

			FireStatesChanged(states);

			ACUtil.Log(false, "MXPBridgeStateManager",
			           string.Format(CultureInfo.InvariantCulture, "Controller {0} offline.", doorController.Name));
		}

        /// <summary>
        /// Shared by every instance and controller. It starts at class initialisation, so the first
        /// online message is always logged.
        /// </summary>
        private static System.DateTime timeForMsg = System.DateTime.Now;

		internal void SetDoorControllerOnline(DoorControllerItem doorController)
		{
			doorController.Connected = true;

			var states = new List<ACState>
			             	{
			             		doorController.Parent.Status,
			             		doorController.Status
			             	};

			FireStatesChanged(states);

            DateTime timeForStateMsg = System.DateTime.Now;

			// Logs only once the current time has reached the stored mark, then moves the mark 60
			// seconds ahead. Example: controller A comes online at t=0 and is logged, and the next
			// allowed time becomes t=60; controller B comes online at t=10 and fires its states
			// but writes no log line.
			if(timeForStateMsg.CompareTo(MXPBridgeStateManager.timeForMsg) >= 0)
			{
				LogFile.ACUtil_Log(3, "MXPBridgeStateManager",
					string.Format(CultureInfo.InvariantCulture, "Controller {0} online.", doorController.Name));
                MXPBridgeStateManager.timeForMsg = System.DateTime.Now.AddSeconds(60);
			}
		}

		/// <summary>
		/// Publishes just this door's status. The log joins its state ids, for example "DoorClosed,
		/// DoorLocked", and reads door.Parent, which must be set.
		/// </summary>
		internal void DoorStatusChanged(DoorItem door)
		{
			FireStatesChanged(new[] { door.Status });

			ACUtil.Log(false, "MXPBridgeStateManager",
			           string.Format(CultureInfo.InvariantCulture, "Status set on door '{0}' on controller {1} ({2}): {3}",
			                         door.Name, door.Parent.Name, door.Parent.Id, string.Join(", ", door.Status.StateTypeIds)));
		}

		/// <summary>
		/// A state is changed.
		/// </summary>
		/// <param name="state">ACState to change. State.InstanceId must reference an existing operationableInstance.</param>
		public void ACStateChanged(ACState state)
		{
			// Forwards a caller-built state unchanged, for example one from buildDoorACState, as a
			// one-element batch.
			FireStatesChanged(new[] { state });
		}

		/// <summary>
		/// Builds a status object for a door controller based on the input parameters.
		/// </summary>
		public ACState buildDoorCtrlrACState(string doorCtrlrId, char isConnected)
		{
			// Only an upper-case 'T' means connected and only 'F' means failed. Any other
			// character, such as '?' or 't', also gives "DoorControllerConnectionFailed", but with
			// the unknown icon instead of the disconnected one.
			LogFile.ACUtil_Log(3, "MXPBridgeStateManager","buildDoorCtrlrACState("+doorCtrlrId+", "+isConnected.ToString()+")");

			if (isConnected == 'T')
			{
				return new ACState(doorCtrlrId,
								   new List<string> { "DoorControllerConnected" },
								   ACBuiltInIconKeys.ControllerConnected);
			}
			if (isConnected == 'F')
			{
				return new ACState(doorCtrlrId,
								   new List<string> { "DoorControllerConnectionFailed" },
								   ACBuiltInIconKeys.ControllerDisconnected);
			}

			return new ACState(doorCtrlrId,
							   new List<string> { "DoorControllerConnectionFailed" },
							   ACBuiltInIconKeys.ControllerUnknown);
		}

		/// <summary>
		/// Builds a status object for a door based on the input parameters.
		/// </summary>
		public ACState buildDoorACState(string doorId, char isOpen, char isLocked, int logLevel = 3)
		{
			// isOpen is checked first ('?' means unknown, 'T' means open, any other character
			// means closed), then isLocked ('?', 'T', 'L' for lockdown, any other character means
			// unlocked). Example: ('F','T') gives DoorClosed plus DoorLocked with the
			// closed-locked icon. The comparisons are case-sensitive.
			LogFile.ACUtil_Log(logLevel, "MXPBridgeStateManager", "buildDoorACState(" + doorId + ", " + isOpen.ToString() + ", " + isLocked.ToString() + ")");

			// An unknown open state paired with locked 'T' reuses the closed-locked icon. The
			// lockdown cases use a plain string icon key instead of an ACBuiltInIconKeys member.
			if (isOpen == '?') // unknown/not defined
			{
				if (isLocked == '?')
					return new ACState(doorId,
									   new List<string> { "Unknown", "DoorUnknown" },
									   ACBuiltInIconKeys.DoorUnknown);
				if (isLocked == 'T')
					return new ACState(doorId,
									   new List<string> { "Unknown", "DoorLocked" },
									   ACBuiltInIconKeys.DoorClosedLocked);
				//    isLocked == 'L'
				if (isLocked == 'L')
					return new ACState(doorId,
									   new List<string> { "Unknown", "InLockdown" },
									   "LckDnDoorUnknown");

				// Reached for any isLocked other than '?', 'T' or 'L', so ('?','F') gives Unknown
				// plus DoorUnlocked.
				return new ACState(doorId,
								   new List<string> { "Unknown", "DoorUnlocked" },
								   ACBuiltInIconKeys.DoorClosedUnlocked);
			}

			// Example: ('T','L') gives DoorOpen plus InLockdown with the "LckDnDoorOpen" key.
			if (isOpen == 'T')
			{
				if (isLocked == '?')
					return new ACState(doorId,
									   new List<string> { "DoorOpen", "DoorUnknown" },
									   ACBuiltInIconKeys.DoorOpen);
				if (isLocked == 'T')
					return new ACState(doorId,
									   new List<string> { "DoorOpen", "DoorLocked" },
									   ACBuiltInIconKeys.DoorOpenLocked);
				// isLocked == 'L'
				if (isLocked == 'L')
					return new ACState(doorId,
									   new List<string> { "DoorOpen", "InLockdown" },
									   "LckDnDoorOpen");

				return new ACState(doorId,
				                   new List<string> { "DoorOpen", "DoorUnlocked" },
				                   ACBuiltInIconKeys.DoorOpenUnlocked);
			}

			// Reached for every isOpen other than '?' and 'T', including 'F', 'x' and '\0', so the
			// door is treated as closed.
			if (isLocked == '?')
				return new ACState(doorId,
				                   new List<string> { "DoorClosed", "DoorUnknown" },
				                   ACBuiltInIconKeys.DoorClosed);
			if (isLocked == 'T')
				return new ACState(doorId,
				                   new List<string> { "DoorClosed", "DoorLocked" },
				                   ACBuiltInIconKeys.DoorClosedLocked);
			//    isLocked == 'L'
			if (isLocked == 'L')
				return new ACState(doorId,
				                   new List<string> { "DoorClosed", "InLockdown" },
								   "LckDnDoorClosed");

			// Default for a closed door: ('F','F') or ('F','N') both end here as DoorClosed plus
			// DoorUnlocked.
			return new ACState(doorId,
			                   new List<string> { "DoorClosed", "DoorUnlocked" },
			                   ACBuiltInIconKeys.DoorClosedUnlocked);
		}
	}
}
