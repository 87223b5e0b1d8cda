/*
 * Turns Smart Client commands on doors into text commands sent through MyTcpClient, and turns
 * alarm changes seen on the platform message bus into alarm-clear commands. ExecuteCommand
 * resolves the door and sends one command per child access point, with a pause between them. For
 * RefreshStatus it instead pulls door records over TCP and pushes a new ACState for each known
 * door to the state manager. startSmrtCliMsgs must run before alarm changes are handled: it
 * creates the alarm client manager and registers ChangedEventMessageHandler, which finds the
 * changed alarm among the newest ones, maps it to a door reader and sends a clear command. Two
 * public static flags are consumed once each and reset here, and they are shared by all instances.
 */
using System;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.AccessControl.Plugin;
using VideoOS.Platform.Proxy.AlarmClient;
using VideoOS.Platform.Proxy.Alarm;
using VideoOS.Platform.Data;
using DRAVAVEX.Plugin;
using System.Collections.Generic;
using System.Threading;


namespace DRAVAVEX.Managers
{
    public class MXPBridgeCommandManager : ACCommandManager
    {
        /// <summary>
        /// When true, lets one RefreshStatus run even if the id names no door;
        /// ExecuteCommand_worker clears it after that use.
        /// </summary>
        public static bool _allowRefreshStatus = false;
        /// <summary>
        /// Username from the last four-argument ExecuteCommand call. It is static, so it is shared
        /// by all instances and keeps its value for later calls made without credentials.
        /// </summary>
        public static string _smartCli_User = "?";
        /// <summary>
        /// When true, ChangedEventMessageHandler drops the next alarm-change message and resets
        /// this flag, so one message is skipped per setting.
        /// </summary>
        public static bool _AC_didClearAlarm = false;
        private ISystem _system = null;
        /// <summary>
        /// Scratch list filled by getAllItemsInConfig. It is cleared at the start of each call and
        /// returned by reference.
        /// </summary>
        private List<Item> _growingItemList = new List<Item>();
        /// <summary>
        /// Registration handle from RegisterCommunicationFilter, kept so that stopSmrtCliMsgs can
        /// unregister the same filter.
        /// </summary>
        private object _obj = null;
        private MessageCommunication _messageCommunication = null;
        public AlarmClientManager _alarmClientManager = null;
        /// <summary>
        /// Guards start and stop so that repeated calls are no-ops that return true.
        /// </summary>
        public bool _startedSmrtCliMsgs = false;

        internal MXPBridgeCommandManager(ISystem system)
        {
            _system = system;
        }

