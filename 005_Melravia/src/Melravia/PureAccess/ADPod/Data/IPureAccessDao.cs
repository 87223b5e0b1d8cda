/*
 * Declares the low-level Pure Access REST calls, each returning the raw IRestResponse for a
 * service layer to interpret. It also covers request building and token setup.
 */
using Melravia.PureAccess.ADPod.Entity;
using Melravia.PureAccess.ADPod.Entity.PureAccess;
using RestSharp;
using System.Collections.Generic;


namespace Melravia.PureAccess.ADPod.Data
{
    public interface IPureAccessDao
    {
        /// <summary>
        /// Builds a RestRequest for an endpoint from a name-value parameter map and an HTTP method.
        /// </summary>
        RestRequest GenerateRequest(string restEndPoint, Dictionary<string, string> parameters, Method method);
        IRestResponse GetTenant();


        bool pureAccessDao_OK { get; set; }

        IRestResponse GetUser(long userId);
        IRestResponse GetUserAndImage(long userId);

        /// <summary>
        /// List calls take an offset, so results can be fetched in pages, plus a list of ids to
        /// narrow them.
        /// </summary>
        IRestResponse GetUsers(long tenantId, int offset, List<long> userIds);

        IRestResponse GetUsersAndImages(long tenantId, int offset, List<long> userIds);


        IRestResponse GetAccessPoint(long currentTenantId, long accessPointId);

        IRestResponse GetAccessPoints(long currentTenantId, int offset, List<long> accessPointIds);

        IRestResponse Admit(long accessPointId);

        IRestResponse Unlock(long accessPointId);

        IRestResponse LockDown(long accessPointId);

       IRestResponse SetNormal(long accessPointId);

        IRestResponse GetAccessPointStatuses(List<long> accessPointIds);

        bool SetRequestTokens(string callerIdTag);
    }
}
