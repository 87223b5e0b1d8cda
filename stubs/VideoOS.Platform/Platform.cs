// Stand-in for the VMS SDK (namespace VideoOS.Platform), which can't be had here.
// The site's items (server, folders, cameras with presets, inputs, outputs, user-defined events,
// matrices) are read from VideoOS.Platform.Site.xml beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace VideoOS.Platform
{
    public delegate object MessageReceiver(Messaging.Message message, FQID destination, FQID sender);

    public enum FolderType { No }

    public enum HasChildren { No }

    public enum ItemHierarchy { SystemDefined }

    public static class Kind
    {
        public static readonly Guid Server = new Guid("62e66305-7826-4644-b188-41847c49d69d");
        public static readonly Guid Folder = new Guid("9af325c1-6ff1-4d9c-b45d-db94f8919fa8");
        public static readonly Guid Camera = new Guid("5145e4b6-9f4a-412f-9d26-0a98c17e941c");
        public static readonly Guid InputEvent = new Guid("7e24abd0-c798-4656-bf48-ef06c304bb46");
        public static readonly Guid TriggerEvent = new Guid("64c2590a-ca44-4bae-b17e-eece92690e3b");
        public static readonly Guid Matrix = new Guid("3cf72907-3f1d-4ad8-8fdb-e652bf2dc4b6");
        internal static readonly Guid Output = new Guid("13ed3275-c6e9-4b12-ac35-9546fc0a8cbe");
        internal static readonly Guid Preset = new Guid("fefd07d1-7b45-4277-9cee-abc14331004f");
    }

    public class ServerId
    {
        internal readonly Uri Uri;
        internal ServerId(Uri uri) { Uri = uri; }
        public override string ToString() { return Uri.ToString(); }
    }

    public class FQID
    {
        internal FQID(ServerId serverId, Guid kind, Guid objectId, FolderType folderType)
        {
            ServerId = serverId; Kind = kind; ObjectId = objectId; FolderType = folderType;
        }
        internal ServerId ServerId { get; }
        public Guid Kind { get; }
        public Guid ObjectId { get; }
        public FolderType FolderType { get; }
        public override string ToString() { return ObjectId.ToString(); }
    }

    public class Item
    {
        internal readonly List<Item> Children = new List<Item>();

        internal Item(string name, FQID fqid) { Name = name; FQID = fqid; }

        public string Name { get; }
        public FQID FQID { get; }
        public ServerId ServerId { get { return FQID.ServerId; } }
        public HasChildren HasChildren { get { return Children.Count == 0 ? HasChildren.No : (HasChildren)1; } }
        public List<Item> GetChildren() { return new List<Item>(Children); }
        public override string ToString() { return Name; }
    }

    public class Configuration
    {
        public static Configuration Instance { get; } = new Configuration();

        public List<Item> GetItems() { return new List<Item>(Site.Current.TopItems); }

        public List<Item> GetItemsByKind(Guid kind) { return GetItemsByKind(kind, ItemHierarchy.SystemDefined); }

        // Every item of that kind anywhere in the site, in file order.
        public List<Item> GetItemsByKind(Guid kind, ItemHierarchy hierarchy)
        {
            return Site.Current.AllItems.FindAll(i => i.FQID.Kind == kind);
        }

        // Kept in VideoOS.Platform.Options.<id>.xml beside the program.
        public void SaveOptionsConfiguration(Guid pluginId, bool userPrivate, XmlNode options)
        {
            File.WriteAllText(Path.Combine(Site.Folder, "VideoOS.Platform.Options." + pluginId + ".xml"), options.OuterXml);
        }
    }

    public class EnvironmentManager
    {
        public static EnvironmentManager Instance { get; } = new EnvironmentManager();

        public Item MasterSite { get { return Site.Current.Server; } }

        public object SendMessage(Messaging.Message message)
        {
            Messaging.MessageBus.Send(message, null);
            return null;
        }

        public object SendMessage(Messaging.Message message, FQID destination)
        {
            Messaging.MessageBus.Send(message, destination);
            return null;
        }

        public object RegisterReceiver(MessageReceiver receiver, Messaging.KindFilter filter)
        {
            return Messaging.MessageBus.Register(receiver, null, filter.Kind);
        }

        // No dialog: the heading and the exception go to the message log and to standard error.
        public void ExceptionDialog(string heading, Exception exception)
        {
            string line = heading + ": " + exception.GetType().Name + ": " + exception.Message;
            Messaging.MessageBus.WriteLog("ExceptionDialog\t" + line);
            Console.Error.WriteLine(line);
        }
    }

    // The site read from VideoOS.Platform.Site.xml beside the program.
    internal class Site
    {
        internal const string FileName = "VideoOS.Platform.Site.xml";
        internal static string Folder { get { return AppDomain.CurrentDomain.BaseDirectory; } }

        private static Site _current;
        private static readonly object _lock = new object();

        internal static Site Current
        {
            get { lock (_lock) { return _current ?? (_current = Load()); } }
        }

        internal static void Reload() { lock (_lock) { _current = Load(); } }

        internal Item Server;
        internal Uri Address;
        internal string User;
        internal string Password;
        internal readonly List<Item> TopItems = new List<Item>();
        internal readonly List<Item> AllItems = new List<Item>();

        internal Item Find(Guid objectId) { return AllItems.Find(i => i.FQID.ObjectId == objectId); }

        private static Site Load()
        {
            Site site = new Site();
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(Folder, FileName));
            XmlElement server = (XmlElement)doc.DocumentElement.SelectSingleNode("Server");
            site.Address = new Uri(server.GetAttribute("address"));
            site.User = server.GetAttribute("user");
            site.Password = server.GetAttribute("password");
            ServerId serverId = new ServerId(site.Address);
            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                if (node is XmlElement element)
                {
                    site.TopItems.Add(site.Read(element, serverId));
                }
            }
            site.Server = site.AllItems.Find(i => i.FQID.Kind == Kind.Server);
            return site;
        }

        private Item Read(XmlElement element, ServerId serverId)
        {
            Guid kind;
            bool folder = false;
            switch (element.Name)
            {
                case "Server": kind = Kind.Server; folder = true; break;
                case "Folder": kind = Kind.Folder; folder = true; break;
                case "Camera": kind = Kind.Camera; break;
                case "Preset": kind = Kind.Preset; break;
                case "Input": kind = Kind.InputEvent; break;
                case "Output": kind = Kind.Output; break;
                case "UserDefinedEvent": kind = Kind.TriggerEvent; break;
                case "Matrix": kind = Kind.Matrix; break;
                default: throw new XmlException(FileName + ": unknown item <" + element.Name + ">");
            }
            string id = element.GetAttribute("id");
            FQID fqid = new FQID(serverId, kind, id.Length > 0 ? new Guid(id) : Guid.NewGuid(), folder ? (FolderType)1 : FolderType.No);
            Item item = new Item(element.GetAttribute("name"), fqid);
            AllItems.Add(item);
            foreach (XmlNode node in element.ChildNodes)
            {
                if (node is XmlElement child)
                {
                    item.Children.Add(Read(child, serverId));
                }
            }
            return item;
        }
    }
}
