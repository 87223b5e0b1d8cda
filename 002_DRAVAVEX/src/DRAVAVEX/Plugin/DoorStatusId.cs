/*
 * Status id strings for a door's physical state, mode, alarm and warning states, and lockdown.
 * Note that PhysicalStateUnknown holds "Unknown" while ModeUnknown holds "DoorUnknown", so the two
 * unknown states stay distinct strings.
 */
namespace DRAVAVEX.Plugin
{
    internal static class DoorStatusId
    {
        internal const string PhysicalStateOpen = "DoorOpen";
        internal const string PhysicalStateClosed = "DoorClosed";
        internal const string PhysicalStateUnknown = "Unknown";
        internal const string ModeLocked = "DoorLocked";
        internal const string ModeUnlocked = "DoorUnlocked";
        internal const string ModeUnknown = "DoorUnknown";
        internal const string ModeLockdown = "DoorLockdown";
        internal const string AlarmStateForcedOpen = "DoorForcedOpen";
        internal const string AlarmStateOpenTooLong = "DoorOpenTooLong";
        internal const string WarningStateOpenTooLong = "DoorOpenTooLongWarn";
        internal const string InLockdown = "InLockdown";
    }
}
