/*
 * Builds the catalog of command, event and state types the plugin declares for servers, door
 * controllers, doors and access points. Each property getter builds a new collection on every
 * read, pairing an internal type id with a localized display name from StringResources, an icon
 * key, properties and categories. The door and access point event arrays get their display names
 * from the four lookup methods at the end, which map a state string to a resource string and
 * otherwise return the input unchanged. The door state ids match the strings DoorItem.Status puts
 * in its ACState, so renaming one side means renaming the other.
 */
using System.Collections.Generic;
using VideoOS.Platform.AccessControl;
using VideoOS.Platform.AccessControl.Elements;
using VideoOS.Platform.AccessControl.Plugin;

using VideoOS.Platform.AccessControl.TypeCategories;

using DRAVAVEX.Plugin;
using DRAVAVEX.Resources;
// ReSharper disable InconsistentNaming
namespace DRAVAVEX.Plugin
{
    /// <summary>
    /// Description of the types supported by the plugin
    /// </summary>
    internal class TypeDefinitions
    {
        /// <summary>
        /// These are const fields because GetDoorModeStateName uses them as switch case labels, and
        /// case labels must be compile-time constants.
        /// </summary>
        public const string _Unlocked = "Unlocked";
        /// <summary>
        /// One value serves two roles: it is the Admit command id in DoorCommands and the mode key
        /// that GetDoorModeStateName resolves to StringResources.Event_Admit.
        /// </summary>
        public const string _Admit = "Admit";

        /// <summary>
        /// Commands supported for Doors
        /// </summary>
        internal static ACCommandType[] DoorCommands
        {
            // A new array and new ACCommandType objects are created on each read, so separate
            // callers never share one array instance.
            get
            {
                // Lock and Unlock get Categories.Empty; the other five commands share this one
                // array, which tags them with the built-in GrantAccess and AccessRequest
                // categories.
                var basecat = new[] { ACBuiltInCommandTypeCategories.GrantAccess, ACBuiltInCommandTypeCategories.AccessRequest };

                // The command ids are the literal first arguments, spaces included (for example
                // "Lockdown this door"). The final argument runs from 1 to 7 in list order.
                return new[]
                       {
                           new ACCommandType("Lock", StringResources.Command_Lock, ACBuiltInIconKeys.Command,
                                             Properties.Empty, Categories.Empty, 1),
                           new ACCommandType("Unlock", StringResources.Command_Unlock, ACBuiltInIconKeys.Command,
                                             Properties.Empty, Categories.Empty, 2),
                           new ACCommandType(_Admit, StringResources.Command_Admit, ACBuiltInIconKeys.Command,
                                             Properties.Empty, basecat, 3),
                           new ACCommandType("RefreshStatus", StringResources.Command_RefreshStatus,
                                             ACBuiltInIconKeys.Command, Properties.Empty, basecat, 4),
                           new ACCommandType("Available Command 1", StringResources.Command_NewCommand1,
                                             ACBuiltInIconKeys.Command, Properties.Empty, basecat, 5),
                           new ACCommandType("Available Command 2", StringResources.Command_NewCommand2,
                                             ACBuiltInIconKeys.Command, Properties.Empty, basecat, 6),
                           new ACCommandType("Lockdown this door", StringResources.Command_LockdownThisDoor,
                                             ACBuiltInIconKeys.Command, Properties.Empty, basecat, 7)
                };
            }
        }

        /// <summary>
        /// Event types supported for Servers
        /// </summary>
        internal static IEnumerable<ACEventType> ServerEventTypes
        {
            // Two server-level events are declared, each with an empty icon string and no
            // properties or categories.
            get
            {
                // A List is built, but callers see only IEnumerable<ACEventType>.
                return new List<ACEventType>
                       {
                           new ACEventType("SystemConnected", StringResources.Event_ServerConnected, "", Properties.Empty,
                                            Categories.Empty),
                           new ACEventType("SystemDisconnected", StringResources.Event_ServerDisconnected, "",
                                            Properties.Empty, Categories.Empty)
                    };
            }
        }

        /// <summary>
        /// Event types supported for Controllers
        /// </summary>
        internal static IEnumerable<ACEventType> DoorControllerEventTypes
        {
            // The controller connection events mirror the server events: an empty icon, no
            // properties and no categories.
            get
            {
                return new List<ACEventType>
                       {
                           new ACEventType("ControllerConnectionLost", StringResources.Event_ControllerConnectionLost, "",
                                            Properties.Empty, Categories.Empty),
                           new ACEventType("ControllerConnectionEstablished",
                                            StringResources.Event_ControllerConnectionEstablished, "", Properties.Empty,
                                            Categories.Empty)
                    };
            }
        }

