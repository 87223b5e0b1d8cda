// Stand-in for the VMS SDK (namespaces VideoOS.Platform.Proxy.Alarm and .Proxy.AlarmClient),
// which can't be had here. Alarms are kept in memory: a new alarm command adds one (in state 1),
// the alarm client lists, gets and updates them, and an update is indicated to the message bus
// as a changed alarm.
using System;
using System.Collections.Generic;
using System.Linq;

namespace VideoOS.Platform.Proxy.Alarm
{
    public enum Order { Descending }

    public enum Target { Timestamp }

    public class OrderBy
    {
        public Order Order { get; set; }
        public Target Target { get; set; }
    }

    public class AlarmFilter
    {
        public OrderBy[] Orders { get; set; }
    }

    public class AlarmLine
    {
        internal AlarmLine(Guid id) { Id = id; }
        public Guid Id { get; }
    }

    public class AlarmHistory
    {
        public DateTime Time { get; internal set; }
        public string Text { get; internal set; }
        public string AssignedTo { get; internal set; }
        public int State { get; internal set; }
        public string Author { get; internal set; }
        public int Priority { get; internal set; }
    }
}

namespace VideoOS.Platform.Proxy.AlarmClient
{
    using VideoOS.Platform.Data;
    using VideoOS.Platform.Messaging;
    using VideoOS.Platform.Proxy.Alarm;
    using DataAlarm = VideoOS.Platform.Data.Alarm;

    public interface IAlarmClient
    {
        AlarmLine[] GetAlarmLines(int from, int count, AlarmFilter filter);
        DataAlarm Get(Guid alarmId);
        EventHeader GetHeader(Guid alarmId);
        AlarmHistory[] GetAlarmHistory(Guid alarmId);
        void UpdateAlarm(Guid alarmId, string text, int state, int priority, DateTime time, string assignedTo);
    }

    public class AlarmClientManager
    {
        public IAlarmClient GetAlarmClient(ServerId serverId) { return new AlarmStore(); }
    }

    internal class AlarmStore : IAlarmClient
    {
        private static readonly List<DataAlarm> _alarms = new List<DataAlarm>();
        private static readonly Dictionary<Guid, List<AlarmHistory>> _history = new Dictionary<Guid, List<AlarmHistory>>();

        internal static void Add(DataAlarm alarm)
        {
            lock (_alarms)
            {
                alarm.State = 1;
                _alarms.Add(alarm);
                _history[alarm.EventHeader.ID] = new List<AlarmHistory>
                {
                    new AlarmHistory { Time = DateTime.UtcNow, Text = alarm.StateName, State = alarm.State, Priority = alarm.EventHeader.Priority, AssignedTo = alarm.AssignedTo, Author = "" }
                };
            }
        }

        // Timestamp order: oldest first, newest first when an OrderBy says Descending.
        public AlarmLine[] GetAlarmLines(int from, int count, AlarmFilter filter)
        {
            lock (_alarms)
            {
                IEnumerable<DataAlarm> ordered = _alarms.OrderBy(a => a.EventHeader.Timestamp);
                if (filter != null && filter.Orders != null && filter.Orders.Any(o => o != null && o.Target == Target.Timestamp && o.Order == Order.Descending))
                {
                    ordered = _alarms.OrderByDescending(a => a.EventHeader.Timestamp);
                }
                return ordered.Skip(from).Take(count).Select(a => new AlarmLine(a.EventHeader.ID)).ToArray();
            }
        }

        public DataAlarm Get(Guid alarmId)
        {
            lock (_alarms) { return _alarms.First(a => a.EventHeader.ID == alarmId); }
        }

        public EventHeader GetHeader(Guid alarmId) { return Get(alarmId).EventHeader; }

        public AlarmHistory[] GetAlarmHistory(Guid alarmId)
        {
            lock (_alarms) { return _history[alarmId].ToArray(); }
        }

        public void UpdateAlarm(Guid alarmId, string text, int state, int priority, DateTime time, string assignedTo)
        {
            DataAlarm alarm = Get(alarmId);
            lock (_alarms)
            {
                alarm.State = (ushort)state;
                alarm.EventHeader.Priority = (ushort)priority;
                if (assignedTo != null) { alarm.AssignedTo = assignedTo; }
                _history[alarmId].Add(new AlarmHistory { Time = time, Text = text, State = state, Priority = priority, AssignedTo = alarm.AssignedTo, Author = SDK.Environment.LoggedInUser ?? "" });
            }
            FQID source = alarm.EventHeader.Source?.FQID;
            MessageBus.Send(new Message(MessageId.Server.ChangedAlarmIndication, source) { Data = new ChangedAlarmData(ChangedAlarmData.HintSingleAlarm, alarmId, source?.ObjectId ?? Guid.Empty) }, null);
        }
    }
}
