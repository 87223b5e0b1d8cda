// Stand-in for the VMS SDK (namespace VideoOS.Platform.Messaging), which can't be had here.
// An in-process message bus: each sent message goes to every registered receiver or filter whose
// message id or kind matches, and one line per message is appended to
// VideoOS.Platform.Messages.log beside the program. The server's part is played too: a new
// event command is indicated as a new event, a new alarm command stores the alarm (see
// Proxy.AlarmClient) and is indicated as a new alarm.
using System;
using System.Collections.Generic;
using System.IO;
using VideoOS.Platform.Data;

namespace VideoOS.Platform.Messaging
{
    public class Message
    {
        public Message(string messageId) { Id = messageId; }

        public Message(string messageId, FQID relatedFQID) { Id = messageId; RelatedFQID = relatedFQID; }

        internal string Id { get; }
        public object Data { get; set; }
        public FQID RelatedFQID { get; }
    }

    public static class MessageId
    {
        public static class Server
        {
            public const string NewEventCommand = "Server.NewEventCommand";
            public const string NewAlarmCommand = "Server.NewAlarmCommand";
            internal const string NewEventIndication = "Server.NewEventIndication";
            internal const string NewAlarmIndication = "Server.NewAlarmIndication";
            internal const string ChangedAlarmIndication = "Server.ChangedAlarmIndication";
        }

        public static class Control
        {
            public const string TriggerCommand = "Control.TriggerCommand";
        }
    }

    public class CommunicationIdFilter
    {
        internal readonly string Id;
        public CommunicationIdFilter(string messageId) { Id = messageId; }
    }

    public class KindFilter
    {
        internal readonly Guid Kind;
        public KindFilter(Guid kind) { Kind = kind; }
    }

    public class MessageCommunication
    {
        internal MessageCommunication() { }

        public object RegisterCommunicationFilter(MessageReceiver receiver, CommunicationIdFilter filter)
        {
            return MessageBus.Register(receiver, filter.Id, null);
        }

        public void UnRegisterCommunicationFilter(object registration)
        {
            MessageBus.Unregister(registration);
        }
    }

    public static class MessageCommunicationManager
    {
        private static readonly Dictionary<ServerId, MessageCommunication> _started = new Dictionary<ServerId, MessageCommunication>();

        public static void Start(ServerId serverId)
        {
            lock (_started)
            {
                if (!_started.ContainsKey(serverId)) { _started[serverId] = new MessageCommunication(); }
            }
        }

        // Null until Start has run for that server.
        public static MessageCommunication Get(ServerId serverId)
        {
            lock (_started)
            {
                _started.TryGetValue(serverId, out MessageCommunication communication);
                return communication;
            }
        }
    }

    internal static class MessageBus
    {
        private class Registration
        {
            internal MessageReceiver Receiver;
            internal string Id;
            internal Guid? Kind;
        }

        private static readonly List<Registration> _registrations = new List<Registration>();
        private static readonly object _logLock = new object();

        internal static string LogPath { get { return Path.Combine(Site.Folder, "VideoOS.Platform.Messages.log"); } }

        internal static object Register(MessageReceiver receiver, string id, Guid? kind)
        {
            Registration registration = new Registration { Receiver = receiver, Id = id, Kind = kind };
            lock (_registrations) { _registrations.Add(registration); }
            return registration;
        }

        internal static void Unregister(object registration)
        {
            lock (_registrations) { _registrations.Remove(registration as Registration); }
        }

        internal static void Send(Message message, FQID destination)
        {
            FQID sender = SourceOf(message.Data) ?? message.RelatedFQID;
            Log(message, destination, sender);
            List<Registration> matching;
            lock (_registrations)
            {
                matching = _registrations.FindAll(r => (r.Id != null && r.Id == message.Id)
                    || (r.Kind != null && ((destination != null && destination.Kind == r.Kind) || (message.RelatedFQID != null && message.RelatedFQID.Kind == r.Kind))));
            }
            foreach (Registration registration in matching)
            {
                try
                {
                    registration.Receiver(message, destination, sender);
                }
                catch (Exception e)
                {
                    WriteLog("ReceiverException\t" + message.Id + "\t" + e.GetType().Name + ": " + e.Message);
                }
            }

            if (message.Id == MessageId.Server.NewEventCommand)
            {
                Send(new Message(MessageId.Server.NewEventIndication, message.RelatedFQID) { Data = message.Data }, destination);
            }
            else if (message.Id == MessageId.Server.NewAlarmCommand && message.Data is Alarm alarm)
            {
                Proxy.AlarmClient.AlarmStore.Add(alarm);
                Send(new Message(MessageId.Server.NewAlarmIndication, message.RelatedFQID) { Data = alarm }, destination);
            }
        }

        private static FQID SourceOf(object data)
        {
            EventHeader header = (data as BaseEvent)?.EventHeader ?? (data as Alarm)?.EventHeader;
            return header?.Source?.FQID;
        }

        // One line per message: time, id, destination, header text, source.
        private static void Log(Message message, FQID destination, FQID sender)
        {
            EventHeader header = (message.Data as BaseEvent)?.EventHeader ?? (message.Data as Alarm)?.EventHeader;
            string text = header?.Message;
            string source = header?.Source?.Name;
            if (message.Data is ChangedAlarmData changed)
            {
                text = changed.ChangeHint + " " + changed.AlarmId;
            }
            if (source == null && message.RelatedFQID != null)
            {
                source = NameOf(message.RelatedFQID);
            }
            WriteLog(message.Id + "\t" + (destination == null ? "-" : NameOf(destination)) + "\t" + (text ?? "-") + "\t" + (source ?? "-"));
        }

        private static string NameOf(FQID fqid)
        {
            Item item = Site.Current.Find(fqid.ObjectId);
            return item != null ? item.Name : fqid.ObjectId.ToString();
        }

        internal static void WriteLog(string line)
        {
            lock (_logLock)
            {
                File.AppendAllText(LogPath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "\t" + line + Environment.NewLine);
            }
        }
    }
}
