/*
 * Describes an alert on an access point, with State and Type each held as a name and value pair.
 */
using System;

namespace Melravia.PureAccess.ADPod.Entity.PureAccess
{
    public class Alert
    {
        public long AccessPointId { set; get; }
        public String Note { set; get; }
        public long ClearedBy { set; get; }
        public long AcknowledgedBy { set; get; }
        public long Id    { set; get; }

        public State State { set; get; }
        /// <summary>
        /// Inside this namespace, Type refers to the class below, not System.Type.
        /// </summary>
        public Type Type { set; get; }
        public long TenantId { set; get; }
        public DateTime CTime { set; get; }
    }
    public class State
    {
        public String Name { set; get; }
        public String Value { set; get; }
    }
    public class Type
    {
        public String Name { set; get; }
        public String Value { set; get; }
    }
}
