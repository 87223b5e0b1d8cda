using System.Collections.Generic;
using VideoOS.Platform.AccessControl;
using VideoOS.Platform.AccessControl.Plugin;
using VideoOS.Platform.SDK.AccessControl;

using DRAVAVEX.Plugin;

namespace DRAVAVEX.Plugin
{
    /// <summary>
    /// Item class representing a door in the configuration.
    /// </summary>
    internal class DoorItem : ConfigurationItem<DoorControllerItem, AccessPointItem>
    {
        /// <summary>
        /// Get/set the mode of the door.
        /// </summary>
        internal DoorMode Mode { get; set;}

        /// <summary>
        /// Get/set the state of the door.
        /// </summary>
        internal DoorPhysicalState State { get; set; }

        /// <summary>
        /// Get/set the alarm state of the door.
        /// </summary>
        internal DoorAlarmState AlarmState { get; set; }

        /// <summary>
        /// When true, Status adds "DoorOpenTooLongWarn" to the reported states. The alarm state
        /// does not need to change for this. ResetStatus clears it.
        /// </summary>
        internal bool Warning { get; set; }

        /// <summary>
        /// Get the status for the item.
        /// </summary>
        internal override ACState Status
        {
            get
            {
                // Mode and physical state names always come first, so every status has at least
                // two entries. These names must equal the state type ids in
                // TypeDefinitions.DoorStateTypes.
                var states = new List<string> { GetDoorMode(Mode), GetDoorPhysicalState(State)};
                if (Warning)
                {
                    states.Add("DoorOpenTooLongWarn");
                }
                // A Normal alarm adds no entry, so a quiet door reports only its mode, its
                // physical state and an optional warning.
                if (AlarmState != DoorAlarmState.Normal)
                {
                    states.Add(GetDoorAlarmState(AlarmState));
                }

                // The icon depends only on mode and physical state. Warnings and alarms add listed
                // states but never change the icon.
                return new ACState(this.Id, states, GetDoorStateIconKey(Mode, State), null);
            }
        }


        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="id">The id of the door. Must be unique amongst all doors.</param>
        /// <param name="name">The name of door</param>
        internal DoorItem(string id, string name, DoorControllerItem parent) : base(id, name, parent)
        {
        }


        /// <summary>
        /// Set the door to a known state
        /// </summary>
        internal void ResetStatus()
        {
            // Unknown mode and state give the DoorUnknown icon until fresh values are set.
            this.Mode = DoorMode.Unknown;
            this.State = DoorPhysicalState.Unknown;
            this.AlarmState = DoorAlarmState.Normal;
            this.Warning = false;
        }



        /// <summary>
        /// Mode is consulted only when the door is known to be open or closed. Fault gives the
        /// error icon whatever the mode, and any other state gives unknown. Example: Locked and
        /// Open give DoorOpenLocked, while Unlocked and Fault give DoorError.
        /// </summary>
        private static string GetDoorStateIconKey(DoorMode mode, DoorPhysicalState state)
        {
            switch (state)
            {
                case DoorPhysicalState.Open:
                case DoorPhysicalState.Closed:
                    {
                        switch (mode)
                        {
                            case DoorMode.Lockedown:
                                return "InLockdown";
                            case DoorMode.Locked:
                                return state == DoorPhysicalState.Open
                                           ? ACBuiltInIconKeys.DoorOpenLocked
                                           : ACBuiltInIconKeys.DoorClosedLocked;
                            case DoorMode.Unlocked:
                                return state == DoorPhysicalState.Open
                                           ? ACBuiltInIconKeys.DoorOpenUnlocked
                                           : ACBuiltInIconKeys.DoorClosedUnlocked;
                            default:
                                return ACBuiltInIconKeys.DoorUnknown;
                        }
                    }
                case DoorPhysicalState.Fault:
                    return ACBuiltInIconKeys.DoorError;
                default:
                    return ACBuiltInIconKeys.DoorUnknown;
            }
        }


        /// <summary>
        /// Get name to present for DoorMode based on mode
        /// </summary>
        /// <param name="mode">DoorMode</param>
        /// <returns></returns>
        public static string GetDoorMode(DoorMode mode)
        {
            // The returned names are state type ids, not display text. Any mode other than the
            // three listed, including Unknown, becomes "DoorUnknown".
            switch (mode)
            {
                case DoorMode.Locked:
                    return "DoorLocked";
                case DoorMode.Unlocked:
                    return "DoorUnlocked";
                case DoorMode.Lockedown:
                    return "DoorLockdown";
            }
            return "DoorUnknown";
        }

        /// <summary>
        /// Get name to present for DoorPhysicalState based on state
        /// </summary>
        /// <param name="state">DoorPhysicalState</param>
        /// <returns></returns>
        private static string GetDoorPhysicalState(DoorPhysicalState state)
        {
            switch (state)
            {
                case DoorPhysicalState.Open:
                    return "DoorOpen";
                case DoorPhysicalState.Closed:
                    return "DoorClosed";
                case DoorPhysicalState.Fault:
                    return "Unknown";
            }
            return "Unknown";
        }


        /// <summary>
        /// Get name to present for DoorAlarmState based on state
        /// </summary>
        /// <param name="state">DoorAlarmState</param>
        /// <returns></returns>
        private static string GetDoorAlarmState(DoorAlarmState state)
        {
            switch (state)
            {
                case DoorAlarmState.DoorForcedOpen:
                    return "DoorForcedOpen";
                case DoorAlarmState.DoorOpenTooLong:
                    return "DoorOpenTooLong";
            }
            return string.Empty;
        }

    }
    /// <summary>
    /// Item class representing an access point in the configuration.
    /// </summary>
    internal class AccessPointItem: ConfigurationItem<DoorItem, object>
    {

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="id">The id of the access point.</param>
        /// <param name="name">The name of the access point</param>
        internal AccessPointItem(string id, string name, DoorItem parent)
            : base(id, name, parent)
        {
        }
    }
}
