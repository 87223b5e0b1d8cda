/*
 * Extends OpenStatus, inheriting its AccessPointId, DoorType and TenantId, and adds a Payload that
 * carries the open status string.
 */
using System;

namespace Melravia.PureAccess.ADPod.Entity.PureAccess
{
    public class OnClosedStatus : OpenStatus
    {
        public ResultWrapper Payload { set; get; }

        public class ResultWrapper
        {
            public Int64 AccesspointId { set; get; }
            public String OpenStatus { set; get; }
        }
    }
}
