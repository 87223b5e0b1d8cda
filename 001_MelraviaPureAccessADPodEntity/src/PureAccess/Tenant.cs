/*
 * Pairs a tenant's name with its numeric id.
 */
using System;

namespace Melravia.PureAccess.ADPod.Entity.PureAccess
{
    public class Tenant
    {
        public String Name { set; get; }
        public long Id { set; get; }
    }
}
