using System;
using System.Collections.Generic;
using System.Threading;
using VideoOS.Platform.AccessControl.Plugin;
using System.Globalization;
using System.Net.Sockets;
using DRAVAVEX.Plugin;
using DRAVAVEX.Resources;

namespace DRAVAVEX.Managers
{
    /// <summary>
    /// This class handles the creation of the events that are forwarded to the event server.
    /// </summary>
    public class MXPBridgeEventManager : ACEventManager
    {
        private DRAVAVEX.Plugin.ISystem _system;
        private bool _stopRequested;
        internal MXPBridgeEventManager(DRAVAVEX.Plugin.ISystem system)
        {
            _system = system;
        }

        internal void Start()
        {
            ACUtil.Log(false,"MXPBridgeEventManager", "0030: Starting event manager");
            try
            {
                // This reads _system before the null checks below, so a null _system or
                // ConfigurationManager throws here and lands in the general catch rather than
                // reaching those log lines.
                DoorControllerItem[] doorControllers = _system.ConfigurationManager.DoorControllers;

                ACUtil.Log(false, "MXPBridgeEventManager", "0035: ACStateManager.SetDoorControllerOffline.All - (was IToM) : Gets initial state and forwards state changes Event Server, e.g. door open state. "); 
                if (_system == null)
                    ACUtil.Log(true, "EvntMangrStart", "ERROR(0035a): _system == null" );
                else if (_system.ConfigurationManager == null)
                    ACUtil.Log(true, "EvntMangrStart", "ERROR(0035b): _system.ConfigurationManager == null"   );
                else if (_system.ConfigurationManager.ServerItem == null)
                    ACUtil.Log(true, "EvntMangrStart", "ERROR(0035c): _system.ConfigurationManager.ServerItem == null");
                else if (_system.StateManager == null)
                    ACUtil.Log(true, "EvntMangrStart", "ERROR(0035d): _system.StateManager == null"            );
                else if (doorControllers == null)
                    ACUtil.Log(true, "EvntMangrStart", "ERROR(0035e): doorControllers == null"           );
                else
                {
                    LogFile.ACUtil_Log(3, "EvntMangrStart", "OK(If this line is found in log.)" );
                    // The server is marked disconnected and every controller offline before the
                    // thread starts, so states only turn online through later events such as
                    // SystemConnected.
                    _system.ConfigurationManager.ServerItem.Connected = false;
                    foreach (DoorControllerItem DoorController in doorControllers)
                    {
                        _system.StateManager.SetDoorControllerOffline(DoorController);
                    }
                    Thread eventManagerThread = new Thread(Run);
                    eventManagerThread.Name = "DRAVAVEX EventManager Thread";
                    // Cleared just before Start so a Stop followed by a new Start does not leave
                    // the new thread seeing an old stop request.
                    _stopRequested = false;
                    eventManagerThread.Start();
                }
            }
            catch (OperationCanceledException e)
            {
                // Swallowed on purpose so a cancelled start neither logs nor stops the caller; the
                // event thread is then not started.
                ; // do nothing here. 
            }
            catch (Exception e)
            {
                LogFile.ACUtil_Err("EventMangrStart","Exception: " + e.Message);
            }
        }
        

        internal void Stop()
        {
            ACUtil.Log(false, "MXPBridgeEventManager", "0032: Stopping event manager");
            // Only sets the flag; the thread is not joined, so Run must poll _stopRequested itself
            // to end.
            _stopRequested = true;
        }

        private void Run()
        {
        }


        public string getSmartClientUser()
        {

            return MXPBridgeCommandManager._smartCli_User;

        }

