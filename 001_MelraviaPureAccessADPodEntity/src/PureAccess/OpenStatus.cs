/*
 * Base fields shared with OnClosedStatus: access point, door type, tenant.
 */
using System;

namespace Melravia.PureAccess.ADPod.Entity.PureAccess
{
    public class OpenStatus
    {
        public long AccessPointId { set; get; }
        public String DoorType { set; get; }
        public long TenantId { set; get; }
    }
}