        /// <summary>
        /// Event types supported for Doors
        /// </summary>
        internal static ACEventType[] DoorEventTypes
        {
            // Each id has the form "Door.State.<group>:<value>", and the text after the colon is
            // passed to the lookup for that group. For example, "Door.State.DoorMode:Admit" calls
            // GetDoorModeStateName("Admit"), which matches _Admit and returns Event_Admit.
            get
            {
                return new []
                {
                    new ACEventType("Door.State.DoorAlarm:DoorForcedOpen",
                        GetDoorAlarmStateName("DoorForcedOpen"), "",
                        Properties.Empty, Categories.Empty),
                    new ACEventType("Door.State.DoorAlarm:DoorOpenTooLong",
                        GetDoorAlarmStateName("DoorOpenTooLong"), "",
                        Properties.Empty, Categories.Empty),
                    new ACEventType("Door.State.DoorAlarm:Normal",
                        GetDoorAlarmStateName("Normal"), "",
                        Properties.Empty, Categories.Empty),
                    new ACEventType("Door.State.DoorPhysicalState:Closed",
                        GetDoorPhysicalStateName("Closed"), "",
                        Properties.Empty, Categories.Empty),
                    new ACEventType("Door.State.DoorPhysicalState:Open",
                        GetDoorPhysicalStateName("Open"), "",
                        Properties.Empty, Categories.Empty),
                    new ACEventType("Door.State.DoorPhysicalState:Unknown",
                        GetDoorPhysicalStateName("Unknown"), "",
                        Properties.Empty, Categories.Empty),
                    new ACEventType("Door.State.DoorMode:Locked",
                        GetDoorModeStateName("Locked"), "",
                        Properties.Empty, Categories.Empty),
                    new ACEventType("Door.State.DoorMode:Unlocked",
                        GetDoorModeStateName("Unlocked"), "",
                        Properties.Empty, Categories.Empty),
                    new ACEventType("Door.State.DoorMode:Admit",
                        GetDoorModeStateName("Admit"), "",
                        Properties.Empty, Categories.Empty),
                };
            }
        }

        /// <summary>
        /// Event types supported for Access Points
        /// </summary>
        internal static ACEventType[] AccessPointEventTypes
        {
            // The two enabled-state events take their names from GetAccessPointEnabledState("0")
            // and ("1"). The granted, denied and Door.Admit events carry built-in
            // credential-holder categories. CredentialNotFound is the only event here that
            // declares properties: CardNr and Card, both with empty default values.
            get
            {
                return new[]
                {
                    new ACEventType("AccessPoint.State.Enabled:0",
                        GetAccessPointEnabledState("0"), "",
                        Properties.Empty, Categories.Empty),
                    new ACEventType("AccessPoint.State.Enabled:1",
                        GetAccessPointEnabledState("1"), "",
                        Properties.Empty, Categories.Empty),
                    new ACEventType("AccessControl.Denied.Credential",
                        StringResources.Event_AccessControlAccessDeniedCredential, "",
                        Properties.Empty, new[] { ACBuiltInEventTypeCategories.CredentialHolderAccessDenied }),
                    new ACEventType("AccessControl.Denied.CredentialNotFound",
                        StringResources.Event_AccessControlAccessDeniedCredentialNotFound, "",
                        new ACProperty[] { new ACProperty(StringResources.Property_CardNr, string.Empty), new ACProperty(StringResources.Property_Card, string.Empty) }, Categories.Empty),
                    new ACEventType("AccessControl.AccessGranted.Credential",
                        StringResources.Event_AccessControlAccessGrantedCredential, "",
                        Properties.Empty, new[] { ACBuiltInEventTypeCategories.CredentialHolderAccessGranted }),
                    new ACEventType("Door.Admit",
                        StringResources.Event_Admit, "",
                        Properties.Empty, new[] { ACBuiltInEventTypeCategories.CredentialHolderAccessGranted }),
                };
            }
        }

        /// <summary>
        /// Status values supported for Servers
        /// </summary>
        internal static ACStateType[] ServerStateTypes
        {
            // Each server state is tied to a built-in connection category and a connected or
            // disconnected icon key.
            get
            {
                return new []
                       {
                           new ACStateType("ServerConnected", StringResources.State_ServerConnected, ACBuiltInIconKeys.ServerConnected, Properties.Empty, new[] {ACBuiltInStateTypeCategories.ServerStatusConnectionConnected} ),
                           new ACStateType("ServerConnectionFailed", StringResources.State_ServerNotConnected, ACBuiltInIconKeys.ServerDisconnected, Properties.Empty, new[] {ACBuiltInStateTypeCategories.ServerStatusConnectionNotConnected} )
                };
            }
        }


        /// <summary>
        /// Status values supported for Controllers
        /// </summary>
        internal static ACStateType[] DoorControllerStateTypes
        {
            // The controller states have icons but carry no categories.
            get
            {
                return new[]
                       {
                           new ACStateType("DoorControllerConnected", StringResources.State_DoorControllerConnected, ACBuiltInIconKeys.ControllerConnected, Properties.Empty, Categories.Empty), 
                           new ACStateType("DoorControllerConnectionFailed", StringResources.State_DoorControllerNotConnected, ACBuiltInIconKeys.ControllerDisconnected, Properties.Empty, Categories.Empty) 
                };
            }
        }