        /// <summary>
        /// Assembles an ACEvent for the given event type and forwards it to the event server.
        /// </summary>
        /// <param name="mxpbEventType">The kind of event to create.</param>
        /// <param name="ae">Is a simple struct containing the various event parts.</param>
        public void CreateACEvent(String mxpbEventType, AcmEvent ae)
        {
            // Nulls become empty strings so TryParse and the Equals call on xpTimeSource further
            // down cannot throw.
            if (ae.xpTime == null) ae.xpTime = "";
            if (ae.xpTimeSource == null) ae.xpTimeSource = ""; 
            
            // These are all variables...
            DateTime xpTime     = DateTime.Now;
            String xpTimeSource = ae.xpTimeSource;
            // An unparsable or empty time falls back to now and tags the source as "PLUGIN", so
            // the suffix added for "AccessCtrl" times is skipped.
            if (!DateTime.TryParse(ae.xpTime, out xpTime))
            {
                xpTime = DateTime.Now;
                xpTimeSource = "PLUGIN"; // explains the source of this time stamp.
            }

            // eventType:  The type of event (only user defined events are allowed).
            // The configuration in the Event Server (XProtect Management Client)
            //     That is: Alarms | Rules & Events | Events | 
            //     must define all the events for which there may be a trigger.
            //     
            //     1) The event server manages the configuration of user defined events and analytic events.
            //     2) It also administrates how to handle incoming events and events that 
            //        have been forwarded from other systems.
            String eventType = "";

            // source:  Is the Id for the device that the event is being triggered upon.
            String source = "";

            // message:  is a description of the event.
            String message = "";

            // reason:  The reason the event occurred.
            String reason = null;

            //  sourceNames:  are the names of the devices whose data was collected in this event.
            List<String> sourceNames = new List<String>();

            //  relatedObjectNames:  is intended to be something else - I don't know for sure.
            List<String> relatedObjectNames = new List<String>();

            //  MIP SDK VERSION 4.6
            //  Properties of the event, in the form of name value pairs.
            List<ACProperty> properties = new List<ACProperty>();

            LogFile.ACUtil_Log(3, "MXPBridgeEventManager"
                , "***CREATEACEVENT: [ae.badge" + ae.badge + "]" 
                 + ae.ToString());

            // gets the name of the smart client account as configured in XProtect Management Client
            String       SMRTCLI_User = MXPBridgeCommandManager._smartCli_User;

            // The following flow handles the commands that are associated with a Smart Client
            // operator (users with smart client). These include the commands: 
            // Lock, Unlock, Admit, Lockdown. 
            try
            {
                // Branches are tested in order; an exact name must come before any looser Contains
                // match that would also accept it.
                if (mxpbEventType == "Smart Client - Lock")
                {
                    source = _system.ConfigurationManager.lookupReaderDoorOrCtrl(DEVICE_TYPE.READER, ae.doorRdrId );
                    reason      = mxpbEventType;
                    eventType   = "Door.State.DoorMode:Locked";
                    message     = StringResources.Command_Lock;
                    LogFile.ACUtil_Log(
                      3, "CreateACEvent", 
                      "[SMRTCLI." + SMRTCLI_User + "]LOCK: evntType(" + 
                      eventType + ") src(" + source + ") evntMsg(" + message + 
                      ") reason(" + reason + ")" );
                }
                else if (mxpbEventType == "Smart Client - Lockdown")
                {
                    // byDoorId is really the readerID... doesn't matter which,
                    // maybe even just a command argument.
                    source = _system.ConfigurationManager.lookupReaderDoorOrCtrl(DEVICE_TYPE.READER, ae.doorRdrId);
                    reason = mxpbEventType;
                    eventType = "Door.State.DoorMode:Locked"; 
                    message = StringResources.Command_LockdownThisDoor; // this is really a state change for one door only.
                    LogFile.ACUtil_Log(
                      3, "CreateACEvent",
                      "[SMRTCLI." + SMRTCLI_User + "]LOCK: evntType(" +
                      eventType + ") src(" + source + ") evntMsg(" + message +
                      ") reason(" + reason + ")");

                }
                else if (mxpbEventType == "Smart Client - Unlock")
                {
                    // byDoorId is really the readerID... doesn't matter which,
                    // maybe even just a command argument.
                    source = _system.ConfigurationManager.lookupReaderDoorOrCtrl(DEVICE_TYPE.READER, ae.doorRdrId);
                    reason = mxpbEventType;
                    eventType = "Door.State.DoorMode:Unlocked"; 
                    message = StringResources.Command_Unlock; // this is really a state change for one door only.
                    LogFile.ACUtil_Log(
                      3, "CreateACEvent",
                      "[SMRTCLI." + SMRTCLI_User + "]UNLOCK: evntType(" +
                      eventType + ") src(" + source + ") evntMsg(" + message +
                      ") reason(" + reason + ")");
                }
                else if (mxpbEventType == "Smart Client - Admit" || mxpbEventType.ToUpper().Contains("ADMIT")  )
                {
                    source = _system.ConfigurationManager.lookupReaderDoorOrCtrl(DEVICE_TYPE.READER, ae.doorRdrId);
                    reason = mxpbEventType;
                    eventType = "Door.State.DoorMode:Admit";
                    message = StringResources.Command_Admit; // this is really a state change for one door only.
                    LogFile.ACUtil_Log(
                      3, "CreateACEvent",
                      "[SMRTCLI." + SMRTCLI_User + "]ADMIT: evntType(" +
                      eventType + ") src(" + source + ") evntMsg(" + message +
                      ") reason(" + reason + ")");
                }
                //
                //  Door alarm events: DoorForcedOpen, DoorOpenTooLong
                //
                else if (mxpbEventType == "DoorForcedOpen")
                {
                    source = _system.ConfigurationManager.lookupReaderDoorOrCtrl(DEVICE_TYPE.READER, ae.doorRdrId);
                    reason = mxpbEventType;
                    LogFile.ACUtil_Log(3, "CreateACEvent", mxpbEventType + " source:\"" + source + "\"");
                    eventType = "Door.State.DoorAlarm:DoorForcedOpen";
                    message = StringResources.Event_DoorAlarmForcedOpen;
                }
                else if (mxpbEventType == "DoorOpenTooLong")
                {
                    source = _system.ConfigurationManager.lookupReaderDoorOrCtrl(DEVICE_TYPE.READER, ae.doorRdrId);
                    reason = mxpbEventType;
                    LogFile.ACUtil_Log(3, "CreateACEvent", mxpbEventType + " source:\"" + source + "\"");
                    eventType = "Door.State.DoorAlarm:DoorOpenTooLong";
                    message = StringResources.Event_DoorAlarmDoorOpenTooLong;
                }
                else if (mxpbEventType == "SystemConnected") 
                {
                    source = _system.ConfigurationManager.ServerItem.Id;
                    eventType = "SystemConnected";
                    LogFile.ACUtil_Log(3, "CreateACEvent", mxpbEventType + " source:\"" + source + "\"");
                    message = StringResources.Event_ServerConnected;

                    _system.StateManager.SetServerOnline(_system.ConfigurationManager.ServerItem);
                }
                else if (mxpbEventType == "DoorControllerConnected")
                {
                    source = _system.ConfigurationManager.lookupReaderDoorOrCtrl(DEVICE_TYPE.READER, ae.doorRdrId);
                    reason = mxpbEventType;
                    // Only "T" or "F", in either case, give a known mode; null or any other value
                    // reports the physical state as Unknown.
                    if (ae.isLocked != null && ae.isLocked.ToUpper() == "T")
                    {
                        eventType = "Door.State.DoorMode:Locked";
                        message = "Connected";
                    }
                    else if (ae.isLocked != null && ae.isLocked.ToUpper() == "F")
                    {
                        eventType = "Door.State.DoorMode:Unlocked";
                        message = "Connected";
                    }
                    else
                    {
                        eventType = "Door.State.DoorPhysicalState:Unknown";
                        message = "Unknown";
                    }
                    LogFile.ACUtil_Log(3, "CreateACEvent", "[SMRTCLI." + SMRTCLI_User + "]LOCK: evntType(" +
                                    eventType + ") src(" + source + ") evntMsg(" + message +
                                    ") reason(" + reason + ")");
                }
                //
                // this is a door OPEN with a green light signal...
                //
                // Access control Events handled by this plugin are:
                // 
                //   1)AccessGranted     - a card/credential that is valid. (Door is unlocked and green light is displayed)
                //   2)AccessDenied      - a card/credential that is not associated with a valid CardHolder.
                // 
                // Currently MXPBridge generates two types of AccessGranted:
                //   "AccessGrantedNoC" - is a door "admit" command that is launched by ACMSocket. 
                //                        The open-door-no-credential event.
                //
                //   "AccessGranted"    - is a regular access request that is processed through the MXPBridge Card_Admit strategy.
                //
                else if (mxpbEventType.Contains("AccessGranted"))
                {
                    // byDoorId is really the readerID... doesn't matter which,
                    // maybe even just a command argument.
                    source = ae.doorRdrId;

                    // Record the message in the event log.

                    LogFile.ACUtil_Log(3, "CreateACEvent", mxpbEventType + " source:\"" + source + "\""
                        + " userId(" + ae.userId.Trim() + ")");
                    // Only the NoC variant skips the credential type and the user name, because no
                    // card was shown.
                    if (!mxpbEventType.Equals("AccessGrantedNoC"))
                    {
                        eventType = "AccessControl.AccessGranted.Credential";
                        message = StringResources.Event_AccessControlAccessGrantedCredential.Trim();
                        sourceNames.Add(ae.userId.Trim());
                    }
                    else
                    {
                        // No credential shown: the door is simply admitted.
                        eventType = "Door.Admit";
                        message = StringResources.Event_AccessControlAccessGrantedCredential.Trim();
                    }
                }
                else if (mxpbEventType == "AccessDenied")
                {
                    source = ae.doorRdrId;
                    reason = "Card not valid";

                    LogFile.ACUtil_Log(3, "CreateACEvent", mxpbEventType + " source:\"" + source + "\"");
                    eventType = "AccessControl.Denied.Credential";
                    message = StringResources.Event_AccessControlAccessDeniedCredential;
                    sourceNames.Add(ae.userId);
                }
                else if (mxpbEventType == "AccessDeniedUserNotFound")
                {
                    source = ae.doorRdrId;
                    reason = "Card not valid";

                    LogFile.ACUtil_Log(3, "CreateACEvent", mxpbEventType + " source:\"" + source + "\"");
                    eventType = "AccessControl.Denied.CredentialNotFound";
                    message = StringResources.Event_AccessControlAccessDeniedCredentialNotFound;
                }
                else if (mxpbEventType == "DoorUnlock")
                {
                    String curState = "Unlocked";
                    eventType = "Door.State.DoorMode:" + curState;
                    message = DRAVAVEX.Plugin.TypeDefinitions.GetDoorModeStateName(curState);

                    // byDoorId is really the readerID... doesn't matter which,
                    // maybe even just a command argument.
                    source = _system.ConfigurationManager.lookupReaderDoorOrCtrl(DEVICE_TYPE.READER, ae.doorRdrId);

                    // The door state is pushed only when the looked up id resolves to a DoorItem;
                    // otherwise only the event is fired.
                    DoorItem item = _system.ConfigurationManager.LookupItem<DoorItem>(source);
                    if (item != null)
                    {
                        item.Mode = DoorMode.Unlocked;
                        _system.StateManager.DoorStatusChanged(item);
                    }
                    // User ids starting with "?" are left out of sourceNames; the Length check
                    // runs first so Substring never sees an empty string.
                    if (ae.userId != null && ae.userId.Trim().Length > 0 && !ae.userId.Substring(0, 1).Equals("?") )
                    {
                        sourceNames.Add(ae.userId.Trim());
                    }
                }
                else if (mxpbEventType == "DoorLock")
                {
                    String curState = "Locked";
                    eventType = "Door.State.DoorMode:" + curState;
                    String arg1 = ae.doorRdrId;
                    message = DRAVAVEX.Plugin.TypeDefinitions.GetDoorModeStateName(curState);

                    // byDoorId is really the readerID... doesn't matter which,
                    // maybe even just a command argument.
                    source = _system.ConfigurationManager.lookupReaderDoorOrCtrl(DEVICE_TYPE.READER, arg1);

                    DoorItem item = _system.ConfigurationManager.LookupItem<DoorItem>(source);

                    if (item != null)
                    {
                        item.Mode = DoorMode.Locked;
                        _system.StateManager.DoorStatusChanged(item);
                    }

                    if (ae.userId != null && ae.userId.Trim().Length > 0 && !ae.userId.Substring(0, 1).Equals("?"))
                    {
                        sourceNames.Add(ae.userId.Trim());
                    }
                }
                else
                {
                    // Unknown names return here, so no event is fired; exceptions in the branches
                    // instead fall through and still fire an event.
                    LogFile.ACUtil_Err("MXPBridgeEventManager", "0145: Unable to identify \"Event\" to create.");
                    return;
                }
            }
            catch (Exception e)
            {
                LogFile.ACUtil_Err("MXPBridgeEventManager", "***CREATEACEVENT(" + mxpbEventType + ") Exception: " + e.Message);
            }
            
            // Change the time of the event to match local time: timef.QuerTimeStamp
            string xpTimeLocal = "";
            // Only time stamps supplied by the access system get the time appended to the reason;
            // with a null reason this gives " [hh:mm:ss]".
            if ( xpTimeSource.Equals("AccessCtrl" ) )
            {
                reason = reason + " [" + xpTime.ToLongTimeString() + "]";
                xpTimeLocal = " (reason:" + reason + ")";
            }

            // Set Up the parameters of the ACEvent object here. 
            // XProtect NEVER send state changes to door controllers!!!

            Guid guid = Guid.NewGuid();  // Get a new guid.
            ACEvent evnt = new ACEvent(
                guid.ToString(), eventType, source, 
                xpTime, message, reason, 
                sourceNames, relatedObjectNames, properties);

            LogFile.ACUtil_Log(2, "MXPBridgeEventManager", xpTime + ".BEFORE:" 
                + "[timesource:" + xpTimeSource + "] " 
                + "0152:A: "
                + String.Format(CultureInfo.InvariantCulture, "Event triggered: {0} ", eventType)
                + xpTimeLocal);

            // Create a list to hold the one ACEvent. 
            List<ACEvent> xpEvents = new List<ACEvent>();
            xpEvents.Add(evnt);
            // Each call sends a list holding exactly one event.
            base.FireEventsOccurred(xpEvents);

            LogFile.ACUtil_Log(2, "MXPBridgeEventManager", xpTime + ".AFTER:" 
                + "[timesource:" + xpTimeSource + "] " 
                + "0152:B: "
                + String.Format(CultureInfo.InvariantCulture, "Event triggered: {0} ", eventType)
                + xpTimeLocal);
        }

