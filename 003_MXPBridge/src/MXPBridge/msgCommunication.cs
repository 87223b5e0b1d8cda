/*
 * Receives XProtect messages through MIP messaging and keeps those tagged with the
 * "MXPBridge_Device" prefix. Each distinct source/message/name combination is debounced in a
 * static 192-slot array before an "EventRecord" entry is queued on the static
 * _msgCommForMilestList. The constructor starts messaging for the master site and registers one of
 * two handlers depending on liveModeMonitorsEvents, and Close unregisters it. Each handler scans
 * the array under thisLock, either hitting the slot whose key matches or claiming the first free
 * one. It queues a record only when the slot's count equals the configured count and the device's
 * schedule row is on.
 */
using System;
using System.Collections.Generic;
using VideoOS.Platform.Messaging;
using VideoOS.Platform;
using VideoOS.Platform.Data;

namespace MXPBridge
{
    /// <summary>
    /// The tracking array, record queue, messaging object and debug flag are static, so what one
    /// instance writes is seen by any other. thisLock and the registration tokens belong to a
    /// single instance.
    /// </summary>
    class msgCommunication
    {
        public const int _DEV_DEBOUNCE_DISABLED = 0;
        /// <summary>
        /// Compared case-insensitively. The event handler accepts a first name field that starts
        /// with it, while the alarm handler accepts only a first field that equals it.
        /// </summary>
        public const string _LookingForMXPBridge_Device = "MXPBridge_Device";

        public static msgCommunication _this = null;
        /// <summary>
        /// Records produced by the handlers wait here. The list is static and public, so every Add
        /// is done under _msgCommLock, and a reader of the list needs the same lock.
        /// </summary>
        public static List<msgCommForMilest> _msgCommForMilestList = new List<msgCommForMilest>();
        public static object _msgCommLock = new object();

        /// <summary>
        /// Serializes the scan-and-update of _msgCommEventAy inside the handlers of this instance,
        /// so two messages cannot claim the same free slot or update one slot at once.
        /// </summary>
        object thisLock = new object();
        object baseLockObj = new object();

        #region Local Variables
        /// <summary>
        /// DateTime.MinValue in occuredAt marks a tracking slot as free. The constructor sets every
        /// slot to it, and the handlers claim only slots that still hold it.
        /// </summary>
        private static DateTime _noDateTime = DateTime.MinValue;
        private static int numMsgNumCameras = 64;
        private static int numMsgEvntTypesPerCameras = 3;
        /// <summary>
        /// 64 × 3 = 192 tracking slots, fixed in size. When no slot matches and none is free, the
        /// incoming message is neither tracked nor turned into a record.
        /// </summary>
        public static msgCommEvent[] _msgCommEventAy = new msgCommEvent[numMsgNumCameras * numMsgEvntTypesPerCameras];
        public static bool _showDebugMsgs = false;
        /// <summary>
        /// Static initializers run before this instance initializer, so the interval already holds
        /// 3600 here and the time lands one hour after construction.
        /// </summary>
        private DateTime __periodicLiveMsgTime = System.DateTime.Now.AddSeconds(_periodicLiveMsgSecondsAppart);
        private static int _periodicLiveMsgSecondsAppart = 3600;
        /// <summary>
        /// Static, so constructing any instance replaces it and Close on any instance sets it to
        /// null for all of them.
        /// </summary>
        public static MessageCommunication _messageCommunication;
        /// <summary>
        /// Registration tokens returned by RegisterCommunicationFilter. The constructor assigns
        /// _obj1 in live mode or _objA otherwise, and Close unregisters each one that is not null.
        /// </summary>
        private object _obj1, _obj2, _obj3, _obj4, _obj5, _obj9, _objA;
        #endregion Local Variables

