/*
 * Holds the local settings for the directory and access-control connection, logging, the service's
 * input and output endpoints, and the window size and position. Apart from the two interval fields
 * and the two schedule times, every setting is a string, so callers parse numbers and flags
 * themselves.
 */
using System;

namespace Melravia.PureAccess.ADPod.Entity
{
    public class LocalConfigEntity
    {
        /// <summary>
        /// Public fields rather than properties, so reflection or serializers that only look at
        /// properties do not see them.
        /// </summary>
        public int PollInterval;
        public int SynchInterval;

        public String LogMaxBytes { set; get; }

        public String PAUsername { set; get; }
        public String PAPassword { set; get; }
        public String LockXSecondsAfterAdmit { set; get; }
        public String UrlStripPort { set; get; }
        public String BasicInFasterBool { set; get; }
        public String PAUrl { set; get; }
        public String PAUrl_Items { set; get; }

        public String ADUsername { set; get; }
        public String ADPassword { set; get; }
        public String ADDomain { set; get; }
        public String ADHostname { set; get; }
        public String ADIpAddress { set; get; }
        public String ADDeltaSearchToken { set; get; }

        public String InputPort { set; get; }
        public String InputUser { set; get; }
        public String InputPass { set; get; }
        public String InputImgPath { set; get; }

        public String OutputIP { set; get; }
        public String OutputPort { set; get; }

        public String SrvcLogDays { set; get; }
        public String LogToFile { set; get; }
        public String LogLevel { set; get; }
        public String LogTStamp { set; get; }
        public String WebsocketsUrl { set; get; }
        public String TenantId { set; get; }
        public String TimezoneFile { set; get; }
        public String UserId { set; get; }
        public String AppWidth { set; get; }
        public String AppHeight { set; get; }
        public String AppX { set; get; }
        public String AppY { set; get; }

        /// <summary>
        /// NextPollTime and NextFullSync are typed DateTimes, unlike the string settings, and
        /// default to DateTime.MinValue if they are never set.
        /// </summary>
        public DateTime NextPollTime { set; get; }
        public DateTime NextFullSync { set; get; }
    }
}
