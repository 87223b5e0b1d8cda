/*
 * Models an activity event message: an event name and tenant id, with the activity details in
 * Payload. Its field names differ in spelling from Activity (AccesspointId, TimezoneString), so
 * moving data between them needs explicit mapping.
 */
using System;

namespace Melravia.PureAccess.ADPod.Entity.PureAccess
{
    public class OnActivity
    {
        public String Event { set; get; }
        public long TenantId { set; get; }

        public ResultWrapper Payload { set; get; }
        public class ResultWrapper
        {
            public Int64 AccesspointId { set; get; }
            public String CredentialLabel { set; get; }
            /// <summary>
            /// IsBadge, CredentialValid and Id are nullable, so null means the value was absent,
            /// which a plain Boolean would turn into false or zero.
            /// </summary>
            public Boolean? IsBadge { set; get; }
            public DateTime Utime { set; get; }
            public String DisplayName { set; get; }
            public Boolean? CredentialValid { set; get; }
            public String EventType { set; get; }
            public Int64 UserId { set; get; }
            public String AccesspointName { set; get; }
            public String CredentialValue { set; get; }
            public Int64 TenantId { set; get; }
            public DateTime Ctime { set; get; }
            public Int64? Id { set; get; }
            public DateTime Time { set; get; }
            public String BadgeResult { set; get; }
            public String TimezoneString { set; get; }
            /// <summary>
            /// ProfileId is typed Object, so any JSON value can land here and callers must check
            /// its runtime type.
            /// </summary>
            public Object ProfileId { set; get; }
        }
    }
}