        private void CreateACEvent(String dummyEvent )
        {
        }

        public struct AcmEvent
        {
            public String xpTime;
            public String xpTimeSource;
            public String doorId;
            public String doorRdrId;
            public String userId;
            public String eventName;
            public String eventType;
            public String message;
            public String isOpen;
            public String isLocked;

            public String badge;
           

            public AcmEvent(String xpTime,
                String xpTimeSource,
                String doorId,
                String doorRdrId,
                String userId,
                String eventType,
                String message,
                String eventName,
                String isOpen,
                String isLocked,
                String badge            )
            {
                this.xpTime = xpTime;
                this.xpTimeSource = xpTimeSource;
                this.doorId = doorId;
                this.doorRdrId = doorRdrId;
                this.userId = userId;
                // Trim throws on a null eventType, so callers must pass a string here.
                this.eventType = eventType.Trim();
                this.message = message;
                this.eventName = eventName;
                this.isOpen = isOpen;
                this.isLocked = isLocked;
                this.badge    = badge;
            }

            public override string ToString()
            {
                return "DrId(" + doorRdrId
                    + ") ETyp(" + eventType
                    + ") msg(" + message
                    + ") ENam(" + eventName
                    + ") open(" + isOpen
                    + ") lockd(" + isLocked + ")";
            }
        }
    }
}
