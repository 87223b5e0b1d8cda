/*
 * Holds a time zone's standard name and time difference, both stored as strings, plus a Used flag.
 */
using System;

namespace Melravia.PureAccess.ADPod.Entity.Common
{
    public class PanrServTimeZone
    {
        /// <summary>
        /// Only Used can change after construction; the name and difference are readonly.
        /// </summary>
        public Boolean Used;
        public readonly String TzInfoStandardName;
        public readonly String TzInfoTimeDiff;

        public PanrServTimeZone(Boolean used, String tzInfoStandardName, String tzInfoTimeDiff)
        {
            Used = used;
            TzInfoStandardName = tzInfoStandardName;
            TzInfoTimeDiff = tzInfoTimeDiff;
        }
    }
}
