/*
 * Declares the service layer over the Pure Access API. It returns typed tenants, users and access
 * points, while door commands still return the raw REST response.
 */
using RestSharp;
using System.Collections.Generic;
using Melravia.PureAccess.ADPod.Entity.PureAccess;
  
namespace Melravia.PureAccess.ADPod.Service.PureAccess
{
    public interface IPureAccessService
    {
        bool Authenticate();
        Tenant GetTenant();

        User GetUser(long userId);
        User GetUserAndImage(long userId);
        List<User> GetUsers(long tenantId);
        /// <summary>
        /// userIds defaults to null when the caller does not narrow the result.
        /// </summary>
        List<User> GetUsersAndImages(long tenantId, List<long> userIds = null);

        AccessPoint GetAccessPoint(long currentTenantId, long accessPointId);
        List<AccessPoint> GetAccessPoints(long currentTenantId);

        IRestResponse Admit(long accessPointId);

        IRestResponse Unlock(long accessPointId);

        IRestResponse LockDown(long accessPointId);

        IRestResponse SetNormal(long accessPointId);
    }
}
