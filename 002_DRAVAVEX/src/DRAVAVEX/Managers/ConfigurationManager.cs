/*
 * Keeps the tree of server, door controllers, doors and access points as items keyed by id in one
 * dictionary, which is also the lock for every read and change. The constructor rebuilds the tree
 * from a stored ACConfiguration, or starts with a lone server item. FetchConfiguration connects
 * through MyTcpClient if needed and asks the bridge for controllers and then doors. It then clears
 * the tree down to the server item, refills it from the tilde-separated records and turns it into
 * an ACConfiguration with BuildConfiguration. The reader lookups and the online/offline update
 * walk the same tree.
 */
namespace DRAVAVEX.Managers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using VideoOS.Platform.AccessControl.Plugin;
    using DRAVAVEX.Plugin;
    using DRAVAVEX.Resources;
    using MXSHARE;

    public delegate void DoorControllerConnectedStateChange(Uri uri, bool connected);

    /// <summary>
    /// Kinds of key for lookupReaderDoorOrCtrl: READER (2) looks up the door of a reader id; 3 looks
    /// up the reader (access point) of an alarm source name.
    /// </summary>
    internal static class DEVICE_TYPE
    {
        internal const int READER = 2;
    }

    /// <summary>
    /// Holds the settings of one system and its configuration: the server, the door controllers,
    /// the doors and their readers (access points). FetchConfiguration builds it from the bridge's
    /// reqDoorCtrlrs and reqDoors answers and hands it to the host; Init hands a stored one back.
    /// </summary>
    public class MXPBridgeConfigurationManager : ACConfigurationManager
    {
        public static bool GetCredentialHolders_viaMXPB = true;
        /// <summary>
        /// This flag is static, so it is shared by every instance. FetchConfiguration raises it on
        /// entry and lowers it in its finally block, also when it throws.
        /// </summary>
        public static bool _in_FetchConfig = false;
        public static bool _in_FetchConfgMX = false;
        public static bool _tcpListenerReady = false;

        /// <summary>
        /// These are defaults until the system's SetProperties overwrites them. FetchConfiguration
        /// connects to Address and Port.
        /// </summary>
        public string Address { get; set; } = FOR_ACM._DEFAULT_IPADDR;
        public int Port { get; set; } = FOR_ACM._DEFAULT_PORT;
        public string UserName { get; set; } = "";
        public string Password { get; set; } = "";
        public string AccessMgmtAddr { get; set; } = FOR_ACM._DEFAULT_IPADDR;

        /// <summary>
        /// Id of the root item. It starts as the TypeId.Server text, and AddItem replaces it when a
        /// Server element is loaded, so controllers attach to the current root.
        /// </summary>
        public string _serverId = TypeId.Server;
        internal ServerItem ServerItem { get; private set; }

        private ISystem _system;
        /// <summary>
        /// Holds every item by id, whatever its type, so an id can exist only once across servers,
        /// controllers, doors and readers. It also serves as the lock object.
        /// </summary>
        private Dictionary<string, ConfigurationItem> _items = new Dictionary<string, ConfigurationItem>();

        internal MXPBridgeConfigurationManager(ISystem system, ACConfiguration configuration)
        {
            _system = system;
            if (configuration != null)
            {
                // Elements are added in list order, and AddItem looks up each parent by id, so
                // every element's parent must come before it. BuildConfiguration emits them in
                // that order.
                foreach (ACElement element in configuration.Elements)
                {
                    AddItem(element.ElementTypeId, element.Id, element.Name, element.ParentId);
                }
            }
            // A configuration without a Server element still gets a root, with the default id and
            // the brand name.
            if (ServerItem == null)
            {
                AddItem(TypeId.Server, _serverId, FOR_ACM._BrandNameMX, ParentId.Empty);
            }
        }

        internal DoorControllerItem[] DoorControllers
        {
            // Returns a copy taken under the lock, so callers can loop over it while
            // FetchConfiguration or ClearItems changes the children.
            get { lock (_items) { return ServerItem.Children.ToArray(); } }
        }

        internal T LookupItem<T>(string id) where T : ConfigurationItem
        {
            ConfigurationItem item = null;
            lock (_items)
            {
                // A null id returns null without touching the dictionary, since TryGetValue throws
                // on a null key.
                if (id != null)
                {
                    _items.TryGetValue(id, out item);
                }
            }
            // The as cast yields null when the id belongs to another type, for example asking for
            // a DoorItem with a reader's id.
            return item as T;
        }

        /// <summary>
        /// DEVICE_TYPE.READER (2): the id of the door that the reader with this id belongs to.
        /// 3: the id of the reader named so, or of the first reader of the door named so (an alarm's
        /// source name). Null when nothing matches.
        /// </summary>
        public string lookupReaderDoorOrCtrl(int kind, string key)
        {
            if (kind == DEVICE_TYPE.READER)
            {
                AccessPointItem reader = LookupItem<AccessPointItem>(key);
                // An access point's parent is its door, so this returns the door id. An unknown
                // reader id gives null.
                return (reader == null) ? null : reader.Parent.Id;
            }
            if (kind == 3)
            {
                lock (_items)
                {
                    // Checks the items whose name equals the key, in dictionary enumeration order,
                    // and returns on the first reader, or the first door that has readers. A door
                    // with no readers is passed over. Example: a key naming a door with readers R1
                    // and R2 returns R1's id.
                    foreach (ConfigurationItem item in _items.Values.Where(i => i.Name == key))
                    {
                        if (item is AccessPointItem)
                            return item.Id;
                        DoorItem door = item as DoorItem;
                        if (door != null && door.Children.Count > 0)
                            return door.Children[0].Id;
                    }
                }
            }
            return null;
        }

        public void updtDoorControllers(bool online)
        {
            foreach (DoorControllerItem doorController in DoorControllers)
            {
                if (online)
                    _system.StateManager.SetDoorControllerOnline(doorController);
                else
                    _system.StateManager.SetDoorControllerOffline(doorController);
            }
        }

        public override ACConfiguration FetchConfiguration()
        {
            LogFile.ACUtil_Log(1, LogLocation.ConfigurationManager, "FetchConfiguration(" + Address + ", " + Port + ")");
            _in_FetchConfig = true;
            try
            {
                MXPBridgeConnectionManager.set_sys_Ports(Port, "FetchConfig");
                // Connects only when no connection exists. If connecting also fails, the server is
                // marked offline before the error is thrown.
                if (!MyTcpClient.isConnected("FetchConfig") && !MyTcpClient.Connect(Address, Port, _system, "FetchConfig"))
                {
                    _system.StateManager.SetServerOffline(ServerItem);
                    throw new InvalidOperationException(string.Format(StringResources.FetchConfigError, Address + ":" + Port));
                }
                string doorCtrlrs = "", doors = "", errMsg = "";
                // The door request runs only if the controller request succeeded, and errMsg
                // carries the message of whichever request failed.
                if (!MyTcpClient.reqDataFromTcp(FOR_ACM.MX_CNFG_REQDR_CTRLRS, ref doorCtrlrs, ref errMsg) ||
                    !MyTcpClient.reqDataFromTcp(FOR_ACM.MX_CNFG_REQDOORS, ref doors, ref errMsg))
                {
                    throw new InvalidOperationException(string.Format(StringResources.FetchConfigError, errMsg));
                }
                // An answer without its stop marker was cut off by the bridge.
                if (!doorCtrlrs.Contains("xPro.stop") || !doors.Contains("xPro.stop"))
                {
                    throw new OperationCanceledException(string.Format(StringResources.FetchConfigCanceled, doorCtrlrs + doors));
                }

                // The tree is cleared only after both answers arrived whole, so any earlier throw
                // leaves the previous tree in place.
                ClearItems();
                // <ctrlId~ctrlName> per door controller
                foreach (string[] f in SplitRecords(doorCtrlrs))
                {
                    // A record holding only an id uses the id as the name, for example C7 becomes
                    // controller C7 named C7.
                    AddItem(TypeId.DoorController, f[0], f.Length > 1 ? f[1] : f[0], _serverId);
                }
                // <ctrlId~ctrlName~doorId~doorName~readId~readName~doorState~doorMode> per reader
                foreach (string[] f in SplitRecords(doors).Where(f => f.Length >= 6))
                {
                    // Controller, door and reader are added in this order so each parent exists
                    // before its child, and AddItem skips ids already held. Example:
                    // C1~Ctrl~D1~Front~R1~In adds all three. A later C1~Ctrl~D1~Front~R2~Out adds
                    // only R2, under D1.
                    AddItem(TypeId.DoorController, f[0], f[1], _serverId);
                    AddItem(TypeId.Door, f[2], f[3], f[0]);
                    AddItem(TypeId.AccessPoint, f[4], f[5], f[2]);
                }
                // The item count includes the server item.
                LogFile.ACUtil_Log(3, LogLocation.ConfigurationManager, "FetchConfiguration: " + DoorControllers.Length + " door controller(s), " + _items.Count + " item(s)");
                return BuildConfiguration();
            }
            finally
            {
                _in_FetchConfig = false;
            }
        }

        public void UnloadConfiguration()
        {
            LogFile.ACUtil_Log(3, LogLocation.ConfigurationManager, "UnloadConfiguration()");
            // Stops the credential holder manager before the items go, then leaves only the server
            // item.
            _system.CredentialHolderManager.Stop();
            ClearItems();
        }

        private void ClearItems()
        {
            lock (_items)
            {
                // Keeps the ServerItem object but empties its children. It is put back under its
                // id so AddItem can find it as the parent of new controllers.
                ServerItem.Children.Clear();
                _items.Clear();
                _items.Add(ServerItem.Id, ServerItem);
            }
        }

        /// <summary>
        /// The records between the xPro.start and xPro.stop cells, each split at the tilde char.
        /// </summary>
        private static IEnumerable<string[]> SplitRecords(string answer)
        {
            int count = 0;
            // serverMessage_Split reports the number of cells through count, and only that many
            // are read.
            string[] cells = MyTcpClient.serverMessage_Split(answer, ref count);
            for (int i = 0; i < count; i++)
            {
                // Cells after the first one holding the stop marker are ignored, and empty cells
                // and the start cell yield nothing. Being an iterator, this runs only as the
                // caller's foreach consumes it.
                if (cells[i].Contains("xPro.stop"))
                    break;
                if (cells[i].Length > 0 && !cells[i].Contains("xPro.start"))
                    yield return cells[i].Split(FOR_ACM._TILDE_CHR);
            }
        }

        /// <summary>
        /// Adds an item under its parent, unless one with this id is held already.
        /// </summary>
        private void AddItem(string typeId, string id, string name, string parentId)
        {
            lock (_items)
            {
                // A repeated id of any type is ignored, so the first name and parent given for an
                // id win.
                if (_items.ContainsKey(id))
                    return;
                ConfigurationItem item = null;
                switch (typeId)
                {
                    case TypeId.Server:
                        // Adding a server replaces both the root item and _serverId.
                        item = ServerItem = new ServerItem(id, name);
                        _serverId = id;
                        break;
                    case TypeId.DoorController:
                        // The parent is looked up under the same lock. lock is re-entrant for the
                        // same thread, so the nested LookupItem does not block. An unknown parent
                        // id leaves the lookup null, and Children.Add then throws
                        // NullReferenceException.
                        ServerItem server = LookupItem<ServerItem>(parentId);
                        item = new DoorControllerItem(id, name, server);
                        server.Children.Add((DoorControllerItem)item);
                        break;
                    case TypeId.Door:
                        DoorControllerItem doorController = LookupItem<DoorControllerItem>(parentId);
                        item = new DoorItem(id, name, doorController);
                        doorController.Children.Add((DoorItem)item);
                        break;
                    case TypeId.AccessPoint:
                        DoorItem door = LookupItem<DoorItem>(parentId);
                        item = new AccessPointItem(id, name, door);
                        door.Children.Add((AccessPointItem)item);
                        break;
                }
                _items.Add(id, item);
            }
        }

        private ACConfiguration BuildConfiguration()
        {
            // Only doors carry commands. Servers and controllers have events and states, and
            // access points have only events.
            List<ACElementType> elementTypes = new List<ACElementType>
            {
                new ACElementType(TypeId.Server, StringResources.Type_Server, TypeDefinitions.ServerEventTypes, TypeDefinitions.ServerStateTypes, new ACCommandType[0]),
                new ACElementType(TypeId.DoorController, StringResources.Type_DoorController, TypeDefinitions.DoorControllerEventTypes, TypeDefinitions.DoorControllerStateTypes, new ACCommandType[0]),
                new ACElementType(TypeId.Door, StringResources.Type_Door, TypeDefinitions.DoorEventTypes, TypeDefinitions.DoorStateTypes, TypeDefinitions.DoorCommands),
                new ACElementType(TypeId.AccessPoint, StringResources.Type_AccessPoint, TypeDefinitions.AccessPointEventTypes, new ACStateType[0], new ACCommandType[0]),
            };
            // Elements are listed depth-first: the server, then each controller followed by its
            // doors, and each door followed by its readers. Every parent therefore precedes its
            // children.
            List<ACElement> elements = new List<ACElement> { new ACElement(ServerItem.Id, ServerItem.Name, TypeId.Server, ParentId.Empty) };
            foreach (DoorControllerItem doorController in DoorControllers)
            {
                elements.Add(new ACElement(doorController.Id, doorController.Name, TypeId.DoorController, ServerItem.Id));
                foreach (DoorItem door in doorController.Children)
                {
                    elements.Add(new ACElement(door.Id, door.Name, TypeId.Door, doorController.Id));
                    elements.AddRange(door.Children.Select(reader => new ACElement(reader.Id, reader.Name, TypeId.AccessPoint, door.Id)));
                }
            }
            return new ACConfiguration(elementTypes, elements);
        }
    }

}//End 'namespace DRAVAVEX.Managers'
