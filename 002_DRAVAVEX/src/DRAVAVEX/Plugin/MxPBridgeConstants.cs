/*
 * Holds the missing-icon key and the door physical-state, mode and alarm enums. Each enum's first
 * member, Unknown or Normal, is its default value 0.
 */
namespace DRAVAVEX.Plugin
{
    internal static class IconKey
    {
        public const string Missing = "";
    }

    internal enum DoorPhysicalState
    {
        Unknown,
        Open,
        Closed,
        Fault
    }

    internal enum DoorMode
    {
        Unknown,
        Locked,
        Unlocked,
        Lockedown
    }

    internal enum DoorAlarmState
    {
        Normal,
        DoorForcedOpen,
        DoorOpenTooLong
    }

}
