/*
 * Wraps a list of access point ids to request statuses for.
 */
using System;
using System.Collections.Generic;

namespace Melravia.PureAccess.ADPod.Entity.PureAccess
{
    public class GetAccessPointStatusesRequest
    {
        public List<Int64> accessPointIds { set; get; }
    }
}
