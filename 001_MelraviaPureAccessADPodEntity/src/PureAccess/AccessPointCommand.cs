/*
 * Pairs an access point id with a command string.
 */
using System;

namespace Melravia.PureAccess.ADPod.Entity.PureAccess
{
    public class AccessPointCommand
    {
        public long id { set; get; }
        public String command { set; get; }
    }
}
