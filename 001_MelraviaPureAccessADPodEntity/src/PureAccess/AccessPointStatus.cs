using System;

namespace Melravia.PureAccess.ADPod.Entity.PureAccess
{
    /// <summary>
    /// The parts of the data retrieved about an access point's door state & connection.
    /// </summary>
    public class AccessPointStatus
    {
        /// <summary>
        /// Status of one access point, keyed by AccessPointId.
        /// </summary>
        public long AccessPointId { set; get; }
        public String State { set; get; }// Active, Invalid, Constraint, Offline, Inactive.
        public String LockStatus { set; get; }// Locked, PartiallyUnlocked, LockedTemporarily_OpenThrough, LockedTemporarily_NoOpenThrough.
        public String OpenStatus { set; get; }// Opened, Closed.
        /// <summary>
        /// DateTime defaults to DateTime.MinValue if the status carries no time.
        /// </summary>
        public DateTime LastOpenStatusTime { set; get; }
        public Boolean IsConnected { set; get; }
        public DateTime LastConnectedTime { set; get; }

        public DateTime CreatedTime { set; get; }
        public DateTime UpdatedTime { set; get; }
    }
}
