/*
 * Pairs a time zone string with an integer index into a list of system time zones, both set
 * together by the constructor.
 */
namespace Melravia.PureAccess.ADPod.Entity.Common
{
    public struct SystemTimeZoneWithIndex
    {
        public SystemTimeZoneWithIndex(string timezoneStr_Data, int systemTimeZone_Idx)
        {
            this.timezoneStr_Data = timezoneStr_Data;
            this.systemTimeZone_Idx = systemTimeZone_Idx;
        }
        public string timezoneStr_Data;
        public int systemTimeZone_Idx;
    }
}
