namespace Melravia.PureAccess.ADPod.Entity.PureAccess
{
    /// <summary>
    /// Result of GetDeviceCategory; UNKNOWN covers unmapped types.
    /// </summary>
    public enum DeviceCategory
    {
        LEGACY_MELRAVIA,
        ENGAGE_WIRELESS,
        ENGAGE,
        UNKNOWN,
        // The access-point list keeps DOOR and VIDEO: the legacy controllers are the doors, and
        // no DeviceType maps to VIDEO.
        DOOR = LEGACY_MELRAVIA,
        VIDEO = UNKNOWN + 1
    }
}