        /// <summary>
        /// Status values supported for Doors
        /// </summary>
        internal static ACStateType[] DoorStateTypes
        {
            // These ids are the strings DoorItem.Status emits. GetDoorMode gives "DoorLocked" and
            // "DoorUnlocked", GetDoorPhysicalState gives "DoorOpen" and "DoorClosed",
            // GetDoorAlarmState gives "DoorForcedOpen" and "DoorOpenTooLong", and a set Warning
            // flag adds "DoorOpenTooLongWarn".
            get
            {
                // "DoorOpenTooLongWarn" reuses the open-too-long display string and the DoorError
                // icon, so only its id tells it apart from "DoorOpenTooLong". The two alarm states
                // carry no category, while the open, closed, locked and unlocked states each map
                // to a built-in door category.
                return new[]
                       {
                           new ACStateType("DoorOpen", StringResources.State_DoorPhysicalStateOpen, ACBuiltInIconKeys.DoorOpen, Properties.Empty, new[] { ACBuiltInStateTypeCategories.DoorStateOpen }),
                           new ACStateType("DoorClosed", StringResources.State_DoorPhysicalStateClosed, ACBuiltInIconKeys.DoorClosed, Properties.Empty, new[] { ACBuiltInStateTypeCategories.DoorStateClosed }), 
                           new ACStateType("DoorLocked", StringResources.State_DoorModeLocked, ACBuiltInIconKeys.DoorClosedLocked, Properties.Empty, new[] { ACBuiltInStateTypeCategories.DoorStateLocked }),
                           new ACStateType("DoorUnlocked", StringResources.State_DoorModeUnlocked, ACBuiltInIconKeys.DoorClosedUnlocked, Properties.Empty, new[] { ACBuiltInStateTypeCategories.DoorStateUnlocked }), 
                           new ACStateType("DoorForcedOpen", StringResources.State_DoorAlarmStateForcedOpen, ACBuiltInIconKeys.DoorError, Properties.Empty, Categories.Empty), 
                           new ACStateType("DoorOpenTooLong", StringResources.State_DoorAlarmStateOpenTooLong, ACBuiltInIconKeys.DoorError, Properties.Empty, Categories.Empty),
                           new ACStateType("DoorOpenTooLongWarn", StringResources.State_DoorAlarmStateOpenTooLong, ACBuiltInIconKeys.DoorError, Properties.Empty, Categories.Empty)
                };
            }
        }

        /// <summary>
        /// Maps the alarm part of a door event id to a localized name. The three known keys are
        /// "DoorForcedOpen", "DoorOpenTooLong" and "Normal", and matching is exact and
        /// case-sensitive.
        /// </summary>
        internal static string GetDoorAlarmStateName(string state)
        {
            switch (state)
            {
                case "DoorForcedOpen":
                    return StringResources.Event_DoorAlarmForcedOpen;
                case "DoorOpenTooLong":
                    return StringResources.Event_DoorAlarmDoorOpenTooLong;
                case "Normal":
                    return StringResources.Event_DoorAlarmNormal;
            }
            // An unmatched key falls through and is returned as its own display name, so
            // "Tampered" yields "Tampered". A null key yields an empty string, so callers never
            // receive null.
            return state ?? string.Empty;
        }
        /// <summary>
        /// Maps "Closed", "Open" and "Unknown" to localized names, with the same fallback as the
        /// alarm lookup.
        /// </summary>
        internal static string GetDoorPhysicalStateName(string state)
        {
            switch (state)
            {
                case "Closed":
                    return StringResources.Event_DoorStateClosed;
                case "Open":
                    return StringResources.Event_DoorStateOpen;
                case "Unknown":
                    return StringResources.Event_DoorStateUnknown;
            }
            // Same fallback: unknown text is returned unchanged and null becomes empty.
            return state ?? string.Empty;
        }
        /// <summary>
        /// Maps "Locked", "Lockdown", "Unlocked" and "Admit" to localized names. The last two are
        /// matched through the class constants, so changing a constant also changes which key this
        /// method accepts.
        /// </summary>
        internal static string GetDoorModeStateName(string state)
        {
            switch (state)
            {
                case "Locked":
                    return StringResources.Event_DoorModeLocked;
                case "Lockdown":
                    return StringResources.Event_DoorModeLockdown;
                // A const used as a case label matches exactly as the literal "Unlocked" would.
                case TypeDefinitions._Unlocked:
                    return StringResources.Event_DoorModeUnlocked;
                case TypeDefinitions._Admit:
                    return StringResources.Event_Admit;
            }
            // Any other mode string, such as "Lockedown", falls through and is returned as
            // written.
            return state ?? string.Empty;
        }
        /// <summary>
        /// Turns the enabled flag from an access point event id into a name: "0" gives the disabled
        /// text and "1" the enabled text.
        /// </summary>
        internal static string GetAccessPointEnabledState(string state)
        {
            switch (state)
            {
                case "0":
                    return StringResources.Event_AccessPointDisabled;
                case "1":
                    return StringResources.Event_AccessPointEnabled;
            }
            // Any other value, for example "2", is returned unchanged, and null becomes an empty
            // string.
            return state ?? string.Empty;
        }
    }
}
