/*
 * Declares how a RestClient and requests carrying user and token cookies are built for Pure Access
 * calls.
 */
using RestSharp;

namespace Melravia.PureAccess.ADPod.Service.PureAccess
{
    public interface IRestService
    {
        RestClient BuildRestClient();
        RestRequest BuildRequest(string resource, Method method, string userCookie, string tokenCookie);
    }
}
