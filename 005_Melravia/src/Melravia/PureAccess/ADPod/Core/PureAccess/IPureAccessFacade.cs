/*
 * Declares the facade callers use for Pure Access: a connection test, the tenant, users with
 * optional images, access points, and door commands that return the raw REST response.
 */
using RestSharp;
using System.Collections.Generic;
using Melravia.PureAccess.ADPod.Entity;
using Melravia.PureAccess.ADPod.Entity.PureAccess;


namespace Melravia.PureAccess.ADPod.Core.PureAccess
{
    public interface IPureAccessFacade
    {
        bool TestConnection();
        Tenant GetTenant();

        User GetUser(long userId);
        User GetUserAndImage(long userId);
        List<User> GetUsers();
        /// <summary>
        /// userIds defaults to null; PureAccessFacade passes it on to the service unchanged.
        /// </summary>
        List<User> GetUsersAndImages(List<long> userIds = null);

        AccessPoint GetAccessPoint(long doorId);
        List<AccessPoint> GetAccessPoints();

        IRestResponse Admit(long doorId);
        IRestResponse Unlock(long doorId);
        IRestResponse LockDown(long doorId);
        IRestResponse SetNormal(long doorId);
    }
}
