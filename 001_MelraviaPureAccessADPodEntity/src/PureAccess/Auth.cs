/*
 * Carries a username and password as plain strings.
 */
using System;

namespace Melravia.PureAccess.ADPod.Entity.PureAccess
{
    public class Auth
    {
        public String Username { set; get; }
        public String Pwd { set; get; }
    }
}