        /// <summary>
        /// Returns true at once when already started. Otherwise it starts message communication for
        /// the master site server, reuses or creates the alarm client manager, and subscribes to
        /// changed-alarm indications. Any exception is logged and yields false, with the started
        /// flag left unset.
        /// </summary>
        public bool startSmrtCliMsgs()
        {
            if (_startedSmrtCliMsgs)
            {
                return true;
            }

            LogFile.ACUtil_Log(3, "MXPBridgeCommandManager", "STARTSmrtCliMsgs()");
            try
            {
                MessageCommunicationManager.Start(EnvironmentManager.Instance.MasterSite.ServerId);
                _messageCommunication = MessageCommunicationManager.Get(EnvironmentManager.Instance.MasterSite.ServerId);
                if (_alarmClientManager == null)
                {
                    _alarmClientManager = new AlarmClientManager();          
                }
                // Only messages with this communication id reach ChangedEventMessageHandler; the
                // returned object is the handle needed to unregister.
                _obj = _messageCommunication.RegisterCommunicationFilter(ChangedEventMessageHandler,
                new CommunicationIdFilter("Server.ChangedAlarmIndication"));

                // Set last, so a failure in any step above leaves the manager not started and a
                // later call retries the whole sequence.
                _startedSmrtCliMsgs = true;
                return true;
            }
            catch (Exception ex)
            {
                LogFile.ACUtil_Log(3, "MXPBridgeCommandManager", "startSmrtCliMsgs() EXCEPTION: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Mirrors startSmrtCliMsgs: it is a no-op returning true when not started. If
        /// unregistering throws, the flag stays true and false is returned.
        /// </summary>
        public bool stopSmrtCliMsgs()
        {
            if (!_startedSmrtCliMsgs)
            {
                return true;
            }

            LogFile.ACUtil_Log(3, "MXPBridgeCommandManager", "STOPSmrtCliMsgs()");
            try
            {
                _messageCommunication.UnRegisterCommunicationFilter(_obj);
                _startedSmrtCliMsgs = false;
                return true;
            }
            catch (Exception ex)
            {
                LogFile.ACUtil_Log(3, "MXPBridgeCommandManager", "stopSmrtCliMsgs() EXCEPTION: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Calls without credentials leave _smartCli_User as it was.
        /// </summary>
        public override ACCommandResult ExecuteCommand(string operationableInstanceId, string commandTypeId)
        {
            return ExecuteCommand_worker(operationableInstanceId, commandTypeId);
        }

        public override ACCommandResult ExecuteCommand(string operationableInstanceId, string commandTypeId, string username, string password)
        {
            // Stored before the command runs; the password is not used.
            _smartCli_User = username;
            return ExecuteCommand_worker(operationableInstanceId, commandTypeId);
        }

        /// <summary>
        /// Resolves the id to a DoorItem and dispatches on the command name. Door commands fan out
        /// to every child access point, raising a platform event and sending one TCP command for
        /// each. RefreshStatus is handled separately. Unknown names and unresolved doors return a
        /// failed result with "Item not found".
        /// </summary>
        public ACCommandResult ExecuteCommand_worker(string operationableInstanceId, string commandTypeId)
        {
            DoorItem lDoorItem = null;
            LogFile.ACUtil_Log(2, "MXPBridgeCommandManager", "0050.out: ExecuteCommand(" + operationableInstanceId + ", " + commandTypeId + ")");
            lDoorItem = _system.ConfigurationManager.LookupItem<DoorItem>(operationableInstanceId);
            string buttonTimestamp = "";
            // In timestamp mode each command gets an extra "<date,time>|" field appended;
            // otherwise the suffix stays empty.
            if (MXSHARE.FOR_ACM._SMARTCLI_BUTTONMODE == MXSHARE.FOR_ACM._SMARTCLI_BMODE_TIMESTAMP)
            {
                buttonTimestamp = "<" + timeStamp() + ">|";
            }

            // RefreshStatus may go ahead without a door only when the static switch is on. Every
            // other command, and RefreshStatus with the switch off, needs the id to resolve to a
            // door.
            bool isRefreshStatus = _allowRefreshStatus && commandTypeId.Equals("RefreshStatus");
            if (lDoorItem == null && !isRefreshStatus)
            {
                return new ACCommandResult(false, "Item not found");
            }

            switch (commandTypeId)
            {
                case "Lock":
                    foreach (AccessPointItem accessPointItem in lDoorItem.Children)
                    {
                        CreateSmartClientEvent("Smart Client - Lock", accessPointItem.Id);
                        MyTcpClient.sendCommand("<LOGON><u><p>|<RESETNORMAL><" + accessPointItem.Id + ">|" + buttonTimestamp);
                        // Pauses 550 ms after every access point, so a door with three access
                        // points blocks the caller for about 1.65 s.
                        Thread.Sleep(550);
                    }
                    return new ACCommandResult(true);
                case "Unlock":
                    foreach (AccessPointItem accessPointItem in lDoorItem.Children)
                    {
                        // When this setting is on, the Unlock button sends ADMIT instead of
                        // UNLOCK, and the raised event name matches what is sent.
                        if (MXSHARE.FOR_ACM._UNLOCKBTN_DOESADMIT)
                        {
                            CreateSmartClientEvent("Smart Client - Admit", accessPointItem.Id);
                            MyTcpClient.sendCommand("<LOGON><u><p>|<ADMIT><" + accessPointItem.Id + ">|" + buttonTimestamp);
                        }
                        else
                        {
                            CreateSmartClientEvent("Smart Client - Unlock", accessPointItem.Id);
                            MyTcpClient.sendCommand("<LOGON><u><p>|<UNLOCK><" + accessPointItem.Id + ">|" + buttonTimestamp);
                        }
                        Thread.Sleep(550);
                    }
                    return new ACCommandResult(true);
                case "Admit":
                    foreach (AccessPointItem accessPointItem in lDoorItem.Children)
                    {
                        CreateSmartClientEvent("Smart Client - Admit", accessPointItem.Id);
                        MyTcpClient.sendCommand("<LOGON><u><p>|<ADMIT><" + accessPointItem.Id + ">|" + buttonTimestamp);
                        Thread.Sleep(550);
                    }
                    return new ACCommandResult(true);
                case "Lockdown this door":
                    foreach (AccessPointItem accessPointItem in lDoorItem.Children)
                    {
                        CreateSmartClientEvent("Smart Client - Lockdown", accessPointItem.Id);
                        MyTcpClient.sendCommand("<LOGON><u><p>|<LOCKDOWN><" + accessPointItem.Id + ">|" + buttonTimestamp);
                        Thread.Sleep(550);
                    }
                    return new ACCommandResult(true);
                // Reached with or without a door item. It refreshes every door record the TCP side
                // reports, not only the requested door.
                case "RefreshStatus":
                    if (isRefreshStatus)
                    {
                        // Consumes the one-shot switch, so the next RefreshStatus without a door
                        // is rejected again.
                        _allowRefreshStatus = false;
                    }

                    string dataPayload = "";
                    // On a failed request nothing is refreshed, yet the result below still reports
                    // success.
                    if (MyTcpClient.reqDataFromTcp("reqDoors", ref dataPayload))
                    {
                        LogFile.ACUtil_Log(3, "StartFetchConfiguration", "STARTED \"RefreshStatus\"... After(reqDoors) Returned TRUE.");
                        int doorAyLen = 0;
                        string[] doorAy = MyTcpClient.serverMessage_Split(dataPayload, ref doorAyLen);
                        LogFile.ACUtil_Log(4, "StartFetchConfiguration", "STARTED \"RefreshStatus\"... DoorsAy.Length: " + doorAyLen);
                        for (int idx = 0; idx < doorAyLen; idx++)
                        {
                            string doorPayLoad = doorAy[idx];
                            LogFile.ACUtil_Log(3, "StartFetchConfiguration", "\"RefreshStatus\"... Processing: " + doorPayLoad);
                            // Records between the start and stop markers are door records. The
                            // start marker is skipped, and the stop marker ends processing of the
                            // rest.
                            if (doorPayLoad.Contains("xPro.start"))
                            {
                                continue;
                            }

                            if (doorPayLoad.Contains("xPro.stop"))
                            {
                                break;
                            }

                            string[] propertyAy = doorPayLoad.Split(MXSHARE.FOR_ACM._TILDE_CHR);
                            // Index 2 holds the reader id, 6 the status and 7 the mode bitmask. A
                            // record with exactly 6 fields passes this check but gets "UNKNOWN"
                            // for both status and mask. One with 7 fields gets a status and an
                            // "UNKNOWN" mask. Records with fewer than 6 fields are skipped.
                            if (propertyAy.Length >= 6)
                            {
                                string doorReader = propertyAy[2];
                                string doorStatus = (propertyAy.Length > 6) ? propertyAy[6] : "UNKNOWN";
                                string doorModeBitMask = (propertyAy.Length > 7) ? propertyAy[7] : "UNKNOWN";
                                // Readers not known as doors in the configuration are logged and
                                // skipped without stopping the loop.
                                DoorItem changedDoorItem = _system.ConfigurationManager.LookupItem<DoorItem>(doorReader);
                                if (changedDoorItem == null)
                                {
                                    LogFile.ACUtil_Log(3, "chngDrStFromMX", "[\"#3:RefreshStatus\"]" + doorReader + " not found as a door item.");
                                    continue;
                                }
                                char isOpenBool = 'F';
                                char isLockedBool = 'F';
                                // Sets the door mode and fills the open and locked flags through
                                // the ref parameters; those flags then feed the state built below.
                                changedDoorItem.Mode = MyTcpListener.getValuesOfLockAndOpen(doorStatus, doorModeBitMask, ref isOpenBool, ref isLockedBool);
                                LogFile.ACUtil_Log(3, "chngDrStFromMX", "[\"#3:RefreshStatus\"]" + doorReader +
                                    " Before doorSt(" + doorStatus + "), doorMod(" + doorModeBitMask + "), isOpen(" + isOpenBool + "), isLocked(" + isLockedBool + ")");

                                ACState changedACState = _system.StateManager.buildDoorACState(doorReader, isOpenBool, isLockedBool, 4);

                                // Each door's new state is reported on its own, as soon as its
                                // record is parsed.
                                _system.StateManager.ACStateChanged(changedACState);
                            } // len >= 6
                        } // For Loop of DoorsAy
                    } // If Data From TCP
                    return new ACCommandResult(true);
            } // switch()
            LogFile.ACUtil_Log(4, "ExecuteCommand", "NOTICE: UNKNOWN commandTypeId = " + commandTypeId);
            return new ACCommandResult(false, "Item not found");
        } // ExecuteCommand_worker()

        /// <summary>
        /// Sends the alarm-clear command for a door reader. The reader must be 1 to 20 characters
        /// long; null, empty or longer values are logged and return failure without sending
        /// anything. Example: "D1" passes and sends &lt;CLEAR ALARMS&gt;&lt;DOOR&gt;&lt;D1&gt;,
        /// while a 21-character value is rejected.
        /// </summary>
        public ACCommandResult ExecuteCommand_workerAckAlarm(string doorReader, string commandTypeId)
        {
            LogFile.ACUtil_Log(2, "MXPBridgeCommandManager", "0051.out: ExecuteCommandAckAlrm(" + doorReader + ", " + commandTypeId + ")");
            string buttonTimestamp = "";
            if (MXSHARE.FOR_ACM._SMARTCLI_BUTTONMODE == MXSHARE.FOR_ACM._SMARTCLI_BMODE_TIMESTAMP)
            {
                buttonTimestamp = "<" + timeStamp() + ">|";
            }
            switch (commandTypeId)
            {
                case "AcknwlgAlarm":
                    if (doorReader != null && doorReader.Length >= 1 && doorReader.Length <= 20)
                    {
                        LogFile.ACUtil_Log(3, "ExecCmndW", "<LOGON><u><p>|<CLEAR ALARMS><DOOR><" + doorReader + ">|" + buttonTimestamp);
                        MyTcpClient.sendCommand("<LOGON><u><p>|<CLEAR ALARMS><DOOR><" + doorReader + ">|" + buttonTimestamp);
                        return new ACCommandResult(true);
                    }
                    LogFile.ACUtil_Log(3, "ExecCmndW", "INVALID length of doorReader(must be 1 to 20 characters)");
                    LogFile.ACUtil_Log(3, "ExecCmndW", "INVALID length of doorReader(" + (doorReader == null ? "null" : doorReader) + ") when attempting <CLEAR ALARMS>");
                    return new ACCommandResult(false);
            }
            LogFile.ACUtil_Log(4, "ExecuteCommand", "NOTICE: UNKNOWN commandTypeId = " + commandTypeId);
            return new ACCommandResult(false, "Item not found");
        }

        /// <summary>
        /// Callback for Server.ChangedAlarmIndication messages. It resolves the changed alarm to a
        /// door reader through getAlarmSourceName and, when one is found, sends the clear command
        /// for it. It always returns null, and it logs exceptions rather than passing them on.
        /// </summary>
        private object ChangedEventMessageHandler(VideoOS.Platform.Messaging.Message message, FQID dest, FQID source)
        {
            int logDivert = 3;
            // One-shot suppression: the first message after the flag is set is ignored and the
            // flag is cleared, so later messages are handled normally.
            if (_AC_didClearAlarm)
            {
                _AC_didClearAlarm = false;
                return null;
            }
            try
            {
                string aCPacket_Door = null;
                // Messages whose Data is not ChangedAlarmData are logged and ignored.
                ChangedAlarmData changedAlarmData = message.Data as ChangedAlarmData;
                if (changedAlarmData == null)
                {
                    LogFile.ACUtil_Log(logDivert, "ChngdEvntMsgHndlr", "FromSmartClient(changedAlarmData == null)" + aCPacket_Door);
                    return null;
                }

                bool logThis = true;
                switch (changedAlarmData.ChangeHint)
                {
                    case "MassUpdateForSource":
                    case "MultipleAlarmsDeleted":
                        break;
                    case "SingleAlarm":
                        break;
                }

                bool returnValReliable_AlronDoor = false;
                LogFile.ACUtil_Log(3, "FromSmartClient", "Plugin receiving: " + changedAlarmData.ChangeHint);
                // The type argument is passed through unchanged to lookupReaderDoorOrCtrl. The
                // reliability flag this call sets is not consulted here.
                aCPacket_Door = getAlarmSourceName(changedAlarmData, 3,
                    source, ref returnValReliable_AlronDoor);
                // No clear command is sent when the alarm could not be matched or mapped.
                if (aCPacket_Door != null)
                {
                    ExecuteCommand_workerAckAlarm(aCPacket_Door, "AcknwlgAlarm");
                }

                if (logThis)
                {
                    string aCPacket_Door_forOutput;
                    // The log tells a null result apart from a blank one.
                    if (aCPacket_Door == null)
                    {
                        aCPacket_Door_forOutput = "[null]";
                    }
                    else
                    {
                        if (aCPacket_Door.Trim().Length == 0)
                        {
                            aCPacket_Door_forOutput = "[blank]";
                        }
                        else
                        {
                            aCPacket_Door_forOutput = aCPacket_Door;
                        }
                    }

                    LogFile.ACUtil_Log(logDivert, "ChngdEvntMsgHndlr", "FromSmartClient(" + changedAlarmData.ChangeHint + ").AcssPt_Door == " + aCPacket_Door_forOutput);
                }
            }
            catch (Exception ex)
            {
                LogFile.ACUtil_Log(logDivert, "ChngdEvntMsgHndlr", "FromSmartClient() EXCEPTION: " + ex.Message);
            }

            return null;
        }


        /// <summary>
        /// Fetches the newest alarm lines and scans them for the one matching the changed alarm,
        /// first by alarm id and then by source. For the first match whose alarm and event source
        /// can be read, it maps the source name through lookupReaderDoorOrCtrl, sets
        /// returnValReliable to true and returns that value. When nothing matches, it sets the flag
        /// to false and returns null.
        /// </summary>
        private string getAlarmSourceName(ChangedAlarmData changedAlarmData, int typeToReturn, FQID sourceFQID, ref bool returnValReliable)
        {
            int logDivert = 3;
            // These two checks only log; execution continues either way.
            if (_alarmClientManager == null)
            {
                LogFile.ACUtil_Log(2, "getAlrmSrcNam1", "NOTICE: _alarmClientManager == null");
            }
            if (EnvironmentManager.Instance.MasterSite.ServerId == null)
            {
                LogFile.ACUtil_Log(2, "getAlrmSrcNam1", "NOTICE: EnvironmentManager.Instance.MasterSite.ServerId == null");
            }

            LogFile.ACUtil_Log(logDivert, "getAlrmSrcNam1", "getAlarmSourceName(changedAlarmData.AlarmId:" + changedAlarmData.AlarmId.ToString() + ");");
            IAlarmClient alarmClient = null;
            // Only the ten newest alarms are searched, so an older alarm is never matched. If
            // getAlarmAy returns null, reading Length below throws, and the handler that called
            // this method catches it.
            AlarmLine[] alarms = getAlarmAy(ref alarmClient);
            List<Alarm> tmpAlarms = new List<Alarm>();
            LogFile.ACUtil_Log(logDivert, "getAlrmSrcNam1", "getAlarmSourceName(" + changedAlarmData.AlarmId.ToString() + "): alarms.Length == " + alarms.Length.ToString());
            int loopIdx = 0;
            foreach (AlarmLine alarmLine in alarms)
            {
                bool alarmIsFound = false;  // Reset loop

                // Each comparison runs in its own try block, so a line that throws is logged and
                // the scan carries on.
                try
                {
                    alarmIsFound = alarmLine.Id.Equals(changedAlarmData.AlarmId);
                    LogFile.ACUtil_Log(4, "getAlrmSrcNam1", "alarmCompare1(" + ++loopIdx + ")[" + alarmIsFound + "]: '" +
                        alarmLine.Id + "'.Equals(" + changedAlarmData.AlarmId + ")");
                }
                catch (Exception ex)
                {
                    LogFile.ACUtil_Log(2, "getAlrmSrcNam1", "EXCEPTION3: " + ex.Message);
                }

                if (!alarmIsFound)
                {
                    // Try second method for matching
                    try
                    {
                        // This FQID result is logged and then replaced by the SourceId comparison
                        // below, so only the SourceId match decides the fallback.
                        alarmIsFound = alarmLine.Id.Equals(sourceFQID);
                        LogFile.ACUtil_Log(4, "getAlrmSrcNam1", "alarmCompare2(" + loopIdx + ")[" + alarmIsFound + "]: '" +
                            alarmLine.Id + "'.Equals(sourceFQID(" + sourceFQID + "))");

                        alarmIsFound = alarmLine.Id.Equals(changedAlarmData.SourceId);
                        LogFile.ACUtil_Log(4, "getAlrmSrcNam1", "alarmCompare3(" + loopIdx + ")[" + alarmIsFound + "]: '" +
                            alarmLine.Id + "'.Equals(chngdAlrmData.SrcId(" + changedAlarmData.SourceId + "))");
                    }
                    catch (Exception ex)
                    {
                        LogFile.ACUtil_Log(2, "getAlrmSrcNam1", "EXCEPTION4: " + ex.Message);
                    }

                    if (!alarmIsFound)
                    {
                        continue;   // Try the next item in ForEach loop
                    }
                } // If Not Found yet with first method

                // Logs FOUND only for a direct alarm-id match. A source-based match logs NOT Found
                // even though processing continues.
                LogFile.ACUtil_Log(2, "getAlrmSrcNam1", (alarmLine.Id.Equals(changedAlarmData.AlarmId) ? "FOUND" : "NOT Found") +
                    " line.Id.Equals(" + changedAlarmData.AlarmId + ")");

                Alarm associatedAlarm = null;      //  Object holding alarm data
                try
                {
                    // If Get fails, associatedAlarm stays null. Reading its EventHeader below then
                    // throws, the exception is logged, and the scan moves on to the next line.
                    associatedAlarm = alarmClient.Get(alarmLine.Id);
                }
                catch (Exception ex)
                {
                    LogFile.ACUtil_Log(2, "getAlrmSrcNam1", "EXCEPTION5: " + ex.Message);
                }

                try
                {
                    // Find the Item associated with EventHeader.Source.Name
                    string doorArea = associatedAlarm.EventHeader.Source.Name;
                    LogFile.ACUtil_Log(4, "getAlrmSrcNam1", "doorArea(" + doorArea + ")");

                    // The lookup runs twice, once for this log and once for the return value.
                    LogFile.ACUtil_Log(logDivert, "getAlrmSrcNam1", "Returning[lookupReaderDoorOrCtrl(" + typeToReturn.ToString() + ", " + doorArea + ")] == " +
                        _system.ConfigurationManager.lookupReaderDoorOrCtrl(typeToReturn, doorArea));

                    // Set only on the success path; any failure in this block skips to the next
                    // alarm line.
                    returnValReliable = true;
                    return _system.ConfigurationManager.lookupReaderDoorOrCtrl(typeToReturn, doorArea);
                }
                catch (Exception ex)
                {
                    LogFile.ACUtil_Log(2, "getAlrmSrcNam1", "EXCEPTION6: " + ex.Message);
                }
            } // For EACH alarm in alarms

            string line_getAllItems = "0000";
            try
            {
                line_getAllItems = "0030";
            }
            catch (Exception ex)
            {
                LogFile.ACUtil_Log(2, "getAlrmSrcNam2", line_getAllItems + ": getAllItemsInConfig() EXCEPTION: " + ex.Message);
            }

            // Reached when no line could be both matched and mapped.
            returnValReliable = false;
            return null;
        } // getAlarmSourceName()



        /// <summary>
        /// Depth-first walk that appends each item and then its descendants to _growingItemList.
        /// Items already present are skipped, so an item reachable twice is added once and its
        /// subtree is not walked again. recursiveLevel only appears in the logs. Each failure is
        /// rethrown as a new Exception whose message names the failed step, so nested calls stack
        /// their prefixes onto the original message. Example: roots A and B, where A has child C,
        /// give the order A, C, B.
        /// </summary>
        public void addItemsAndTheirChildren(List<Item> itemListToAdd, int recursiveLevel)
        {
            foreach (Item parentItem in itemListToAdd)
            {
                try
                {
                    if (_growingItemList.Contains(parentItem))
                    {
                        LogFile.ACUtil_Log(3, "GetAlarmSrcName", "parentItem[" + recursiveLevel.ToString() + ", " + recursiveLevel.ToString() + ", " + parentItem.ToString() + "] already in return list of Items.");
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    Exception myEx = new Exception("if (_growingItemList.Contains(parentItem)) Exception: " + ex.Message);
                    throw myEx;
                }
                
                try
                {
                    LogFile.ACUtil_Log(3, "GetAlarmSrcName", "Adding parentItem[" + recursiveLevel.ToString() + ", " + parentItem.ToString() + "]");
                    _growingItemList.Add(parentItem);
                }
                catch (Exception ex)
                {
                    Exception myEx = new Exception("_growingItemList.Add(parentItem) Exception: " + ex.Message);
                    throw myEx;
                }
                
                List<Item> childItems = null;
                try
                {
                    childItems = parentItem.GetChildren();
                    if (childItems == null)
                    {
                        LogFile.ACUtil_Log(3, "GetAlarmSrcName", "parentItem[" + recursiveLevel.ToString() + ", " + parentItem.ToString() + "].GetChildren() is null.");
                        // Items without children end their branch, and the loop moves on to the
                        // next sibling.
                        continue;
                    }
                    if (childItems.Count < 1)
                    {
                        LogFile.ACUtil_Log(3, "GetAlarmSrcName", "parentItem[" + recursiveLevel.ToString() + ", " + parentItem.ToString() + "].GetChildren().Count < 1");
                        continue;
                    }
                    LogFile.ACUtil_Log(3, "GetAlarmSrcName", "parentItem[" + recursiveLevel.ToString() + ", " + parentItem.ToString() + "].GetChildren().Count == " + childItems.Count.ToString());
                }
                catch (Exception ex)
                {
                    Exception myEx = new Exception("parentItem.GetChildren() Exception: " + ex.Message);
                    throw myEx;
                }

                try
                {
                    addItemsAndTheirChildren(childItems, recursiveLevel + 1);
                }
                catch (Exception ex)
                {
                    Exception myEx = new Exception("addItemsAndTheirChildren(childItems) Exception: " + ex.Message);
                    throw myEx;
                }
            }
        } // addItemsAndTheirChildren()


        /// <summary>
        /// Builds a flat list of every configuration item by walking down from the roots. It
        /// returns null when there are no roots. Otherwise it returns the shared _growingItemList
        /// itself, so a later call clears and refills the list an earlier caller still holds.
        /// </summary>
        public List<Item> getAllItemsInConfig()
        {
            try
            {
                // Clearing first keeps items from an earlier walk out of this result and out of
                // the duplicate check.
                _growingItemList.Clear();
            }
            catch (Exception ex)
            {
                Exception myEx = new Exception("_growingItemList.Clear() Exception: " + ex.Message);
                throw myEx;
            }
                
            List<Item> rootItems = null;
            try
            {
                rootItems = Configuration.Instance.GetItems();
                if (rootItems == null)
                {
                    LogFile.ACUtil_Log(3, "GetAlarmSrcName", "Configuration.Instance.GetItems() returned null.");
                    return null;
                }
                if (rootItems.Count < 1)
                {
                    LogFile.ACUtil_Log(3, "GetAlarmSrcName", "Configuration.Instance.GetItems().Count < 1");
                    return null;
                }
            }
            catch (Exception ex)
            {
                Exception myEx = new Exception("Configuration.Instance.GetItems() Exception: " + ex.Message);
                throw myEx;
            }

            int recursiveLevel;
            try
            {
                recursiveLevel = 0;
                addItemsAndTheirChildren(rootItems, recursiveLevel);
            }
            catch(Exception ex)
            {
                Exception myEx = new Exception("addItemsAndTheirChildren(rootItems) Exception: " + ex.Message);
                throw myEx;
            }
            
            return _growingItemList;

        } // getAllItemsInConfig()

        /// <summary>
        /// Raises a platform access-control event with the given name, carrying the access point id
        /// as doorRdrId in an AcmEvent.
        /// </summary>
        public void CreateSmartClientEvent(string EV_SmartCli_command, string doorRdrId)
        {
            MXPBridgeEventManager.AcmEvent acmEvent = new MXPBridgeEventManager.AcmEvent
            {
                doorRdrId = doorRdrId
            };
            _system.EventManager.CreateACEvent(EV_SmartCli_command, acmEvent);
        } // CreateSmartClientEvent()

        private string timeStamp()
        {
            // Uses local time. The date part follows the current culture's short date format,
            // while the time is always 24-hour HH:mm:ss, and the two are joined by a comma.
            DateTime d = DateTime.Now;
            string s = (d.ToShortDateString() + "," + d.ToString("HH:mm:ss"));
            return s;
        }

        /// <summary>
        /// Gets the alarm client for the master site server and asks it for up to ten alarm lines,
        /// newest first. The client is also returned through the ref parameter, so the caller can
        /// fetch full alarms with it. A failure in either step is logged and leaves the return
        /// value null; if the first step fails, the second throws on the null client and is caught.
        /// </summary>
        public AlarmLine[] getAlarmAy(ref IAlarmClient alarmClient)
        {   // VideoOS.Platform.Proxy.Alarm.AlarmLine[]
            AlarmLine[] returnAy = null;
            alarmClient = null;
            try
            {
                alarmClient = _alarmClientManager.GetAlarmClient(EnvironmentManager.Instance.MasterSite.ServerId);
            }
            catch (Exception ex)
            {
                LogFile.ACUtil_Log(2, "MXPBCmdMngr", "EXCEPTION1: " + ex.Message);
            }

            try
            {
                // Start index 0 and count 10, ordered by descending timestamp, select the ten most
                // recent lines.
                returnAy = alarmClient.GetAlarmLines(0, 10, new AlarmFilter { Orders = new OrderBy[] { new OrderBy { Order = Order.Descending, Target = Target.Timestamp } } });
            }
            catch (Exception ex)
            {
                LogFile.ACUtil_Log(2, "MXPBCmdMngr", "EXCEPTION2: " + ex.Message);
            }
            return returnAy;
        } // getAlarmAy()
    }
}
