/*
 * Sorts each DeviceType into a DeviceCategory so callers can treat groups of devices alike instead
 * of testing each model.
 */
using Melravia.PureAccess.ADPod.Entity.PureAccess;

namespace Melravia.PureAccess.ADPod.Entity.ExtensionMethods
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// RC_03 and IPBR_2, for example, both return LEGACY_MELRAVIA, which has the same value as
        /// DOOR. SCHLAGE_RC alone returns ENGAGE, and the NDE and LE variants return
        /// ENGAGE_WIRELESS.
        /// </summary>
        public static DeviceCategory GetDeviceCategory(this DeviceType deviceType)
        {
            switch (deviceType)
            {
                case DeviceType.RC_03:
                case DeviceType.RC_04:
                case DeviceType.IPBR_1:
                case DeviceType.IPBR_2:
                    return DeviceCategory.LEGACY_MELRAVIA;
                case DeviceType.SCHLAGE_RC:
                    return DeviceCategory.ENGAGE;
                case DeviceType.NDE:
                case DeviceType.LE:
                case DeviceType.NDE_B:
                case DeviceType.LE_BMB:
                case DeviceType.LE_MS:
                case DeviceType.LE_MD:
                case DeviceType.LE_BMD:
                case DeviceType.LE_BMS:
                case DeviceType.LE_B:
                    return DeviceCategory.ENGAGE_WIRELESS;
                // Any value not listed, such as an integer cast to DeviceType outside the declared
                // range, returns UNKNOWN.
                default:
                    return DeviceCategory.UNKNOWN;
            }
        }
    }
}
