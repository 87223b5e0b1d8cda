using System;

namespace Melravia.PureAccess.ADPod.Entity.PureAccess
{
    /// <summary>
    /// A card holder of the tenant as the REST calls return it; UserImage is the base64 photo,
    /// filled only when images are asked for.
    /// </summary>
    public class User
    {
        public long Id { set; get; }
        public String FirstName { set; get; }
        public String LastName { set; get; }
        public String MiddleInitial { set; get; }
        public String UserImage { set; get; }
    }
}