        /// <summary>
        /// Sets the debug flag, frees every tracking slot, starts MIP messaging for the master site
        /// and registers the matching handler. Any exception is swallowed, so the object is created
        /// even when registration did not happen.
        /// </summary>
        public msgCommunication(bool showDebugMsgs, bool liveModeMonitorsEvents)
        {
            try
            {
                #region initialize
                _showDebugMsgs = showDebugMsgs;
                // Must finish before a handler can fire, because a slot is only claimed while its
                // occuredAt equals _noDateTime.
                for (int i = 0; i < _msgCommEventAy.Length; i++)
                {
                    _msgCommEventAy[i].occuredAt = _noDateTime;
                }
                #endregion initialize

                #region registration
                // Start must come before Get for the same server id. Get returns the
                // MessageCommunication object used both to register here and to unregister in
                // Close.
                MessageCommunicationManager.Start(
                    EnvironmentManager.Instance.MasterSite.ServerId);
                _messageCommunication = MessageCommunicationManager.Get(EnvironmentManager.Instance.MasterSite.ServerId);
                if (!liveModeMonitorsEvents)
                {
                    if (_showDebugMsgs)
                    {
                        FormMain._this._xRelay.UpdateStatLine((ulong)XProtectRelay.XPRelay.Log.V4DEBUGLOG, "[*]: Registered 'NewAlarmMessageHandler'.");
                    }
                    // Only Server.NewAlarmIndication messages reach NewAlarmMessageHandler. Its
                    // token is kept in _objA so Close can remove the filter.
                    _objA = _messageCommunication.RegisterCommunicationFilter(
                        new MessageReceiver(NewAlarmMessageHandler),
                        new CommunicationIdFilter("Server.NewAlarmIndication"));
                }
                else
                {
                    if (_showDebugMsgs)
                    {
                        FormMain._this._xRelay.UpdateStatLine((ulong)XProtectRelay.XPRelay.Log.V4DEBUGLOG, "[*]: Registered 'NewEventIndicationMessageHandler'.");
                    }
                    // The option is fixed at 1, so the case 1 registration through a
                    // CommunicationIdFilter is the one performed, with its token stored in _obj1.
                    int regMethodOption = 1;
                    switch (regMethodOption)
                    {
                        case 1:
                            _obj1 = _messageCommunication.RegisterCommunicationFilter(
                                new MessageReceiver(NewEventIndicationMessageHandler),
                                new CommunicationIdFilter("Server.NewEventIndication"));
                            break;
                        case 99:
                            FormMain._this._xRelay.UpdateStatLine((ulong)XProtectRelay.XPRelay.Log.V4DEBUGLOG, "TEST_SEVERALATONCE is obsolete. RegisterCommunicationFilter NOT DONE.");
                            break;
                        default:
                            FormMain._this._xRelay.UpdateStatLine((ulong)XProtectRelay.XPRelay.Log.V4DEBUGLOG, "Warning: TEST MODE of RegisterCommunicationFilter for specific Guid().");
                            Guid xg = new Guid("c9bdac3f-41dc-4afa-b057-61767a3914b7");
                            VideoOS.Platform.EnvironmentManager.Instance.RegisterReceiver(new MessageReceiver(NewEventIndicationMessageHandler)
                                  , new VideoOS.Platform.Messaging.KindFilter(xg));
                            break;
                    }
                }
                #endregion registration

            }
            catch (Exception) { }
        }
        /// <summary>
        /// Unregisters each stored filter token, then drops the shared messaging object. A second
        /// call finds _messageCommunication null and does nothing, and because the field is static
        /// this clears it for every instance.
        /// </summary>
        public void Close()
        {
            #region registration termination

            if (_messageCommunication != null)
            {
                if (_obj1 != null)
                {
                    _messageCommunication.UnRegisterCommunicationFilter(_obj1);
                }
                if (_obj2 != null)
                {
                    _messageCommunication.UnRegisterCommunicationFilter(_obj2);
                }
                if (_obj3 != null)
                {
                    _messageCommunication.UnRegisterCommunicationFilter(_obj3);
                }
                if (_obj4 != null)
                {
                    _messageCommunication.UnRegisterCommunicationFilter(_obj4);
                }
                if (_obj5 != null)
                {
                    _messageCommunication.UnRegisterCommunicationFilter(_obj5);
                }
                if (_obj9 != null)
                {
                    _messageCommunication.UnRegisterCommunicationFilter(_obj9);
                }
                if (_objA != null)
                {
                    _messageCommunication.UnRegisterCommunicationFilter(_objA);
                }
                _messageCommunication = null;
            }
            #endregion registration termination
        }

        #region call back functions
        /// <summary>
        /// This filter method will received alarms and events all events,
        /// If only alarms, use other NewAlarmMessageHandler.
        /// </summary>
        /// <returns>Always null.</returns>
        public object NewEventIndicationMessageHandler(Message message, FQID dest, FQID source)
        {
            // This first block only logs a BaseEvent whose source name carries the prefix. The
            // filtering and tracking are done again inside the try below.
            if (message.Data is BaseEvent)
            {
                BaseEvent baseEvData = message.Data as BaseEvent;
                if ((baseEvData.EventHeader != null)
                    && (baseEvData.EventHeader.Source != null)
                    && (null != baseEvData.EventHeader.Source.Name)
                    && baseEvData.EventHeader.Source.Name.ToUpper().StartsWith(_LookingForMXPBridge_Device.ToUpper()))
                {
                    FormMain._this._xRelay.UpdateStatLine((ulong)XProtectRelay.XPRelay.Log.V4DEBUGLOG, "Received baseEvent: " + baseEvData.EventHeader.Name + " * " + baseEvData.EventHeader.Message + " * " + baseEvData.EventHeader.Source.Name);
                }
            }

