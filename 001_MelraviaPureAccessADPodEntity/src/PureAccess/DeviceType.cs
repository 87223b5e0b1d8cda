/*
 * Device models numbered 0 to 13 in order, so reordering changes their stored numbers.
 */
namespace Melravia.PureAccess.ADPod.Entity.PureAccess
{
    public enum DeviceType
    {
        RC_03 = 0,
        RC_04,
        IPBR_1,
        IPBR_2,
        SCHLAGE_RC,
        NDE,
        LE,
        NDE_B,
        LE_BMB,
        LE_MS,
        LE_MD,
        LE_BMD,
        LE_BMS,
        LE_B
    }
}
