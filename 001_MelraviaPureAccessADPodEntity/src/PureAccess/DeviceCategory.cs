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
        UNKNOWN
    }
}
