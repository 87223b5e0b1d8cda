using System;

namespace Melravia.PureAccess.ADPod.Entity.PureAccess
{
    /// <summary>
    /// Connection change event; only the access point and its connected flag are mapped.
    /// </summary>
    public class OnConnectedStatus
    {
        public String Event { set; get; }
        public long TenantId { set; get; }

        public ResultWrapper Payload { set; get; }
        public class ResultWrapper
        {
            public Int64 AccesspointId { set; get; }
            /// <summary>
            /// Defaults to false when the payload leaves it out.
            /// </summary>
            public Boolean IsConnected { set; get; }
        }
        //Note: Many other params but only need these two to monitor connection.
    }
}