            try
            {
                FormMain._this._xRelay.UpdateStatLine((ulong)XProtectRelay.XPRelay.Log.V4PINLOG, "TOP OF MSG HANDLER1");

                // An AnalyticsEvent is only logged here, and only when debug messages are on.
                AnalyticsEvent analData = message.Data as AnalyticsEvent;
                if (analData != null)
                {
                    if (_showDebugMsgs)
                        FormMain._this._xRelay.UpdateStatLine((ulong)XProtectRelay.XPRelay.Log.V4DEBUGLOG, "[*]AnalyticsEvent: " + analData.EventHeader.Message);
                }

                // Logs the kind of the related FQID, or the text "null" when the message has none.
                string kindOrNull = "null";
                if (message != null && message.RelatedFQID != null)
                {
                    kindOrNull = message.RelatedFQID.Kind.ToString();
                }
                FormMain._this._xRelay.UpdateStatLine((ulong)XProtectRelay.XPRelay.Log.V4PINLOG, "RelatedFQID.Kind=" + kindOrNull);


                // Data that is not a BaseEvent stops here with at most a debug line, and the
                // method returns null at the end.
                BaseEvent baseEvData = message.Data as BaseEvent;
                if (baseEvData == null)
                {
                    if (_showDebugMsgs)
                        FormMain._this._xRelay.UpdateStatLine((ulong)XProtectRelay.XPRelay.Log.V4DEBUGLOG, "[*]EventData: (baseEvData == null)");
                }
                else
                {
                    // Without a header, a source or a source name there is nothing to build the
                    // tracking key from. The method logs which part is missing and returns null
                    // before touching the array.
                    if ((baseEvData.EventHeader == null)
                        || (baseEvData.EventHeader.Source == null)
                        || (null == baseEvData.EventHeader.Source.Name))
                    {
                        FormMain._this._xRelay.UpdateStatus((ulong)XProtectRelay.XPRelay.Log.V4DEBUGLOG, "Return null: ");
                        if (baseEvData.EventHeader == null)
                        {
                            FormMain._this._xRelay.UpdateStatus((ulong)XProtectRelay.XPRelay.Log.V4DEBUGLOG, " (baseEvData.EventHeader == null)");
                        }
                        if (baseEvData.EventHeader != null && baseEvData.EventHeader.Source == null)
                        {
                            FormMain._this._xRelay.UpdateStatus((ulong)XProtectRelay.XPRelay.Log.V4DEBUGLOG, " (baseEvData.EventHeader.Source == null)");
                        }
                        if (baseEvData.EventHeader != null && baseEvData.EventHeader.Source != null && null == baseEvData.EventHeader.Source.Name)
                        {
                            FormMain._this._xRelay.UpdateStatus((ulong)XProtectRelay.XPRelay.Log.V4DEBUGLOG, " (baseEvData.EventHeader.Source.Name == null)");
                        }
                        FormMain._this._xRelay.UpdateStatLine((ulong)XProtectRelay.XPRelay.Log.V4DEBUGLOG, "");
                        return null;
                    }

                    StringEx baseEvSourceName = new StringEx(baseEvData.EventHeader.Source.Name);
                    string[] xname = baseEvSourceName.Split("_~");
                    FormMain._this._xRelay.UpdateStatLine((ulong)XProtectRelay.XPRelay.Log.V4PINLOG, "[*]EventData: MSG(" + baseEvData.EventHeader.Message + "); SRCNAME(" + baseEvSourceName.ToString() + ")");

                    // Only writes a marker line for messages named "External Event"; the flow
                    // continues unchanged.
                    if ("External Event".Equals(baseEvData.EventHeader.Message))
                    {
                        FormMain._this._xRelay.UpdateStatLine((ulong)XProtectRelay.XPRelay.Log.V4PINLOG, "[breakPt](baseEvData.EventHeader.Message.Equals(\"External Event\"))");
                    }

                    // Field [0] of the split source name must start with the prefix, ignoring
                    // case. Field [1] is the device number used for the mapping lookup and field
                    // [2] the rule name, and an absent field becomes "?".
                    bool specialNewMatchDevice = xname[0].ToUpper().StartsWith(_LookingForMXPBridge_Device.ToUpper());
                    if (specialNewMatchDevice)
                    {
                        string xDeviceNum = (xname.Length > 1 ? xname[1] : "?");
                        string xRuleName = (xname.Length > 2 ? xname[2] : "?");
                        MipFindItem tmt1 = new MipFindItem();
                        // The tracking key joins the trimmed source name, message and event name
                        // with "~", writing a null message or name as "(null)". For example,
                        // source "MXPBridge_Device_~7_~Zone", message "Motion" and name "Start"
                        // give "MXPBridge_Device_~7_~Zone~Motion~Start".
                        string newTrackFormat = baseEvData.EventHeader.Source.Name.Trim() + "~" + (null == baseEvData.EventHeader.Message ? "(null)" : baseEvData.EventHeader.Message.Trim()) + "~" + (null == baseEvData.EventHeader.Name ? "(null)" : baseEvData.EventHeader.Name.Trim());
                        lock (thisLock)
                        {
                            // The value -1 means no match and no free slot seen yet, a value of 0
                            // or more is the first free slot found, and -2 means an existing slot
                            // matched.
                            int msgCommIndexAvailable = -1;
                            for (int x = 0; x < _msgCommEventAy.Length; x++)
                            {
                                // A slot matches through msgCommEvent.Equals against the key. The
                                // whole array is scanned, so a match located after a free slot
                                // still takes precedence.
                                if (_msgCommEventAy[x].Equals(newTrackFormat))
                                {
                                    string dbOnlyDoEventSeconds = "";
                                    string dbOnlyDoEventOnNum = "";
                                    bool deviceEnabled = true;
                                    int scheduleRow = -1;
                                    // For a repeat, the debounce window, configured count and
                                    // schedule row are reloaded from the device mapping on every
                                    // message. Changes to the mapping therefore apply to slots
                                    // already in use.
                                    if (null != FormMain._this.deviceFindByMapping(xDeviceNum, ref dbOnlyDoEventSeconds, ref dbOnlyDoEventOnNum, ref deviceEnabled, ref scheduleRow))
                                    {
                                        _msgCommEventAy[x].scheduleRow = scheduleRow;
                                        int holderOnNum = 0;
                                        float holderSeconds = 0f;
                                        // Seconds are parsed with the current culture and
                                        // truncated to whole milliseconds. For example, "2.5"
                                        // gives 2500, "0.0004" gives 0, and unparsable text gives
                                        // 0.
                                        if (float.TryParse(dbOnlyDoEventSeconds, out holderSeconds))
                                            _msgCommEventAy[x].dbOnlyDoEventMillsec = (int)(holderSeconds * 1000f);
                                        else
                                            _msgCommEventAy[x].dbOnlyDoEventMillsec = 0;
                                        // The configured count. Unparsable text gives 0, as does a
                                        // failed lookup in the else branch.
                                        if (int.TryParse(dbOnlyDoEventOnNum, out holderOnNum))
                                            _msgCommEventAy[x].dbOnlyDoEventOnNum = holderOnNum;
                                        else
                                            _msgCommEventAy[x].dbOnlyDoEventOnNum = 0;
                                    }
                                    else
                                    {
                                        _msgCommEventAy[x].scheduleRow = scheduleRow;
                                        _msgCommEventAy[x].dbOnlyDoEventMillsec = 0;
                                        _msgCommEventAy[x].dbOnlyDoEventOnNum = 0;
                                    }
                                    // Setting -2 discards any free slot recorded earlier in the
                                    // scan, so the new-entry path after the loop is skipped for
                                    // this message.
                                    msgCommIndexAvailable = -2; //so that if slot is not reset; not set force a new one

                                    // Equals above has already counted this repeat, or restarted
                                    // the count at 1 after an expired window; it is only compared here.
                                    if (_msgCommEventAy[x].count == _msgCommEventAy[x].dbOnlyDoEventOnNum)
                                    {
                                        //do event write
                                        int _typeCheck = 0;
                                        // The record carries the device number as source, a fixed
                                        // "EventRecord" name, the rule name in both message and
                                        // description, and the event's own timestamp rather than
                                        // the time it arrived.
                                        string sourceArg_X = xDeviceNum;
                                        string eventNameArg_X = "EventRecord";
                                        string messageArg_X = "MX_Bridge Analytics - " + xRuleName;
                                        string description_X = xRuleName;
                                        DateTime timestamp_X = baseEvData.EventHeader.Timestamp;

                                        // The device's schedule row decides whether the record is
                                        // queued. Outside the schedule only a log line is written,
                                        // and the slot's count is left as it is.
                                        if (FormMain._this._mxpbListGridDevMap.isScheduleRowOn(
                                            _msgCommEventAy[x].scheduleRow
                                            ))
                                        {
                                            // Locks are taken in the order thisLock then
                                            // _msgCommLock, and _msgCommLock is held only for the
                                            // Add.
                                            lock (_msgCommLock)
                                            {
                                                _msgCommForMilestList.Add(new msgCommForMilest(
                                                    _typeCheck
                                                    , sourceArg_X
                                                    , eventNameArg_X
                                                    , messageArg_X
                                                    , description_X
                                                    , timestamp_X
                                                    , true));
                                            }
                                            FormMain._this._xRelay.UpdateStatLine((ulong)XProtectRelay.XPRelay.Log.V4DEBUGLOG, "Generated-Alarm: device=" + xDeviceNum + "; " + messageArg_X);
                                        }
                                        else
                                        {
                                            FormMain._this._xRelay.UpdateStatLine((ulong)XProtectRelay.XPRelay.Log.V4DEBUGLOG, "Per Schedule: Alarm-Not-Generated(a): device=" + xDeviceNum + "; " + messageArg_X);
                                        }
                                    }
                                    else
                                    {
                                        if (_showDebugMsgs)
                                            FormMain._this._xRelay.UpdateStatLine((ulong)XProtectRelay.XPRelay.Log.V4DEBUGLOG, "[*]" + x + ": NOT right count to do event");
                                        //log -- it's made no alarm due to debounce count.
                                    }

                                    // Stops at the first matching slot, so later slots are never
                                    // examined for this message.
                                    break; // out of for-loop through all slots;
                                }

                                // Remembers only the first free slot, because the check requires
                                // that no slot has been chosen yet.
                                if ((msgCommIndexAvailable == -1)
                                    && (_msgCommEventAy[x].occuredAt == _noDateTime))
                                {
                                    msgCommIndexAvailable = x;
                                }
                            }
                            // No slot matched and a free one exists, so the message starts a new
                            // tracking entry there.
                            if (msgCommIndexAvailable >= 0)
                            {
                                string dbOnlyDoEventSeconds = "";
                                string dbOnlyDoEventOnNum = "";
                                bool deviceEnabled = true;
                                int scheduleRow = -1;
                                if (null != FormMain._this.deviceFindByMapping(xDeviceNum, ref dbOnlyDoEventSeconds, ref dbOnlyDoEventOnNum, ref deviceEnabled, ref scheduleRow))
                                {
                                    int holderOnNum = 0;
                                    float holderSeconds = 0f;
                                    _msgCommEventAy[msgCommIndexAvailable].scheduleRow = scheduleRow;
                                    if (float.TryParse(dbOnlyDoEventSeconds, out holderSeconds))
                                        _msgCommEventAy[msgCommIndexAvailable].dbOnlyDoEventMillsec = (int)(holderSeconds * 1000f);
                                    else
                                        _msgCommEventAy[msgCommIndexAvailable].dbOnlyDoEventMillsec = 0;
                                    if (int.TryParse(dbOnlyDoEventOnNum, out holderOnNum))
                                        _msgCommEventAy[msgCommIndexAvailable].dbOnlyDoEventOnNum = holderOnNum;
                                    else
                                        _msgCommEventAy[msgCommIndexAvailable].dbOnlyDoEventOnNum = 0;
                                }
                                else
                                {
                                    _msgCommEventAy[msgCommIndexAvailable].dbOnlyDoEventMillsec = 0;
                                    _msgCommEventAy[msgCommIndexAvailable].dbOnlyDoEventOnNum = 0;
                                }

                                // Setting occuredAt marks the slot as used. removeAt is occuredAt
                                // plus the window: with dbOnlyDoEventSeconds "2.5" it is 2500 ms
                                // later, and with a failed lookup it equals occuredAt.
                                _msgCommEventAy[msgCommIndexAvailable].occuredAt = DateTime.Now;
                                _msgCommEventAy[msgCommIndexAvailable].removeAt = _msgCommEventAy[msgCommIndexAvailable].occuredAt.AddMilliseconds(_msgCommEventAy[msgCommIndexAvailable].dbOnlyDoEventMillsec);
                                _msgCommEventAy[msgCommIndexAvailable].count = 1;
                                _msgCommEventAy[msgCommIndexAvailable].id = newTrackFormat;
                                // A new entry already counts 1, so a record is queued on the first
                                // message only when the configured count is 1. With 3 it waits for
                                // the repeat whose count reaches 3, and with 0 this check cannot
                                // match.
                                if (_msgCommEventAy[msgCommIndexAvailable].count == _msgCommEventAy[msgCommIndexAvailable].dbOnlyDoEventOnNum)
                                {
                                    //do event write
                                    int _typeCheck = 0;
                                    string sourceArg_X = xDeviceNum;
                                    string eventNameArg_X = "EventRecord";
                                    string messageArg_X = "MX_Bridge Analytics - " + xRuleName;
                                    string description_X = xRuleName;
                                    DateTime timestamp_X = baseEvData.EventHeader.Timestamp;

                                    if (FormMain._this._mxpbListGridDevMap.isScheduleRowOn(
                                            _msgCommEventAy[msgCommIndexAvailable].scheduleRow
                                        ))
                                    {
                                        lock (_msgCommLock)
                                        {
                                            _msgCommForMilestList.Add(new msgCommForMilest(
                                                _typeCheck
                                                , sourceArg_X
                                                , eventNameArg_X
                                                , messageArg_X
                                                , description_X
                                                , timestamp_X
                                                , true));
                                        }
                                        if (_showDebugMsgs)
                                            FormMain._this._xRelay.UpdateStatLine((ulong)XProtectRelay.XPRelay.Log.V4DEBUGLOG, "[_]" + msgCommIndexAvailable + ".TODO: WRITE MILESTONE EVENT.");
                                    }
                                    else
                                    {
                                        FormMain._this._xRelay.UpdateStatLine((ulong)XProtectRelay.XPRelay.Log.V4DEBUGLOG, "Per Schedule: Alarm-Not-Generated(b): device=" + xDeviceNum + "; " + messageArg_X);
                                    }

                                }
                                else
                                {
                                    if (_showDebugMsgs)
                                        FormMain._this._xRelay.UpdateStatLine((ulong)XProtectRelay.XPRelay.Log.V4DEBUGLOG, "[*]" + msgCommIndexAvailable + ": Initialize msgCommEvent.");
                                }
                            }
                            else if (msgCommIndexAvailable == -1)
                            {
                                if (_showDebugMsgs)
                                {
                                    FormMain._this._xRelay.UpdateStatLine((ulong)XProtectRelay.XPRelay.Log.V4DEBUGLOG, "WARNING, MessageTrackingArray[] is FULL.");
                                }
                            }
                        }
                        // Debug-only summary of the source, message and name; it has no effect on
                        // tracking.
                        string the6Characters = "================================= " + Environment.NewLine + "Source: " + baseEvData.EventHeader.Source.Name + Environment.NewLine + "~" + (null == baseEvData.EventHeader.Message ? "(null)" : baseEvData.EventHeader.Message.Trim()) + "~" + (null == baseEvData.EventHeader.Name ? "(null)" : baseEvData.EventHeader.Name.Trim());
                        if (_showDebugMsgs)
                            FormMain._this._xRelay.UpdateStatLine((ulong)XProtectRelay.XPRelay.Log.V4DEBUGLOG, the6Characters);
                    }
                }



            }
            catch (Exception exc)
            {
                // Any failure inside the try shows the platform exception dialog and writes the
                // text to the status line. The handler still returns null.
                EnvironmentManager.Instance.ExceptionDialog("MessageHandler", exc);
                FormMain._this._xRelay.UpdateStatLine((ulong)XProtectRelay.XPRelay.Log.V4DEBUGLOG, "NewEventIndicationMessageHandler() Exception: " + exc.Message);
            }




