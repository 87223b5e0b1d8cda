// Stand-in for the VMS SDK (namespace VideoOS.Platform.Data), which can't be had here:
// the events and alarms that travel as message data.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace VideoOS.Platform.Data
{
    public class EventSource
    {
        public FQID FQID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }

    public class EventHeader
    {
        public Guid ID { get; set; }
        public string Class { get; set; }
        public string Type { get; set; }
        public DateTime Timestamp { get; set; }
        public string Message { get; set; }
        public string Name { get; set; }
        public EventSource Source { get; set; }
        public string CustomTag { get; set; }
        public string PriorityName { get; set; }
        public string Version { get; set; }
        public ushort Priority { get; internal set; }
    }

    public class BaseEvent
    {
        public EventHeader EventHeader { get; set; }
    }

    public class AnalyticsEvent : BaseEvent
    {
        public string Location { get; set; }
    }

    public class EventSequence
    {
        public Image[] SnapshotImages { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
    }

    public class EventData : BaseEvent
    {
        public EventSequence EventSequence { get; set; }
    }

    public class Rule
    {
        internal Rule(string name) { Name = name; }
        public string Name { get; }
    }

    public class Alarm
    {
        public EventHeader EventHeader { get; set; }
        public string Location { get; set; }
        public string CategoryName { get; set; }
        public string Description { get; set; }
        public string StateName { get; set; }
        public ushort State { get; internal set; }
        public string AssignedTo { get; internal set; }
        public List<Rule> RuleList { get; } = new List<Rule>();
    }

    public class ChangedAlarmData
    {
        public const string HintMassUpdateForSource = "MassUpdateForSource";
        public const string HintMultipleAlarmsDeleted = "MultipleAlarmsDeleted";
        public const string HintSingleAlarm = "SingleAlarm";

        internal ChangedAlarmData(string changeHint, Guid alarmId, Guid sourceId)
        {
            ChangeHint = changeHint; AlarmId = alarmId; SourceId = sourceId;
        }

        public string ChangeHint { get; }
        public Guid AlarmId { get; }
        public Guid SourceId { get; }
    }
}
