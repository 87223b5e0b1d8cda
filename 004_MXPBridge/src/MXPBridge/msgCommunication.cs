/*
 * Watches the message bus for event or alarm indications whose name carries the bridge-device
 * prefix. It debounces repeats of each distinct event and queues alarm requests. The constructor
 * starts message communication for the master site and registers one filter, which routes messages
 * to NewEventIndicationMessageHandler or NewAlarmMessageHandler; Close unregisters it. Each
 * handler splits a name into qualifier, camera and description, then finds or claims a slot in the
 * static _msgCommEventAy. It reads debounce settings through FormMain.deviceFindByMapping. When a
 * slot's count equals its configured number and the device's schedule row is on, it appends a
 * msgCommForMilest to _msgCommForMilestList.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using VideoOS.Platform.Messaging;

namespace MXPBridge
{
    /// <summary>
    /// One instance holds the filter handles and a per-instance lock. The slot array, the outgoing
    /// list and its lock, the message communication object and the log flags are static and shared
    /// by every instance.
    /// </summary>
    class msgCommunication
    {
        #region DECLARATIONS
        public static msgCommunication _this = null;
        /// <summary>
        /// Queue of alarm requests built by both handlers. Every Add in this file happens while
        /// _msgCommLock is held, so code that reads or drains the list must take the same lock to
        /// be excluded from those adds.
        /// </summary>
        public static List<msgCommForMilest> _msgCommForMilestList = new List<msgCommForMilest>();
        public static object _msgCommLock = new object();
        /// <summary>
        /// A configured event count of zero means no alarm, because new slots start with count 1
        /// and the equality test that raises an alarm then never matches 0.
        /// </summary>
        public const int _DEV_DEBOUNCE_DISABLED = 0;
        /// <summary>
        /// Prefix compared with both sides upper-cased. The event handler accepts any qualifier
        /// that starts with it, while the alarm handler needs an exact match.
        /// </summary>
        public const string _LookingForMXPBridge_Device = "MXPBridge_Device";
        /// <summary>
        /// Static, so a Close on any instance nulls it for all instances.
        /// </summary>
        public static VideoOS.Platform.Messaging.MessageCommunication _messageCommunication;
        /// <summary>
        /// Handles returned by RegisterCommunicationFilter: _obj1 holds the event filter and _objA
        /// the alarm filter. Close unregisters each handle that is not null.
        /// </summary>
        private object _obj1;
        private object _obj2;
        private object _obj3;
        private object _obj4;
        private object _obj5;
        private object _obj9;
        private object _objA;


        /// <summary>
        /// Per-instance lock taken around every scan and change of _msgCommEventAy in both
        /// handlers.
        /// </summary>
        private object thisLock = new Object();

        /// <summary>
        /// DateTime.MinValue in a slot's occuredAt marks the slot as free. The constructor resets
        /// every slot to it, and the handlers claim only slots that still hold it.
        /// </summary>
        private static DateTime _noDateTime = DateTime.MinValue;
        private static int numMsgNumCameras = 64;
        private static int numMsgEvntTypesPerCameras = 3;
        /// <summary>
        /// 64 × 3 = 192 tracking slots, fixed when the type loads. When all are taken and none
        /// matches a new key, the event is dropped with a FULL warning.
        /// </summary>
        public static msgCommEvent[] _msgCommEventAy = new msgCommEvent[numMsgNumCameras * numMsgEvntTypesPerCameras];
        /// <summary>
        /// Overwritten from the constructor argument on each construction. Because it is static,
        /// the last value applies to every instance and gates the relay debug lines in both
        /// handlers.
        /// </summary>
        public static bool _showDebugMsgs = false;
        /// <summary>
        /// Static, so the device-map dump in the event handler happens once per process, not once
        /// per instance.
        /// </summary>
        private static bool _logDevMapOnce = true;
#endregion

        /// <summary>
        /// liveModeMonitorsEvents chooses the single message type subscribed to: false selects
        /// new-alarm indications, true selects new-event indications.
        /// </summary>
        public msgCommunication(bool showDebugMsgs, bool liveModeMonitorsEvents)
        {
            // Any exception here only reaches the status line. The object can then be left
            // constructed with no filter registered, and its handlers will never be called.
            try
            {
                FormMain.formMain_UpdateStatus(3, "Starting msgCommunication()." + Environment.NewLine);
                _showDebugMsgs = showDebugMsgs;
                // Marks every slot free. Because the array is static, this also clears slots left
                // by an earlier instance.
                for (int r = 0; r < _msgCommEventAy.Length; r++) { _msgCommEventAy[r].occuredAt = _noDateTime; };
                
                // Start is called before Get with the same master-site ServerId. Get returns the
                // object later used both to register filters and, in Close, to unregister them.
                VideoOS.Platform.Messaging.MessageCommunicationManager.Start(VideoOS.Platform.EnvironmentManager.Instance.MasterSite.ServerId);
                _messageCommunication = VideoOS.Platform.Messaging.MessageCommunicationManager.Get(VideoOS.Platform.EnvironmentManager.Instance.MasterSite.ServerId);
                if (!liveModeMonitorsEvents)
                {
                    if (_showDebugMsgs) { FormMain._this._xRelay.UpdateStatLine(3, "[*]: Registered 'NewAlarmMessageHandler'."); }
                    // The handle is kept in _objA so Close can unregister this filter.
                    _objA = _messageCommunication.RegisterCommunicationFilter(new MessageReceiver(NewAlarmMessageHandler), new CommunicationIdFilter("Server.NewAlarmIndication"));
                }
                else
                {
                    if (_showDebugMsgs) { FormMain._this._xRelay.UpdateStatLine(3, "[*]: Registered 'NewEventIndicationMessageHandler'."); }
                    bool test = true;
                    if (test)
                    {
                        int testnum = 1;
                        switch (testnum)
                        {
                            case 1:
                                FormMain.formMain_UpdateStatus(3, "Doing RegisterCommunicationFilter for NewEventIndication..." + Environment.NewLine);
                                // Routes Server.NewEventIndication messages to the event handler
                                // and keeps the handle in _obj1 for Close.
                                _obj1 = _messageCommunication.RegisterCommunicationFilter(new MessageReceiver(NewEventIndicationMessageHandler), new CommunicationIdFilter("Server.NewEventIndication"));
                                break;
                            case 99:
                                FormMain._this._xRelay.UpdateStatLine(3, "TEST_SEVERALATONCE is obsolete. RegisterCommunicationFilter NOT DONE.");
                                break;
                            default:
                                FormMain._this._xRelay.UpdateStatLine(3, "Warning: TEST MODE of RegisterCommunicationFilter for specific Guid().");
                                Guid itemClsGuid = new Guid("{c9bdac3f-41dc-4afa-b057-61767a3914b7}");
                                EnvironmentManager.Instance.RegisterReceiver(new MessageReceiver(NewEventIndicationMessageHandler), new KindFilter(itemClsGuid));
                                break;
                        }
                    }
                }
            }
            catch (Exception exp) { FormMain.formMain_UpdateStatus(3, "msgCommunication() Exception: " + exp.Message + Environment.NewLine); }
        }

        /// <summary>
        /// Unregisters each stored handle, then nulls the shared _messageCommunication, so a second
        /// call finds it null and does nothing. The handle fields themselves are not cleared.
        /// </summary>
        public void Close()
        {
                if (_messageCommunication != null)
                {
                    if (_obj1 != null)
                        _messageCommunication.UnRegisterCommunicationFilter(_obj1);
                    if (_obj2 != null)
                        _messageCommunication.UnRegisterCommunicationFilter(_obj2);
                    if (_obj3 != null)
                        _messageCommunication.UnRegisterCommunicationFilter(_obj3);
                    if (_obj4 != null)
                        _messageCommunication.UnRegisterCommunicationFilter(_obj4);
                    if (_obj5 != null)
                        _messageCommunication.UnRegisterCommunicationFilter(_obj5);
                    if (_obj9 != null)
                        _messageCommunication.UnRegisterCommunicationFilter(_obj9);
                    if (_objA != null)
                        _messageCommunication.UnRegisterCommunicationFilter(_objA);
                    _messageCommunication = null;
                }
        }
        /// <summary>
        /// Time after which the next alive line may be written. Static fields are initialized
        /// before any instance exists, so the interval is already 3600 here; the first alive line
        /// therefore appears no sooner than an hour after construction.
        /// </summary>
        private DateTime __periodicLiveMsgTime = DateTime.Now.AddSeconds(_periodicLiveMsgSecondsAppart);
        /// <summary>
        /// Heartbeat interval in seconds.
        /// </summary>
        private static int _periodicLiveMsgSecondsAppart = 3600; // one hour
        object baseLockObj = new object();
        /// <summary>
        /// Handles each Server.NewEventIndication message and returns null on every path. Only
        /// BaseEvent data whose first name part starts with the device prefix touches the tracking
        /// slots; every other message only produces log lines.
        /// </summary>
        public object NewEventIndicationMessageHandler(VideoOS.Platform.Messaging.Message message, FQID dest, FQID source)
        {
            // This first check runs outside the try block, so it skips a null header or source
            // name itself, before the null-safe check further down.
            BaseEvent baseEvnt = message.Data as VideoOS.Platform.Data.BaseEvent;
            if (baseEvnt != null && baseEvnt.EventHeader != null && baseEvnt.EventHeader.Source != null && baseEvnt.EventHeader.Source.Name != null)
            {
                // Logs each event whose whole source name starts with the prefix, with no
                // log-level check, before the main processing.
                if (baseEvnt.EventHeader.Source.Name.ToUpper().StartsWith(_LookingForMXPBridge_Device.ToUpper()))
                {
                    FormMain._this._xRelay.UpdateStatLine(3, "Received baseEvent: " + baseEvnt.EventHeader.Name + " * " + baseEvnt.EventHeader.Message + " * " + baseEvnt.EventHeader.Source.Name);
                }
            }

            try
            {
                if (doLog(5))
                {
                    FormMain.formMain_UpdateStatus(3, "TOP OF 'NewEventIndicationMessageHandler()'" + Environment.NewLine);
                }

                // At log level 3, the first message arriving after __periodicLiveMsgTime writes
                // one alive line and moves the next one an hour ahead. If no messages arrive,
                // nothing is written.
                if (doLog(3) && DateTime.Now > __periodicLiveMsgTime)
                {
                    __periodicLiveMsgTime = DateTime.Now.AddSeconds(_periodicLiveMsgSecondsAppart);
                    FormMain.formMain_UpdateStatus(3, "(Analytics event processing is system alive)" + Environment.NewLine);
                }

                AnalyticsEvent analyticsEvnt = message.Data as AnalyticsEvent;
                if (analyticsEvnt != null && _showDebugMsgs) { FormMain._this._xRelay.UpdateStatLine(3, "[*]AnalyticsEvent: " + analyticsEvnt.EventHeader.Message); }
                //
                string relFqidKind = "null";
                // message was already dereferenced above, so this test in effect only guards
                // RelatedFQID.
                if (message != null && message.RelatedFQID != null)
                {
                    relFqidKind = message.RelatedFQID.Kind.ToString();
                }
                FormMain._this._xRelay.UpdateStatLine(4, "RelatedFQID.Kind=" + relFqidKind);

                BaseEvent baseEvData = message.Data as BaseEvent;
                if (baseEvData == null)
                {
                    if (doLog(4))
                        FormMain.formMain_UpdateStatus(3, "[*]EventData: (baseEvData == null)" + Environment.NewLine);
                }
                else
                {
                    if (doLog(4)) { FormMain.formMain_UpdateStatus(3, "[*]EventData: (baseEvData != null)" + Environment.NewLine); }
                    // Returning here also skips the level-5 exit trace at the end of the method.
                    if (baseEvData.EventHeader == null || baseEvData.EventHeader.Source == null || baseEvData.EventHeader.Source.Name == null)
                    {
                        if (doLog(4)) { FormMain.formMain_UpdateStatus(3, "Return null: (baseEvData.EventHeader == null || baseEvData.EventHeader.Source == null || baseEvData.EventHeader.Source.Name == null)" + Environment.NewLine); }
                        return null;
                    }

                    StringEx srcname = new StringEx(baseEvData.EventHeader.Source.Name);
                    //split scQualifier+CamName
                    string[] srcnameParts = srcname.Split("_~");
                    FormMain._this._xRelay.UpdateStatLine(4, "[*]EventData: MSG(" + baseEvData.EventHeader.Message + "); SRCNAME(" + srcname.ToString() + ")");
                    // A null Message simply skips this log line.
                    if (baseEvData.EventHeader.Message != null && baseEvData.EventHeader.Message.Equals("External Event") && doLog(4)) { FormMain.formMain_UpdateStatus(3, ".....[breakPt](baseEvData.EventHeader.Message.Equals(\"External Event\"))" + Environment.NewLine); }
                    // Only the qualifier part is tested here, unlike the whole-name check at the
                    // top. For example, parts "MXPBridge_Device7", "Cam1", "Motion" give toInclude
                    // true.
                    bool toInclude = srcnameParts[0] /*sQualifier*/.ToUpper().StartsWith(_LookingForMXPBridge_Device.ToUpper());
                    if (doLog(4)) { FormMain.formMain_UpdateStatus(3, toInclude + "==(" + srcnameParts[0].ToUpper() + ".StartsWith(" + _LookingForMXPBridge_Device.ToUpper() + "))" + Environment.NewLine); }
                    //
                    if (_logDevMapOnce)
                    {
                        // The flag is cleared before the dump, so a failing GetRow does not cause
                        // a retry. The dump runs on the first BaseEvent with a full header,
                        // whether or not that event is included.
                        _logDevMapOnce = false;
                        string devMap_statX;
                        string devMap_camX;
                        string devMap_devX;
                        string devMap_guidX;
                        System.Drawing.Color devMap_colorX;
                        object objectX;
                        int rowX = 0;
                        string db_MSec;
                        string db_Event;
                        devMap_statX = "";
                        devMap_camX = "";
                        devMap_devX = "";
                        devMap_guidX = "";
                        devMap_colorX = Color.Black;
                        objectX = null;
                        rowX = 0;
                        db_MSec = "";
                        db_Event = "";
                        bool bool6 = true;
                        // The loop ends when GetRow returns false. rowX++ inside the log line
                        // prints the row just read and then advances to the next one.
                        while (FormMain._this._mxpbListGridDevMap.GetRow(rowX, ref devMap_statX, ref devMap_colorX, ref devMap_camX, ref devMap_devX, ref devMap_guidX, ref db_MSec, ref db_Event, ref bool6, ref objectX))
                        {
                            FormMain.formMain_UpdateStatus(3, " devMap.row" + (rowX++) + "; statX:" + devMap_statX + " camX:" + devMap_camX + " devX:" + devMap_devX + " guidX:" + devMap_guidX + " dbMSec:" + db_MSec + " dbEvnt:" + db_Event + " bool6:" + bool6 + Environment.NewLine);
                        }
                    }

                    //
                    if (toInclude)
                    {
                        // From here on, processing for an included event happens under thisLock
                        // and may queue an alarm.
                        string sQualifier = srcnameParts[0];
                        // A missing part becomes "?". A name with only a qualifier therefore looks
                        // up the device map with camera "?" and builds an alarm text ending in
                        // "?".
                        string scCameraName = (srcnameParts.Length > 1) ? srcnameParts[1] : /*(shouldn't exist)*/ "?";
                        string scDescription = (srcnameParts.Length > 2) ? srcnameParts[2] : /*(shouldn't exist)*/ "?";

                        if (doLog(3))
                        {
                            FormMain.formMain_UpdateStatus(3, toInclude + "==(scQualifier=" + sQualifier + ", scCameraName=" + scCameraName + ", scDescription=" + scDescription + ")" + Environment.NewLine);
                        }

                        MipFindItem mipFindItem = new MipFindItem();

                        // Slot key made of the trimmed source name, message and event name joined
                        // by '~', with "(null)" for a missing message or name. For example, source
                        // "A", message "B" and a null name give "A~B~(null)".
                        string idtemp = baseEvData.EventHeader.Source.Name.Trim() + "~" + (baseEvData.EventHeader.Message != null ? baseEvData.EventHeader.Message.Trim() : "(null)") + "~" + (baseEvData.EventHeader.Name != null ? baseEvData.EventHeader.Name.Trim() : "(null)");
                        string dbgmsg = "Could not lock.";
                        // The find-or-claim step runs under thisLock, so two concurrent calls on
                        // this instance cannot both claim the same free slot or create two slots
                        // for one key.
                        lock (thisLock)
                        {

                            dbgmsg = "Got lock 1.";
                            // -1 means no match and no free slot seen yet; 0 or more is the first
                            // free slot seen; -2 means an existing slot matched.
                            int FoundAvail = -1;
                            // The scan continues past the first free slot, so a matching slot
                            // later in the array is used instead of creating a duplicate.
                            for (int i = 0; i < _msgCommEventAy.Length; i++)
                            {

                                // A matching slot is refreshed from the device map before the
                                // count test. Edits to a device's debounce settings or schedule
                                // row therefore take effect on its next repeat, although removeAt
                                // is not recomputed here.
                                if (_msgCommEventAy[i].Equals(idtemp))
                                {
                                    string devTblX_MSec = "";
                                    string devTblX_Events = "";
                                    bool devTblX_listfound = true;
                                    int devTblX_rowX = -1;
                                    // A non-null result means the camera name maps to a device.
                                    // The seconds text, event-count text and schedule row come
                                    // back through the ref arguments.
                                    if (FormMain._this.deviceFindByMapping(scCameraName, ref devTblX_MSec, ref devTblX_Events, ref devTblX_listfound, ref devTblX_rowX) != null)
                                    {
                                        _msgCommEventAy[i].scheduleRow = devTblX_rowX;

                                        float _debounceMSec = 0;
                                        // Debounce time is read as seconds and stored as whole
                                        // milliseconds: "2.5" gives 2500. Parsing follows the
                                        // current culture, and text that does not parse gives 0.
                                        if (float.TryParse(devTblX_MSec, out _debounceMSec))
                                            _msgCommEventAy[i].dbOnlyDoEventMillsec = (int)(_debounceMSec * 1000);
                                        else
                                            _msgCommEventAy[i].dbOnlyDoEventMillsec = 0;

                                        int _debounceEvents = 0;
                                        // Event-count text that does not parse gives 0, which
                                        // disables alarms for this slot because count never equals
                                        // 0 there.
                                        if (int.TryParse(devTblX_Events, out _debounceEvents))
                                            _msgCommEventAy[i].dbOnlyDoEventOnNum = _debounceEvents;
                                        else
                                            _msgCommEventAy[i].dbOnlyDoEventOnNum = 0;
                                    }
                                    else
                                    {
                                        // With no mapped device, scheduleRow takes whatever row
                                        // value deviceFindByMapping left, which is -1 if it did
                                        // not set one.
                                        _msgCommEventAy[i].scheduleRow = (int)devTblX_rowX;
                                        _msgCommEventAy[i].dbOnlyDoEventMillsec = 0;
                                        _msgCommEventAy[i].dbOnlyDoEventOnNum = 0;
                                    }
                                    // -2 tells the code after the loop that the key was found, so
                                    // no new slot is claimed and no FULL warning is written.
                                    FoundAvail = -2;

                                    if (doLog(4)) { this.logWhole_msgCommEventAy(); }

                                    // An alarm is raised only when count equals
                                    // dbOnlyDoEventOnNum. Equals above has already counted this
                                    // repeat, or restarted the count at 1 after an expired window.
                                    if (_msgCommEventAy[i].count == _msgCommEventAy[i].dbOnlyDoEventOnNum)
                                    {
                                        // The alarm request is built from group 0, the camera name
                                        // as key, the kind "EventRecord", the text "MX_Bridge
                                        // Analytics - " plus the description, and the event's own
                                        // header timestamp rather than the local time of receipt.
                                        int dbMsgGroupNum = 0;
                                        string camNameSuggEnvKey = scCameraName;
                                        string whichKey = "EventRecord";
                                        string id = "MX_Bridge Analytics - " + scDescription;
                                        string valueStr = scDescription;
                                        DateTime dbOccurred = baseEvData.EventHeader.Timestamp;
                                        // An off schedule row suppresses the alarm but leaves the
                                        // slot and its count unchanged.
                                        if (FormMain._this._mxpbListGridDevMap.isScheduleRowOn(_msgCommEventAy[i].scheduleRow))
                                        {
                                            bool listLockTaken = false;
                                            try
                                            {
                                                // Monitor.Enter with a ref flag, plus the finally,
                                                // releases _msgCommLock only if it was taken, even
                                                // when Add throws. Both handlers take _msgCommLock
                                                // only while already holding thisLock.
                                                Monitor.Enter(_msgCommLock, ref listLockTaken);
                                                dbgmsg = "Got lock 2a. Doing _msgCommForMilestList.Add() to generate an Alarm";
                                                _msgCommForMilestList.Add(new msgCommForMilest(dbMsgGroupNum, camNameSuggEnvKey, whichKey, id, valueStr, dbOccurred, true));
                                            }
                                            finally
                                            {
                                                if (listLockTaken) Monitor.Exit(_msgCommLock);
                                            }
                                            FormMain.formMain_UpdateStatus(3, "Generated-Alarm: device=" + scCameraName + "; " + id + Environment.NewLine);

                                            break;
                                        }
                                        else
                                        {
                                            FormMain.formMain_UpdateStatus(3, "Per Schedule: Alarm-Not-Generated(a): device=" + scCameraName + "; " + id + Environment.NewLine);
                                        }
                                    }
                                    else if (doLog(3))
                                    {
                                        FormMain.formMain_UpdateStatus(3, "[a]" + i + ": NOT right count to do event(" + _msgCommEventAy[i].count + " != " + _msgCommEventAy[i].dbOnlyDoEventOnNum + ")" + Environment.NewLine);
                                    }
                                    // Only the first matching slot is handled. The break at 315
                                    // leaves the loop the same way.
                                    break;
                                }
                                else if ((FoundAvail) == -1 && _msgCommEventAy[i].occuredAt == _noDateTime)
                                {
                                    // Only the first free slot seen is remembered, and it is used
                                    // only if the scan ends without a match.
                                    FoundAvail = i;
                                }
                            }
                            // No match and a free slot: the slot is claimed and filled with this
                            // key's settings.
                            if ((FoundAvail) >= 0)
                            {
                                string devTblX_MSec = "";
                                string devTblX_Events = "";
                                bool devTblX_listfound = true;
                                int devTblX_rowX = -1;
                                if (FormMain._this.deviceFindByMapping(scCameraName, ref devTblX_MSec, ref devTblX_Events, ref devTblX_listfound, ref devTblX_rowX) != null)
                                {
                                    if (doLog(4)) { FormMain.formMain_UpdateStatus(3, "FOUND[" + FoundAvail + "].deviceFindByMapping(MSec:" + devTblX_MSec + "; Evnt:" + devTblX_Events + "; col6:" + devTblX_listfound + "; schedRow:" + devTblX_rowX + "; )" + Environment.NewLine); }

                                    float _debounceMSec = 0;
                                    // scheduleRow is set only on a successful lookup.
                                    _msgCommEventAy[FoundAvail].scheduleRow = devTblX_rowX;
                                    if (float.TryParse(devTblX_MSec, out _debounceMSec))
                                        _msgCommEventAy[FoundAvail].dbOnlyDoEventMillsec = (int)(_debounceMSec * 1000);
                                    else
                                        _msgCommEventAy[FoundAvail].dbOnlyDoEventMillsec = 0;

                                    int _debounceEvents = 0;
                                    if (int.TryParse(devTblX_Events, out _debounceEvents))
                                        _msgCommEventAy[FoundAvail].dbOnlyDoEventOnNum = _debounceEvents;
                                    else
                                        _msgCommEventAy[FoundAvail].dbOnlyDoEventOnNum = 0;
                                }
                                else
                                {
                                    // On a lookup miss, scheduleRow is not assigned, so the slot
                                    // keeps whatever row it held from an earlier use.
                                    if (doLog(4)) { FormMain.formMain_UpdateStatus(3, "NOT.FOUND[" + FoundAvail + "].deviceFindByMapping()" + Environment.NewLine); } 
                                    _msgCommEventAy[FoundAvail].dbOnlyDoEventMillsec = 0;
                                    _msgCommEventAy[FoundAvail].dbOnlyDoEventOnNum = 0;
                                }
                                // occuredAt is the local time of receipt, which makes the slot
                                // taken. removeAt lies dbOnlyDoEventMillsec later: with 2500 it is
                                // 2.5 s after now, and with 0 it equals occuredAt.
                                _msgCommEventAy[FoundAvail].occuredAt = DateTime.Now;
                                _msgCommEventAy[FoundAvail].removeAt = _msgCommEventAy[FoundAvail].occuredAt.AddMilliseconds((double)_msgCommEventAy[FoundAvail].dbOnlyDoEventMillsec);
                                // Must be a brand new entry, so always start out 'where it should be' and then test for 'to act'
                                _msgCommEventAy[FoundAvail].count = 1;
                                _msgCommEventAy[FoundAvail].id = idtemp;

                                // With a configured count of 1, the first sighting alarms here.
                                // With 3, this sets count 1 and the alarm waits for the matched
                                // branch to see count 3. With 0, it never alarms.
                                if (_msgCommEventAy[FoundAvail].count == _msgCommEventAy[FoundAvail].dbOnlyDoEventOnNum)
                                {
                                    //Send Event trigger.
                                    int dbMsgGroupNum = 0;
                                    string camNameSuggEnvKey = scCameraName;
                                    string whichKey = "EventRecord";
                                    string id = "MX_Bridge Analytics - " + scDescription;
                                    string valueStr = scDescription;
                                    DateTime dbOccurred = baseEvData.EventHeader.Timestamp;

                                    if (FormMain._this._mxpbListGridDevMap.isScheduleRowOn(_msgCommEventAy[FoundAvail].scheduleRow))
                                    {
                                        bool listLockTaken = false;
                                        try
                                        {
                                            Monitor.Enter(_msgCommLock, ref listLockTaken);
                                            dbgmsg = "Got lock 2b. Doing _msgCommForMilestList.Add() to generate an Alarm";
                                            _msgCommForMilestList.Add(new msgCommForMilest(dbMsgGroupNum, camNameSuggEnvKey, whichKey, id, valueStr, dbOccurred, true));
                                        }
                                        finally
                                        {
                                            if (listLockTaken) Monitor.Exit(_msgCommLock);
                                        }

                                        if (doLog(4))
                                        {
                                            FormMain.formMain_UpdateStatus(3, "[_]" + FoundAvail + ".TODO: WRITE MILESTONE EVENT." + Environment.NewLine);
                                        }
                                    }
                                    else
                                    {
                                        FormMain.formMain_UpdateStatus(3, "Per Schedule: Alarm-Not-Generated(b): device=" + scCameraName + "; " + id + Environment.NewLine);
                                    }
                                }
                                else if (doLog(4))
                                {
                                    FormMain.formMain_UpdateStatus(3, "[*]" + FoundAvail + ": Initialize msgCommEvent." + Environment.NewLine);
                                }
                            }
                            else if (FoundAvail == -1 && doLog(3))
                            {
                                // No match and all 192 slots taken. The event is dropped and, at
                                // log level 3, only this warning records it.
                                FormMain.formMain_UpdateStatus(3, "WARNING, MessageTrackingArray[] is FULL." + Environment.NewLine);
                            }
                        }
                        if (doLog(4))
                        {
                            FormMain.formMain_UpdateStatus(3, "....." + dbgmsg + Environment.NewLine);
                        }

                        // Only built for the level-4 trace below.
                        string someDbgStr = "================================= " + Environment.NewLine + "Source: " + baseEvData.EventHeader.Source.Name + Environment.NewLine + "~" + (baseEvData.EventHeader.Message != null ? baseEvData.EventHeader.Message.Trim() : "(null)") + "~" + (baseEvData.EventHeader.Name != null ? baseEvData.EventHeader.Name.Trim() : "(null)");
                        if (doLog(4))
                        {
                            FormMain.formMain_UpdateStatus(3, someDbgStr + Environment.NewLine);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Exceptions stop here, so the handler still returns null. The failure is reported
                // by an exception dialog and a status line.
                EnvironmentManager.Instance.ExceptionDialog("MessageHandler", exp);
                FormMain.formMain_UpdateStatus(3, "NewEventIndicationMessageHandler() Exception: " + exp.Message + Environment.NewLine);
            }
            if (doLog(5))
            {
                FormMain.formMain_UpdateStatus(3, "NewEventIndicationMessageHandler() normal return" + Environment.NewLine);
            }

            // Null is the result on every path through this handler.
            return null;
        }

        /// <summary>
        /// Lists each slot in use, meaning occuredAt is not the free marker, with its times, count,
        /// key and settings. It is called from the event handler while thisLock is held, so the
        /// listing is consistent for this instance.
        /// </summary>
        private void logWhole_msgCommEventAy()
        {
            FormMain.formMain_UpdateStatus(3, "Start.logWhole_msgCommEventAy() ..." + Environment.NewLine);
            for (int i = 0; i < _msgCommEventAy.Length; i++)
            {
                msgCommEvent mstEv = _msgCommEventAy[i];
                if (mstEv.occuredAt != _noDateTime)
                {
                    FormMain.formMain_UpdateStatus(3, "...Start.event[" + i + "] = " + Environment.NewLine);
                    FormMain.formMain_UpdateStatus(3, " now(" + mstEv.occuredAt.ToLocalTime().ToLongTimeString() + ") remove(" + mstEv.removeAt.ToLocalTime().ToLongTimeString() + ") count(" + mstEv.count.ToString() + ") id(" + mstEv.id + ") eOn(" + mstEv.dbOnlyDoEventOnNum + ") eAt(" + mstEv.dbOnlyDoEventMillsec + ") eRow(" + mstEv.scheduleRow + ")" + Environment.NewLine);
                }
            }
            FormMain.formMain_UpdateStatus(3, "... End.logWhole_msgCommEventAy();" + Environment.NewLine);

        }

        /// <summary>
        /// Handles Server.NewAlarmIndication messages with the same slot logic as the event
        /// handler, with some differences. The name parts come from EventHeader.Message, the
        /// qualifier must equal the prefix, and a matched slot is not refreshed from the device
        /// map. Debug output depends on _showDebugMsgs rather than doLog.
        /// </summary>
        object NewAlarmMessageHandler(VideoOS.Platform.Messaging.Message message, FQID dest, FQID source)
        {
            try
            {
                // Data that is not an Alarm skips everything and returns null.
                VideoOS.Platform.Data.Alarm alarm = message.Data as VideoOS.Platform.Data.Alarm;
                if (alarm != null)
                {
                    //split scQualifier+CamName
                    StringEx srcname = new StringEx(alarm.EventHeader.Message);
                    string[] srcnameParts = srcname.Split("_~");
                    if (srcnameParts[0] /*sQualifier*/.ToUpper().Equals(_LookingForMXPBridge_Device.ToUpper()))
                    {
                        string sQualifier = srcnameParts[0];
                        string scCameraName = (srcnameParts.Length > 1) ? srcnameParts[1] : /*(shouldn't exist)*/ "?";
                        string scDescription = (srcnameParts.Length > 2) ? srcnameParts[2] : /*(shouldn't exist)*/ "?";
                        MipFindItem mipFindItem = new MipFindItem();
                        // Unlike the event handler, there is no "(null)" substitute. A null
                        // source, source name or event name throws here and ends in the exception
                        // dialog below.
                        string id = alarm.EventHeader.Source.Name.Trim() + '~' + alarm.EventHeader.Message.Trim() + '~' + alarm.EventHeader.Name.Trim();

                        // The same per-instance lock as in the event handler guards the scan and
                        // claim.
                        lock (thisLock)
                        {
                            int FoundAvail = -1;
                            for (int i = 0; i < _msgCommEventAy.Length; i++)
                            {

                                if (_msgCommEventAy[i].Equals(id))
                                {
                                    FoundAvail = -2;
                                    // The settings compared against are the ones read when the
                                    // slot was claimed, since this branch never looks up the
                                    // device map again.
                                    if (_msgCommEventAy[i].count == _msgCommEventAy[i].dbOnlyDoEventOnNum)
                                    {
                                        int dbMsgGroupNum = 0;
                                        string camNameSuggEnvKey = scCameraName;
                                        string whichKey = "EventRecord";
                                        // The alarm text is the whole unsplit message, not a
                                        // prefix plus the description.
                                        string alarmId = srcname.ToString();
                                        string val = scDescription;
                                        DateTime dbOccurred = alarm.EventHeader.Timestamp;
                                        if (FormMain._this._mxpbListGridDevMap.isScheduleRowOn(_msgCommEventAy[i].scheduleRow))
                                        {
                                            bool listLockTaken = false;
                                            try
                                            {
                                                Monitor.Enter(_msgCommLock, ref listLockTaken);
                                                _msgCommForMilestList.Add(new msgCommForMilest(dbMsgGroupNum, camNameSuggEnvKey, whichKey, alarmId, val, dbOccurred, true));
                                            }
                                            finally
                                            {
                                                if (listLockTaken) Monitor.Exit(_msgCommLock);
                                            }

                                            if (_showDebugMsgs)
                                            {
                                                FormMain._this._xRelay.UpdateStatLine(3, "[_]" + i + ".TODO: WRITE MILESTONE EVENT.");
                                            }
                                        }
                                        else
                                        {
                                            FormMain.formMain_UpdateStatus(3, "Per Schedule: Alarm-Not-Generated(c): device=" + scCameraName + "; " + alarmId + Environment.NewLine);
                                        }
                                    }
                                    else if (_showDebugMsgs)
                                    {
                                        FormMain._this._xRelay.UpdateStatLine(3, "[b]" + i + ": NOT right count to do event(" + _msgCommEventAy[i].count + " != " + _msgCommEventAy[i].dbOnlyDoEventOnNum + ")");
                                    }
                                    break;
                                }
                                else if ((FoundAvail) == -1 && _msgCommEventAy[i].occuredAt == _noDateTime)
                                {
                                    FoundAvail = i;
                                }
                            }
                            // No match and a free slot: the slot is claimed with settings from the
                            // device map, parsed as in the event handler.
                            if ((FoundAvail) >= 0)
                            {
                                string devTblX_MSec = "";
                                string devTblX_Events = "";
                                bool devTblX_listfound = true;
                                int devTblX_rowX = -1;
                                // "2.5" seconds becomes 2500 ms, and text that does not parse
                                // gives 0 for either setting.
                                if (FormMain._this.deviceFindByMapping(scCameraName, ref devTblX_MSec, ref devTblX_Events, ref devTblX_listfound, ref devTblX_rowX) != null)
                                {
                                    float _debounceMSec = 0;
                                    _msgCommEventAy[FoundAvail].scheduleRow = devTblX_rowX;
                                    if (float.TryParse(devTblX_MSec, out _debounceMSec))
                                        _msgCommEventAy[FoundAvail].dbOnlyDoEventMillsec = (int)(_debounceMSec * 1000);
                                    else
                                        _msgCommEventAy[FoundAvail].dbOnlyDoEventMillsec = 0;

                                    int _debounceEvents = 0;
                                    if (int.TryParse(devTblX_Events, out _debounceEvents))
                                        _msgCommEventAy[FoundAvail].dbOnlyDoEventOnNum = _debounceEvents;
                                    else
                                        _msgCommEventAy[FoundAvail].dbOnlyDoEventOnNum = 0;
                                }
                                else
                                {
                                    // On a lookup miss, scheduleRow keeps the slot's earlier
                                    // value, as in the event handler.
                                    _msgCommEventAy[FoundAvail].dbOnlyDoEventMillsec = 0;
                                    _msgCommEventAy[FoundAvail].dbOnlyDoEventOnNum = 0;
                                }
                                // occuredAt marks the slot taken, and removeAt lies the configured
                                // number of milliseconds after it.
                                _msgCommEventAy[FoundAvail].occuredAt = DateTime.Now;
                                _msgCommEventAy[FoundAvail].removeAt = _msgCommEventAy[FoundAvail].occuredAt.AddMilliseconds((double)_msgCommEventAy[FoundAvail].dbOnlyDoEventMillsec);
                                // Must be a brand new entry, so always start out 'where it should be' and then test for 'to act'
                                _msgCommEventAy[FoundAvail].count = 1;
                                _msgCommEventAy[FoundAvail].id = id;

                                // A configured count of 1 alarms on this first sighting, while 0
                                // never alarms.
                                if (_msgCommEventAy[FoundAvail].count == _msgCommEventAy[FoundAvail].dbOnlyDoEventOnNum)
                                {
                                    //Send Event trigger.
                                    int dbMsgGroupNum = 0;
                                    string camNameSuggEnvKey = scCameraName;
                                    string whichKey = "EventRecord";
                                    string alarmId = srcname.ToString();
                                    string val = scDescription;
                                    DateTime dbOccurred = alarm.EventHeader.Timestamp;
                                    if (FormMain._this._mxpbListGridDevMap.isScheduleRowOn(_msgCommEventAy[FoundAvail].scheduleRow))
                                    {
                                        bool listLockTaken = false;
                                        try
                                        {
                                            Monitor.Enter(_msgCommLock, ref listLockTaken);
                                            _msgCommForMilestList.Add(new msgCommForMilest(dbMsgGroupNum, camNameSuggEnvKey, whichKey, alarmId, val, dbOccurred, true));
                                        }
                                        finally
                                        {
                                            if (listLockTaken) Monitor.Exit(_msgCommLock);
                                        }

                                        if (_showDebugMsgs)
                                        {
                                            FormMain._this._xRelay.UpdateStatLine(3, "[_]" + FoundAvail + ".TODO: WRITE MILESTONE EVENT.");
                                        }
                                    }
                                    else
                                    {
                                        FormMain.formMain_UpdateStatus(3, "Per Schedule: Alarm-Not-Generated(d): device=" + scCameraName + "; " + alarmId + Environment.NewLine);
                                    }

                                }
                                else if (_showDebugMsgs)
                                {
                                    FormMain._this._xRelay.UpdateStatLine(3, "[*]" + FoundAvail + ": Initialize msgCommEvent.");
                                }
                            }
                            else if (FoundAvail == -1 && _showDebugMsgs)
                            {
                                // Written only when _showDebugMsgs is on. Otherwise a full array
                                // drops the alarm without any output.
                                FormMain._this._xRelay.UpdateStatLine(3, "WARNING, MessageTrackingArray[] is FULL.");
                            }
                        }

                        // Built on every included alarm but shown only when _showDebugMsgs is on.
                        string someDbgStr = "================================= " + Environment.NewLine +
                                        "Source: " + alarm.EventHeader.Source.Name + Environment.NewLine +
                                        "System: " + alarm.EventHeader.Message + Environment.NewLine +
                                        "Event: " + alarm.EventHeader.Name + Environment.NewLine;

                        if (_showDebugMsgs)
                        {
                            FormMain._this._xRelay.UpdateStatLine(3, someDbgStr);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Unlike the event handler, no status line is written; only the exception dialog
                // reports the failure.
                EnvironmentManager.Instance.ExceptionDialog("MessageHandler", exp);
            }
            return null;
        }

        /// <summary>
        /// Forwards to the service's doLog. In this file, higher levels guard more detailed output,
        /// such as level 5 for the event handler's entry and exit traces.
        /// </summary>
        public static bool doLog(int serviceLogLevelForThisMsg)
        {
            return MXPBridge.Service.Program.doLog(serviceLogLevelForThisMsg);
        }
}
}