            return null;
        }
        /// <summary>
        /// Handles Server.NewAlarmIndication messages, using the same slot search and count check
        /// as the event handler. It differs in three ways: it splits the alarm's header message
        /// instead of the source name, it requires the first field to equal the prefix, and a
        /// repeat uses the window, count and schedule row stored when its slot was created.
        /// </summary>
        private object NewAlarmMessageHandler(Message message, FQID dest, FQID source)
        {
            try
            {
                // Check alarm instance is supplied:
                Alarm aData = message.Data as Alarm;
                // Messages whose data is not an Alarm are ignored, and the method returns null.
                if (aData != null)
                {


                    // Field [0] of the split alarm message must equal the prefix, ignoring case.
                    // Field [1] is the device number and field [2] the rule name, with "?" for an
                    // absent field.
                    StringEx workingMsg = new StringEx(aData.EventHeader.Message);
                    string[] xname = workingMsg.Split("_~");
                    if (xname[0].ToUpper().Equals(_LookingForMXPBridge_Device.ToUpper()))
                    {
                        string xDeviceNum = (xname.Length > 1 ? xname[1] : "?");
                        string xRuleName = (xname.Length > 2 ? xname[2] : "?");
                        MipFindItem tmt1 = new MipFindItem();
                        // Unlike the event handler, null parts are not replaced with "(null)". A
                        // null source name, message or name throws here and is handled by the
                        // catch at the end.
                        string newTrackFormat = aData.EventHeader.Source.Name.Trim() + "~" + aData.EventHeader.Message.Trim() + "~" + aData.EventHeader.Name.Trim();
                        lock (thisLock)
                        {
                            int msgCommIndexAvailable = -1;
                            for (int x = 0; x < _msgCommEventAy.Length; x++)
                            {
                                if (_msgCommEventAy[x].Equals(newTrackFormat))
                                {
                                    // On a match the stored window, count and schedule row are
                                    // used as they are, without a fresh lookup.
                                    msgCommIndexAvailable = -2; //so that if slot is not reset; not set force a new one

                                    if (_msgCommEventAy[x].count == _msgCommEventAy[x].dbOnlyDoEventOnNum)
                                    {
                                        //do event write
                                        int _typeCheck = 0;
                                        string sourceArg_X = xDeviceNum;
                                        string eventNameArg_X = "EventRecord";
                                        // The record's message is the full alarm message text, not
                                        // the "MX_Bridge Analytics - " form used for events.
                                        string messageArg_X = workingMsg.ToString();
                                        string description_X = xRuleName;
                                        DateTime timestamp_X = aData.EventHeader.Timestamp;

                                        if (FormMain._this._mxpbListGridDevMap.isScheduleRowOn(
                                            _msgCommEventAy[x].scheduleRow
                                            ))
                                        {
                                            lock (_msgCommLock)
                                            {
                                                _msgCommForMilestList.Add(new msgCommForMilest(
                                                    _typeCheck
                                                    , sourceArg_X
                                                    , eventNameArg_X
                                                    , messageArg_X
                                                    , description_X
                                                    , timestamp_X
                                                    , true));
                                            }
                                            if (_showDebugMsgs)
                                                FormMain._this._xRelay.UpdateStatLine((ulong)XProtectRelay.XPRelay.Log.V4DEBUGLOG, "[_]" + x + ".TODO: WRITE MILESTONE EVENT.");
                                        }
                                        else
                                        {
                                            FormMain._this._xRelay.UpdateStatLine((ulong)XProtectRelay.XPRelay.Log.V4DEBUGLOG, "Per Schedule: Alarm-Not-Generated(c): device=" + xDeviceNum + "; " + messageArg_X);
                                        }
                                    }
                                    else
                                    {
                                        if (_showDebugMsgs)
                                            FormMain._this._xRelay.UpdateStatLine((ulong)XProtectRelay.XPRelay.Log.V4DEBUGLOG
                                                , "[b]" + x + ": NOT right count to do event("
                                                    + _msgCommEventAy[x].count
                                                    + " != " + _msgCommEventAy[x].dbOnlyDoEventOnNum
                                                    + ")"
                                                    );
                                        //log -- it's made no alarm due to debounce count.
                                    }

                                    break; // out of for loop through all slots
                                }

                                if ((msgCommIndexAvailable == -1)
                                    && (_msgCommEventAy[x].occuredAt == _noDateTime))
                                {
                                    msgCommIndexAvailable = x;
                                }
                            }
                            if (msgCommIndexAvailable >= 0)
                            {
                                // A new slot gets its debounce time, configured count and schedule
                                // row from the device lookup; a failed lookup gives 0 ms and 0.
                                string dbOnlyDoEventSeconds = "";
                                string dbOnlyDoEventOnNum = "";
                                bool deviceEnabled = true;
                                int scheduleRow = -1;
                                if (null != FormMain._this.deviceFindByMapping(xDeviceNum, ref dbOnlyDoEventSeconds, ref dbOnlyDoEventOnNum, ref deviceEnabled, ref scheduleRow))
                                {
                                    int holderOnNum = 0;
                                    float holderSeconds = 0f;
                                    if (float.TryParse(dbOnlyDoEventSeconds, out holderSeconds))
                                        _msgCommEventAy[msgCommIndexAvailable].dbOnlyDoEventMillsec = (int)(holderSeconds * 1000f);
                                    else
                                        _msgCommEventAy[msgCommIndexAvailable].dbOnlyDoEventMillsec = 0;
                                    if (int.TryParse(dbOnlyDoEventOnNum, out holderOnNum))
                                        _msgCommEventAy[msgCommIndexAvailable].dbOnlyDoEventOnNum = holderOnNum;
                                    else
                                        _msgCommEventAy[msgCommIndexAvailable].dbOnlyDoEventOnNum = 0;
                                }
                                else
                                {
                                    _msgCommEventAy[msgCommIndexAvailable].dbOnlyDoEventMillsec = 0;
                                    _msgCommEventAy[msgCommIndexAvailable].dbOnlyDoEventOnNum = 0;
                                }
                                // Stored whether or not the lookup found the device. The local
                                // starts at -1, so it holds -1 unless the lookup wrote a value
                                // back through the ref argument.
                                _msgCommEventAy[msgCommIndexAvailable].scheduleRow = scheduleRow;
                                _msgCommEventAy[msgCommIndexAvailable].occuredAt = DateTime.Now;
                                _msgCommEventAy[msgCommIndexAvailable].removeAt = _msgCommEventAy[msgCommIndexAvailable].occuredAt.AddMilliseconds(_msgCommEventAy[msgCommIndexAvailable].dbOnlyDoEventMillsec);
                                _msgCommEventAy[msgCommIndexAvailable].count = 1;
                                _msgCommEventAy[msgCommIndexAvailable].id = newTrackFormat;
                                // As in the event handler, a record is queued on the first alarm
                                // only when the configured count is 1.
                                if (_msgCommEventAy[msgCommIndexAvailable].count == _msgCommEventAy[msgCommIndexAvailable].dbOnlyDoEventOnNum)
                                {
                                    //do event write
                                    int _typeCheck = 0;
                                    string sourceArg_X = xDeviceNum;
                                    string eventNameArg_X = "EventRecord";
                                    string messageArg_X = workingMsg.ToString();
                                    string description_X = xRuleName;
                                    DateTime timestamp_X = aData.EventHeader.Timestamp;

                                    if (FormMain._this._mxpbListGridDevMap.isScheduleRowOn(
                                            _msgCommEventAy[msgCommIndexAvailable].scheduleRow
                                        ))
                                    {
                                        lock (_msgCommLock)
                                        {
                                            _msgCommForMilestList.Add(new msgCommForMilest(
                                                _typeCheck
                                                , sourceArg_X
                                                , eventNameArg_X
                                                , messageArg_X
                                                , description_X
                                                , timestamp_X
                                                , true));
                                        }
                                        if (_showDebugMsgs)
                                            FormMain._this._xRelay.UpdateStatLine((ulong)XProtectRelay.XPRelay.Log.V4DEBUGLOG, "[_]" + msgCommIndexAvailable + ".TODO: WRITE MILESTONE EVENT.");
                                    }
                                    else
                                    {
                                        FormMain._this._xRelay.UpdateStatLine((ulong)XProtectRelay.XPRelay.Log.V4DEBUGLOG, "Per Schedule: Alarm-Not-Generated(d): device=" + xDeviceNum + "; " + messageArg_X);
                                    }
                                }
                                else
                                {
                                    if (_showDebugMsgs)
                                        FormMain._this._xRelay.UpdateStatLine((ulong)XProtectRelay.XPRelay.Log.V4DEBUGLOG, "[*]" + msgCommIndexAvailable + ": Initialize msgCommEvent.");
                                }
                            }
                            else if (msgCommIndexAvailable == -1)
                            {
                                // Array full: this alarm is neither tracked nor recorded.
                                if (_showDebugMsgs)
                                {
                                    FormMain._this._xRelay.UpdateStatLine((ulong)XProtectRelay.XPRelay.Log.V4DEBUGLOG, "WARNING, MessageTrackingArray[] is FULL.");
                                }
                            }
                        }



                        string the6Characters = "================================= " + Environment.NewLine + "Source: " + aData.EventHeader.Source.Name + Environment.NewLine + "System: " + aData.EventHeader.Message + Environment.NewLine + "Event: " + aData.EventHeader.Name + Environment.NewLine;
                        if (_showDebugMsgs)
                            FormMain._this._xRelay.UpdateStatLine((ulong)XProtectRelay.XPRelay.Log.V4DEBUGLOG, the6Characters);
                    }
                }
            }
            catch (Exception exc)
            {
                // Failures only show the platform exception dialog; unlike the event handler,
                // nothing is written to the status line.
                EnvironmentManager.Instance.ExceptionDialog("MessageHandler", exc);
            }
            return null;
        }
        #endregion call back functions

    } // AlarmCommunication
}
