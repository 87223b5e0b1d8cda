// Stand-in for the VMS SDK (namespaces VideoOS.Platform.AccessControl.Plugin and
// .AccessControl.TypeCategories), which can't be had here: the base classes and types of an
// access-control plug-in. The Fire... helpers raise plain C# events (StatesChanged,
// EventsOccurred, CredentialHoldersChanged) for whoever hosts the plug-in; ACUtil.Log appends a
// line to VideoOS.Platform.AccessControl.log beside the program.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace VideoOS.Platform.AccessControl.Plugin
{
    public abstract class ACPluginDefinition
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public abstract string Manufacturer { get; }
        public abstract string VersionString { get; }
        public abstract List<ACPlugin> ACPlugins { get; }
        public abstract void Init();
        public abstract void Close();
    }

    public abstract class ACPlugin
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public abstract Version Version { get; }
        public abstract string VersionText { get; }
        public abstract Image Icon { get; }
        public abstract void Init();
        public abstract void Close();
        public abstract IEnumerable<ACIconInfo> GetIcons();
        public abstract IEnumerable<ACCategoryInfo> GetCategories();
        public abstract IEnumerable<ACPropertyDefinition> GetPropertyDefinitions();
        public abstract ACPropertyValidationResult ValidateProperties(IEnumerable<ACProperty> properties);
        public abstract ACSystem GenerateAccessControlSystem();
    }

    public abstract class ACSystem
    {
        public abstract ACConnectionManager ConnectionManager { get; }
        public abstract ACConfigurationManager ConfigurationManager { get; }
        public abstract ACCredentialHolderManager CredentialHolderManager { get; }
        public abstract ACCommandManager CommandManager { get; }
        public abstract ACStateManager StateManager { get; }
        public abstract ACEventManager EventManager { get; }
        public abstract IEnumerable<ACExternalCommand> ExternalCommands { get; }
        public abstract void Init(ACConfiguration configuration);
        public abstract void Close();
        public abstract void SetProperties(IEnumerable<ACProperty> properties);
    }

    public class ACConfiguration
    {
        public ACConfiguration(IEnumerable<ACElementType> elementTypes, IEnumerable<ACElement> elements)
        {
            ElementTypes = elementTypes.ToList();
            Elements = elements.ToList();
        }

        public IEnumerable<ACElementType> ElementTypes { get; }
        public IEnumerable<ACElement> Elements { get; }
    }

    public class ACElementType
    {
        private readonly string _text;

        public ACElementType(string id, string name, IEnumerable<ACEventType> eventTypes, IEnumerable<ACStateType> stateTypes, IEnumerable<ACCommandType> commandTypes)
        {
            _text = id + " (" + name + "): events [" + string.Join(", ", eventTypes) + "] states [" + string.Join(", ", stateTypes)
                + "] commands [" + string.Join(", ", commandTypes) + "]";
        }

        public override string ToString() { return _text; }
    }

    public class ACElement
    {
        public ACElement(string id, string name, string elementTypeId, string parentId)
        {
            Id = id; Name = name; ElementTypeId = elementTypeId; ParentId = parentId;
        }

        public string Id { get; }
        public string Name { get; }
        public string ElementTypeId { get; }
        public string ParentId { get; }

        public override string ToString() { return ElementTypeId + " " + Id + " (" + Name + ")" + (string.IsNullOrEmpty(ParentId) ? "" : " in " + ParentId); }
    }

    public abstract class ACConfigurationManager
    {
        /// <summary>What the host calls to take the plug-in's configuration.</summary>
        public abstract ACConfiguration FetchConfiguration();
    }

    public abstract class ACConnectionManager
    {
        public abstract void Connect();
        public abstract void Disconnect();
    }

    public abstract class ACCommandManager
    {
        public abstract ACCommandResult ExecuteCommand(string operationableInstanceId, string commandTypeId);
        public abstract ACCommandResult ExecuteCommand(string operationableInstanceId, string commandTypeId, string username, string password);
    }

    public abstract class ACStateManager
    {
        public event Action<IEnumerable<ACState>> StatesChanged;

        public abstract IEnumerable<ACState> GetStates(IEnumerable<string> operationableInstanceIds);

        protected void FireStatesChanged(IEnumerable<ACState> states)
        {
            StatesChanged?.Invoke(states);
        }
    }

    public abstract class ACEventManager
    {
        public event Action<IEnumerable<ACEvent>> EventsOccurred;

        protected void FireEventsOccurred(IEnumerable<ACEvent> events)
        {
            EventsOccurred?.Invoke(events);
        }
    }

    public abstract class ACCredentialHolderManager
    {
        public event Action<IEnumerable<ACCredentialHolder>> CredentialHoldersChanged;

        public abstract bool CredentialHolderImageOverrideEnabled { get; }
        public abstract bool CredentialHolderSearchSupported { get; }
        public abstract ACCredentialHolder GetCredentialHolder(string credentialHolderId);
        public abstract ACCredentialHolderSearchResults SearchCredentialHolders(string searchString, int searchLimit);

        protected void FireCredentialHoldersChanged(IEnumerable<ACCredentialHolder> credentialHolders)
        {
            CredentialHoldersChanged?.Invoke(credentialHolders);
        }
    }

    public class ACCommandResult
    {
        private readonly bool _success;
        private readonly string _errorMessage;

        public ACCommandResult(bool success) { _success = success; }
        public ACCommandResult(bool success, string errorMessage) { _success = success; _errorMessage = errorMessage; }

        public override string ToString() { return _success ? "success" : "failed" + (_errorMessage == null ? "" : ": " + _errorMessage); }
    }

    public class ACProperty
    {
        public ACProperty(string key, string value) { Key = key; Value = value; }
        public string Key { get; }
        public string Value { get; }
        public override string ToString() { return Key + "=" + Value; }
    }

    public class ACPropertyDefinition
    {
        private readonly string _defaultValue;

        public ACPropertyDefinition(string key, string displayName, string defaultValue, int displayOrder, bool isSensitive, string toolTip, string valueType, List<ACProperty> possibleValues)
        {
            Key = key; DisplayName = displayName; _defaultValue = defaultValue;
        }

        public string Key { get; }
        public string DisplayName { get; }
        public override string ToString() { return Key + "=" + _defaultValue; }
    }

    public class ACPropertyValidationResult
    {
        private readonly string _key;
        private readonly string _message;

        public ACPropertyValidationResult() { }
        public ACPropertyValidationResult(string key, string message) { _key = key; _message = message; }

        public override string ToString() { return _key == null ? "valid" : _key + ": " + _message; }
    }

    public class ACCategoryInfo
    {
    }

    public class ACIconInfo
    {
        private readonly string _key;
        private readonly Image _image;

        public ACIconInfo(string key, Icon icon) { _key = key; _image = icon.ToBitmap(); }
        public ACIconInfo(string key, Image image) { _key = key; _image = image; }

        public override string ToString() { return _key + " (" + _image.Width + "x" + _image.Height + ")"; }
    }

    public class ACCommandType
    {
        private readonly string _id;

        public ACCommandType(string id, string name, string iconKey, IEnumerable<ACProperty> properties, IEnumerable<string> categories, int displayOrder) { _id = id; }

        public override string ToString() { return _id; }
    }

    public class ACEventType
    {
        private readonly string _id;

        public ACEventType(string id, string name, string iconKey, IEnumerable<ACProperty> properties, IEnumerable<string> categories) { _id = id; }

        public override string ToString() { return _id; }
    }

    public class ACStateType
    {
        private readonly string _id;

        public ACStateType(string id, string name, string iconKey, IEnumerable<ACProperty> properties, IEnumerable<string> categories) { _id = id; }

        public override string ToString() { return _id; }
    }

    public class ACState
    {
        private readonly string _id;
        private readonly string _iconKey;
        private readonly List<ACProperty> _properties;

        public ACState(string operationableInstanceId, IEnumerable<string> stateTypeIds, string iconKey)
            : this(operationableInstanceId, stateTypeIds, iconKey, null) { }

        public ACState(string operationableInstanceId, IEnumerable<string> stateTypeIds, string iconKey, IEnumerable<ACProperty> properties)
        {
            _id = operationableInstanceId;
            StateTypeIds = stateTypeIds.ToList();
            _iconKey = iconKey;
            _properties = properties?.ToList() ?? new List<ACProperty>();
        }

        public IEnumerable<string> StateTypeIds { get; }

        public override string ToString()
        {
            return _id + ": " + string.Join(", ", StateTypeIds) + " [" + _iconKey + "]" + (_properties.Count == 0 ? "" : " " + string.Join(", ", _properties));
        }
    }

    public class ACEvent
    {
        private readonly string _text;

        public ACEvent(string id, string eventTypeId, string sourceId, DateTime timestamp, string message, string reason,
            IEnumerable<string> sourceNames, IEnumerable<string> relatedObjectNames, IEnumerable<ACProperty> properties)
        {
            _text = timestamp.ToString("yyyy-MM-dd HH:mm:ss") + " " + eventTypeId + " from " + sourceId + ": " + message + " (" + reason + ")"
                + " sources [" + string.Join(", ", sourceNames ?? new string[0]) + "]"
                + " related [" + string.Join(", ", relatedObjectNames ?? new string[0]) + "]"
                + (properties == null ? "" : " " + string.Join(", ", properties));
        }

        public override string ToString() { return _text; }
    }

    public class ACCredentialHolder
    {
        private readonly List<ACProperty> _properties;

        public ACCredentialHolder(string id, string name, List<string> roles, Image picture, List<ACProperty> properties)
        {
            Id = id; Name = name; CredentialHolderRoles = roles; _properties = properties?.ToList();
        }

        public string Id { get; }
        public string Name { get; }
        public IEnumerable<string> CredentialHolderRoles { get; }

        public override string ToString()
        {
            return Id + ": " + Name + " [" + string.Join(", ", CredentialHolderRoles ?? new string[0]) + "]" + (_properties == null ? "" : " " + string.Join(", ", _properties));
        }
    }

    public class ACCredentialHolderSearchResult
    {
        private readonly string _text;

        public ACCredentialHolderSearchResult(string id, string name, IEnumerable<string> roles) { _text = id + ": " + name; }

        public override string ToString() { return _text; }
    }

    public class ACCredentialHolderSearchResults
    {
        private readonly ACCredentialHolderSearchResult[] _results;
        private readonly bool _moreAvailable;

        public ACCredentialHolderSearchResults(ACCredentialHolderSearchResult[] results, bool moreAvailable) { _results = results; _moreAvailable = moreAvailable; }

        public override string ToString() { return string.Join("; ", (IEnumerable<ACCredentialHolderSearchResult>)_results) + (_moreAvailable ? "; ..." : ""); }
    }

    public enum ACExternalCommandTypes { OpenUrlInExternalBrowser }

    public class ACExternalCommand
    {
        private readonly string _text;

        public ACExternalCommand(string name, string url, ACExternalCommandTypes type, int displayOrder) { _text = name + ": " + url; }

        public override string ToString() { return _text; }
    }

    public static class ACUtil
    {
        private static readonly object _lock = new object();

        public static void Log(bool isError, string source, string message)
        {
            lock (_lock)
            {
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VideoOS.Platform.AccessControl.log"),
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "\t" + (isError ? "ERROR" : "INFO") + "\t" + source + "\t" + message + Environment.NewLine);
            }
        }
    }

    public static class ACBuiltInIconKeys
    {
        public const string Command = "Command";
        public const string ServerConnected = "ServerConnected";
        public const string ServerDisconnected = "ServerDisconnected";
        public const string ControllerConnected = "ControllerConnected";
        public const string ControllerDisconnected = "ControllerDisconnected";
        public const string ControllerUnknown = "ControllerUnknown";
        public const string DoorOpen = "DoorOpen";
        public const string DoorClosed = "DoorClosed";
        public const string DoorOpenLocked = "DoorOpenLocked";
        public const string DoorOpenUnlocked = "DoorOpenUnlocked";
        public const string DoorClosedLocked = "DoorClosedLocked";
        public const string DoorClosedUnlocked = "DoorClosedUnlocked";
        public const string DoorError = "DoorError";
        public const string DoorUnknown = "DoorUnknown";
    }

    public static class TypeCategories
    {
        public static class ACBuiltInStateProperties
        {
            public const string ServerStatusConnectionMessage = "ServerStatusConnectionMessage";
        }
    }
}

namespace VideoOS.Platform.AccessControl.TypeCategories
{
    public static class ACBuiltInCommandTypeCategories
    {
        public const string GrantAccess = "GrantAccess";
        public const string AccessRequest = "AccessRequest";
    }

    public static class ACBuiltInEventTypeCategories
    {
        public const string CredentialHolderAccessGranted = "CredentialHolderAccessGranted";
        public const string CredentialHolderAccessDenied = "CredentialHolderAccessDenied";
    }

    public static class ACBuiltInStateTypeCategories
    {
        public const string DoorStateOpen = "DoorStateOpen";
        public const string DoorStateClosed = "DoorStateClosed";
        public const string DoorStateLocked = "DoorStateLocked";
        public const string DoorStateUnlocked = "DoorStateUnlocked";
        public const string ServerStatusConnectionConnected = "ServerStatusConnectionConnected";
        public const string ServerStatusConnectionNotConnected = "ServerStatusConnectionNotConnected";
    }
}
