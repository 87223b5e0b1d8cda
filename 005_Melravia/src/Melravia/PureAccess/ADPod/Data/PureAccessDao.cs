/*
 * Wraps the PureAccess REST API with RestSharp, using a single client built from the local
 * config's URL and basic-auth credentials. The constructor builds that client, pings the
 * authentication endpoint through SetRequestTokens, and starts a 12-hour timer that repeats the
 * ping. Each public call generates a request, executes it on the shared client and, when the
 * checkbox is set, echoes the base URL, resource and parameter values to the main form. It then
 * passes the response to IsResponseSuccess and throws when the response is neither 200 nor 202.
 * The per-user and per-access-point calls go under /api/v2, while the tenant lookup and the login
 * ping use /api/v0 resources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Timers;
using Melravia.PureAccess.ADPod.Common;
using Melravia.PureAccess.ADPod.Entity.PureAccess;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Authenticators;
using PANRServ;
using PANRServ.PaSrvrConn;

namespace Melravia.PureAccess.ADPod.Data
{
    public class PureAccessDao : IPureAccessDao
    {
        private readonly ILocalConfigDao localConfigDao;
        private readonly RestClient restClient;
        /// <summary>
        /// Page sizes for the users list: 50 when images are requested, 500 otherwise.
        /// GetAccessPoints also uses 500.
        /// </summary>
        internal static readonly int MAX_ITEMS_PER_PAGE_WITH_IMAGES = 50;
        internal static readonly int MAX_ITEMS_PER_PAGE = 500;
        /// <summary>
        /// Milliseconds for the re-authentication Timer.Interval: 12 × 60 × 60 × 1000 = 43,200,000.
        /// </summary>
        private const int HOURS_12 = 12 * 60 * 60 * 1000;
        private Timer _aTimer;
        /// <summary>
        /// Prefixed to each v2 resource path, which RestSharp appends to the client's BaseUrl taken
        /// from PAUrl.
        /// </summary>
        private static string apiv2Url = "/api/v2";

        /// <summary>
        /// Order matters here: localConfigDao must be assigned before BuildClient reads PAUrl and
        /// the credentials, and the client must exist before the timer can trigger
        /// re-authentication. The started flag is set only if all three steps finish. If the form
        /// hasn't finished loading, the exception is only logged and swallowed, so the object can
        /// exist with restClient still null.
        /// </summary>
        public PureAccessDao(ILocalConfigDao localConfigDao)
        {
            try
            {
                this.localConfigDao = localConfigDao;
                restClient = BuildClient();
                SetRequestTokens("Authenticating");
                SetReAuthTimer();
                FrmMain._PANRServSTARTED = true;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex.Message, ex);
                if (FrmMain._formLoadComplete)
                {
                    // The status line records whether the injected config was null, to tell a
                    // missing dependency apart from a bad URL or failed request.
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Red), "PureAccessDao()(" + ((localConfigDao == null) ? "Null" : "NotNull") + ") Exception: " + ex.Message);
                    throw;
                }
            }
        }

        //--------------------------------------------------------------
        public bool _pureAccessDao_OK = true;
        /// <summary>
        /// Exposes the same field that every request method passes by ref to IsResponseSuccess.
        /// </summary>
        public bool pureAccessDao_OK
        {
            get => _pureAccessDao_OK;
            set => _pureAccessDao_OK = value;
        }

        //--------------------------------------------------------------
        public RestRequest GenerateGetUserRequest(long userId, bool includeImages = false)
        {
            // For example, userId 42 gives the resource "/api/v2/users/42". The includeImages flag
            // is added only when true, and for a GET, RestSharp sends it in the query string.
            var request = GenerateRequest($"{apiv2Url}/users/{userId}", Method.GET);
            if (includeImages)
                request.AddParameter("includeImages", true);
            return request;
        }

        //--------------------------------------------------------------
        public RestRequest GenerateGetUsersRequest(int offset, bool includeImages = false, List<long> userIds = null)
        {
            // The page limit follows includeImages: 50 with images and 500 without, so a caller
            // paging with images must step offset by 50, not 500.
            var request = GenerateRequest($"{apiv2Url}/users", Method.GET);
            if (includeImages)
            {
                request.AddParameter("includeImages", true);
                request.AddParameter("limit", MAX_ITEMS_PER_PAGE_WITH_IMAGES);
            }
            else
            {
                request.AddParameter("limit", MAX_ITEMS_PER_PAGE);
            }
            // A null or empty list sends no filter. A list such as [3, 7] is sent as userIds=3,7.
            if (userIds != null && userIds.Count > 0)
                request.AddParameter("userIds", string.Join(",", userIds));
            // Offset is always sent, including 0 for the first page.
            request.AddParameter("offset", offset);
            return request;
        }


        //-----------------------------------------------------------------------
        /**
         * Handle Response Reporting Here via:
         * 
         *      public static bool IsResponseSuccess(IRestResponse response)
         */        
        //--------------------------------------------------------------
        public IRestResponse GetUser(long userId)
        {
            // Fetches the user without images. Use GetUserAndImage when the image is needed.
            RestRequest request = GenerateGetUserRequest(userId, false);
            IRestResponse response = restClient.Execute(request);

            // Echoes the base URL, the resource and the parameter values (see ReqParameters)
            // before the response is checked, so failed calls are shown as well.
            if (FrmMain._checkBoxShowReqBaseURL)
            {
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Blue), "ReqBaseURL = \"" + restClient.BaseUrl + "\"");
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Blue), "ReqResource = " + request.Resource);
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Blue), "ReqParameters = " + ReqParameters(request, ", "));
            }

            // The exception carries the response body in its message and RestSharp's transport
            // exception, if any, as the inner exception.
            if (!IsResponseSuccess(response, ref _pureAccessDao_OK, "User"))
                throw new Exception("Error getting user for user" + response.Content, response.ErrorException);

            // The pretty-printed JSON body is shown only when the detail checkbox is set. The
            // other methods don't echo the body.
            if (FrmMain._checkBoxShowPADetail_Checked)
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Blue), "User: " + TcpClientThreadClass.PrettifyJson(response.Content));

            return response;
        }
        //--------------------------------------------------------------
        public IRestResponse GetUserAndImage(long userId)
        {
            // Same single-user resource as GetUser, with includeImages=true added.
            RestRequest request = GenerateGetUserRequest(userId, true);
            IRestResponse response = restClient.Execute(request);

            if (FrmMain._checkBoxShowReqBaseURL)
            {
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Blue), "ReqBaseURL = \"" + restClient.BaseUrl + "\"");
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Blue), "ReqResource = " + request.Resource);
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Blue), "ReqParameters = " + ReqParameters(request, ", "));
            }

            if (!IsResponseSuccess(response, ref _pureAccessDao_OK, "GetUserAndImage"))
                throw new Exception("Error getting user for user and image" + response.Content, response.ErrorException);

            return response;
        }

        //--------------------------------------------------------------
        public IRestResponse GetUsers(long tenantId, int offset, List<long> userIds)
        {
            // Requests a 500-item page without images starting at offset. For example, offset 500
            // returns items 501–1000.
            RestRequest request = GenerateGetUsersRequest(offset);
            IRestResponse response = restClient.Execute(request);

            if (FrmMain._checkBoxShowReqBaseURL)
            {
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Blue), "ReqBaseURL = \"" + restClient.BaseUrl + "\"");
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Blue), "ReqResource = " + request.Resource);
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Blue), "ReqParameters = " + ReqParameters(request, ", "));
            }

            if (!IsResponseSuccess(response, ref _pureAccessDao_OK, "GetUsers"))
                throw new Exception("Error getting users for tenant" + response.Content, response.ErrorException);

            return response;
        }
        //--------------------------------------------------------------
        public IRestResponse GetUsersAndImages(long tenantId, int offset, List<long> userIds)
        {
            // Uses the 50-item page size because images are included; only userIds are asked for.
            RestRequest request = GenerateGetUsersRequest(offset, true, userIds);
            IRestResponse response = restClient.Execute(request);

            if (FrmMain._checkBoxShowReqBaseURL)
            {
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Blue), "ReqBaseURL = \"" + restClient.BaseUrl + "\"");
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Blue), "ReqResource = " + request.Resource);
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Blue), "ReqParameters = " + ReqParameters(request, ", "));
            }

            if (!IsResponseSuccess(response, ref _pureAccessDao_OK, "GetUsersAndImages"))
                throw new Exception("Error getting users and images for tenant" + response.Content, response.ErrorException);
             
            return response;
        }

        //--------------------------------------------------------------
        public IRestResponse GetAccessPoint(long currentTenantId, long accessPointId)
        {
            // For example, id 7 gives the resource "/api/v2/accesspoints/7".
            RestRequest request = GenerateRequest($"{apiv2Url}/accesspoints/{accessPointId}", Method.GET);
            IRestResponse response = restClient.Execute(request);

            if (FrmMain._checkBoxShowReqBaseURL)
            {
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Blue), "ReqBaseURL = \"" + restClient.BaseUrl + "\"");
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Blue), "ReqResource = " + request.Resource);
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Blue), "ReqParameters = " + ReqParameters(request, ", "));
            }

            if (!IsResponseSuccess(response, ref _pureAccessDao_OK, "GetAccessPoint"))
                throw new Exception("Error getting access point for tenant and id: " + response.Content, response.ErrorException);
             
            return response;
        }
            
        //--------------------------------------------------------------
        public IRestResponse GetAccessPoints(long currentTenantId, int offset, List<long> accessPointIds)
        {
            // Unlike the users list, limit and offset are added here explicitly as query
            // parameters with string values.
            RestRequest request = GenerateRequest($"{apiv2Url}/accesspoints", Method.GET);
            request.AddQueryParameter("limit", MAX_ITEMS_PER_PAGE.ToString());
            request.AddQueryParameter("offset", offset.ToString());
            IRestResponse response = restClient.Execute(request);

            if (FrmMain._checkBoxShowReqBaseURL)
            {
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Blue), "ReqBaseURL = \"" + restClient.BaseUrl + "\"");
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Blue), "ReqResource = " + request.Resource);
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Blue), "ReqParameters = " + ReqParameters(request, ", "));
            }

            if (!IsResponseSuccess(response, ref _pureAccessDao_OK, "GetAccessPoints"))
                throw new Exception("Error getting Access points for tenant: " + response.Content, response.ErrorException);
            
            return response;
        }

        //--------------------------------------------------------------
        public IRestResponse GetAccessPointStatuses(List<long> accessPointIds)
        {
            RestRequest request = GenerateRequest($"{apiv2Url}/accesspoints/status", Method.GET);
            // Builds a comma-separated id list, for example [5, 9] → "5,9," → "5,9". An empty list
            // yields "", which is still sent as the parameter.
            string accessPointQueryValue = accessPointIds
                .Aggregate(string.Empty, (current, accessPointId) => $"{current}{accessPointId},")
                .TrimEnd(',');

            request.AddParameter("accessPointIds", accessPointQueryValue);

            // This call doesn't echo the base URL and parameters as the others do, and its failure
            // tag reads "GetAccessPoints".
            IRestResponse response = restClient.Execute(request);
            if (!IsResponseSuccess(response, ref _pureAccessDao_OK, "GetAccessPoints"))
                throw new Exception("Error getting Access point statuses for tenant: " + response.Content, response.ErrorException);
            
            return response;
        }


        //--------------------------------------------------------------
        public IRestResponse GetTenant()
        {
            // Declared outside the try so it can be returned after it. Every failure path rethrows
            // instead of returning.
            IRestResponse response = null;
            try
            {
                RestRequest request = GenerateRequest("/api/v0/activedirectory/getTenantForActiveDirectoryByUser", Method.GET);
                response = restClient.Execute(request);

                if (FrmMain._checkBoxShowReqBaseURL)
                {
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Blue), "ReqBaseURL = \"" + restClient.BaseUrl + "\"");
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Blue), "ReqResource = " + request.Resource);
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Blue), "ReqParameters = " + ReqParameters(request, ", "));
                }

                if (!IsResponseSuccess(response, ref _pureAccessDao_OK, "GetTenant"))
                    throw new Exception("Error getting Tenant: " + response.Content, response.ErrorException);
            }
            catch (Exception exception)
            {
                LogUtil.Error(exception.Message, exception);

                //--------------------------------------------
                if (restClient == null)
                {
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Firebrick), ("GetTenant() EXCEPTION: " + "restClient == null"));
                    if (!exception.Message.Contains("Object reference not set to an instance of an object"))
                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Firebrick), ("GetTenant() EXCEPTION: " + exception.Message));
                }
                else
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Firebrick), ("GetTenant() EXCEPTION: " + exception.Message));

                // A bare throw rethrows the original exception and keeps its stack trace for the
                // caller.
                throw;
            }
            
            return response;
        }

        //--------------------------------------------------------------
        public IRestResponse Admit(long accessPointId)
        {
            // Sends an "admit" command as a JSON array holding one command object, via PUT to the
            // shared commands endpoint.
            RestRequest request = GenerateRequest($"{apiv2Url}/accesspoints/commands", Method.PUT);
            request.AddJsonBody(BuildAccessPointCommands(accessPointId, CommandType.admit));
            IRestResponse response = restClient.Execute(request);

            if (FrmMain._checkBoxShowReqBaseURL)
            {
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Blue), "ReqBaseURL = \"" + restClient.BaseUrl + "\"");
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Blue), "ReqResource = " + request.Resource);
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Blue), "ReqParameters = " + ReqParameters(request, ", "));
            }

            if (!IsResponseSuccess(response, ref _pureAccessDao_OK, "Admit"))
                throw new Exception("Error during admit" + response.Content, response.ErrorException);
             
            return response;
        }

        /// <summary>
        /// The command text is the enum member's name, for example CommandType.lockdown →
        /// "lockdown", paired with the access point id in a one-element list.
        /// </summary>
        private List<AccessPointCommand> BuildAccessPointCommands(long accessPointId, CommandType commandType)
        {
            AccessPointCommand admitCommand = new AccessPointCommand
            {
                command = commandType.ToString(),
                id = accessPointId
            };

            return new List<AccessPointCommand> { admitCommand };
        }

        //--------------------------------------------------------------
        public IRestResponse Unlock(long accessPointId)
        {
            // Unlock, LockDown and SetNormal use the same endpoint as Admit and differ only in the
            // command type.
            RestRequest request = GenerateRequest($"{apiv2Url}/accesspoints/commands", Method.PUT);
            request.AddJsonBody(BuildAccessPointCommands(accessPointId, CommandType.unlock));
            IRestResponse response = restClient.Execute(request);

            if (FrmMain._checkBoxShowReqBaseURL)
            {
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Blue), "ReqBaseURL = \"" + restClient.BaseUrl + "\"");
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Blue), "ReqResource = " + request.Resource);
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Blue), "ReqParameters = " + ReqParameters(request, ", "));
            }

            if (!IsResponseSuccess(response, ref _pureAccessDao_OK, "Unlock"))
                throw new Exception("Error during unlock" + response.Content, response.ErrorException);

            return response;
        }

        //--------------------------------------------------------------
        public IRestResponse LockDown(long accessPointId)
        {
            RestRequest request = GenerateRequest($"{apiv2Url}/accesspoints/commands", Method.PUT);
            request.AddJsonBody(BuildAccessPointCommands(accessPointId, CommandType.lockdown));
            IRestResponse response = restClient.Execute(request);

            if (FrmMain._checkBoxShowReqBaseURL)
            {
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Blue), "ReqBaseURL = \"" + restClient.BaseUrl + "\"");
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Blue), "ReqResource = " + request.Resource);
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Blue), "ReqParameters = " + ReqParameters(request, ", "));
            }

            if (!IsResponseSuccess(response, ref _pureAccessDao_OK, "LockDown"))
                throw new Exception("Error during lock-down" + response.Content, response.ErrorException);

            return response;
        }

        //--------------------------------------------------------------
        public IRestResponse SetNormal(long accessPointId)
        {
            RestRequest request = GenerateRequest($"{apiv2Url}/accesspoints/commands", Method.PUT);
            request.AddJsonBody(BuildAccessPointCommands(accessPointId, CommandType.setnormal));
            IRestResponse response = restClient.Execute(request);

            if (FrmMain._checkBoxShowReqBaseURL)
            {
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Blue), "ReqBaseURL = \"" + restClient.BaseUrl + "\"");
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Blue), "ReqResource = " + request.Resource);
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Blue), "ReqParameters = " + ReqParameters(request, ", "));
            }

            if (!IsResponseSuccess(response, ref _pureAccessDao_OK, "SetNormal"))
                throw new Exception("Error during setnormal" + response.Content, response.ErrorException);
             
            return response;
        }

        //------------------------------------------------------
        public bool SetRequestTokens(string callerIdTag)
        {
            // Returns false without any request when credentials are missing, when PAUrl is empty,
            // or when the ping fails. The constructor and ReAuthenticate ignore the returned
            // value.
            if (!localConfigDao.CredentialsArePresent()) return false;

            //--------------------------------------
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            // Both settings apply to the whole process through ServicePointManager: TLS 1.2 is
            // forced, and a handler is added that accepts a certificate only when there are no
            // policy errors. Because of the +=, each call adds another handler.
            ServicePointManager.ServerCertificateValidationCallback += (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;

            //-------------------------------------
            if (localConfigDao == null)
            {
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Blue), "ATTENTION: localConfigDao == null");
            }
            else if (localConfigDao.LocalConfig == null)
            {
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Blue), "ATTENTION: localConfigDao.LocalConfig == null");
            }
            else if (FrmMain.PanrServForm.IsHandleCreated)
            {
                // The username is shown, but the password appears only as "********" or "null".
                // This line is written only once the form's handle exists.
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Cyan), callerIdTag + ": /login (User='" + (localConfigDao.LocalConfig.PAUsername ?? "null") + "'), (Pass='" + (localConfigDao.LocalConfig.PAPassword == null ? "null" : "********") + "').");
            }

            //------------------------------------------
            var request = new RestRequest
            {
                Resource = "api/v0/authentication/pingPureAccessForPanrServ",
                Method = Method.POST
            };

            //---------------------------------
            if (string.IsNullOrEmpty(localConfigDao?.LocalConfig?.PAUrl))
                return false;

            //-------------------------------------
            var paTokenClient = new RestClient
            {
                BaseUrl = new Uri(localConfigDao?.LocalConfig?.PAUrl),
                Authenticator = GetBasicHttpAuthentication()
            };

            //-----------------------------------
            var response = paTokenClient.Execute(request);

            // Echoes paTokenClient's base URL here, not the shared restClient's, although both are
            // built from the same PAUrl.
            if (FrmMain._checkBoxShowReqBaseURL)
            {
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Blue), "ReqBaseURL = \"" + paTokenClient.BaseUrl + "\"");
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Blue), "ReqResource = " + request.Resource);
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Blue), "ReqParameters = " + ReqParameters(request, ", "));
            }

            // A failed ping is logged with its body and reported as false, not thrown, so the
            // timer-driven re-authentication keeps running.
            if (!IsResponseSuccess(response, ref _pureAccessDao_OK, "SetRequestTokens"))
            {
                LogUtil.Error("Authentication failed: " + response.Content);
                return false;
            }
            LogUtil.Info("Authentication Succeeded");

            // The ping's body is used as plain text, not JSON. When it differs from the text
            // stored for the last login, the part up to the first comma is parsed by
            // FrmMain.StringToInt32TrimAtCharIfFound, and the number is stored as a string in
            // TcpClientThreadClass._userId.
            string non_http_response = response.Content;
            if (non_http_response != TcpClientThreadClass._userId_onLastLogin)
            {
                TcpClientThreadClass._userId = FrmMain.StringToInt32TrimAtCharIfFound(non_http_response, ',').ToString();
            }
            //------------------------------
            return true;
        }


        //------------------------------------------------------------------
        private RestRequest GenerateRequest(string restEndpoint, Method method)
        {
            // The named argument picks the three-argument overload with no parameters, so only the
            // header is added and no parameter lines are written to the status.
            var request = GenerateRequest(restEndpoint, parameters: null, method);

            return request;
        }

        //------------------------------------------------------------------
        public RestRequest GenerateRequest(string restEndPoint, Dictionary<string, string> parameters, Method method)
        {
            var request = new RestRequest
            {
                Resource = restEndPoint,
                Method = method
            };

            // Set on every request, including GETs.
            request.AddHeader("Content-Type", "application/json");

            //------------------------------
            if (parameters != null)
                foreach (var parameter in parameters)
                    request.AddParameter(parameter.Key, parameter.Value);

            // Collects one status line per parameter, for example {"a": "1"} gives "___
            // Parameter(a): '1'" followed by a newline. It stays null when there are no
            // parameters.
            StringBuilder eee = null;
            if (parameters != null)
            {
                eee = new StringBuilder();
                foreach (var parameter in parameters)
                    eee.Append("___ Parameter(" + parameter.Key + "): '" + parameter.Value + "'" + Environment.NewLine);
            }

            // Each request written through this method is logged in dark gray as it is built, for
            // example "___ GET Request.Resource: /api/v2/users" followed by a newline and any
            // parameter lines. This uses UpdateStatus rather than UpdateStatusLine.
            // SetRequestTokens builds its ping request directly and so isn't logged here.
            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatus, Convert.ToInt32(FrmMain.RTB_Colors.DarkGray),
                string.Format("___ {0} Request.Resource: {1}{2}{3}",
                    method.ToString(),
                    restEndPoint,
                    Environment.NewLine,
                    eee != null ? eee.ToString() : ""));

            //------------------------------
            return request;
        }

        //--------------------------------------------------------------------------------
        public static bool IsResponseSuccess(IRestResponse response, ref bool pureAccessDao_OK, string idTag)
        {
            //----------------------------
            if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Accepted)
                return true;
            // Only 200 OK and 202 Accepted count as success. Any other code, including 201 or 204,
            // writes the extracted errorMessage and the raw body in red and returns false.
            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Red), "[" + idTag + "] Response FAILED: " + GetResponseValue(response, "errorMessage"));
            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, Convert.ToInt32(FrmMain.RTB_Colors.Red), "[" + idTag + "] RESPONSE: " + response.Content);
            return false;
        }

        //--------------------------------------------------------------
        public static string GetResponseValue(IRestResponse response, string parameterName)
        {
            // A null body is reported as the literal text "null".
            if (response.Content == null) return "null";

            // Plain text search, not JSON parsing. For {"errorMessage":"Bad id"}, start lands on
            // the value's opening quote (index 16) and the next quote after it is at 23, so the
            // result is "Bad id with its leading quote. A non-string value such as null gives
            // either a slice up to a later quote or the not-found text.
            string seekValue = "\"" + parameterName + "\":";
            int startPos = response.Content.IndexOf(seekValue, StringComparison.Ordinal);
            if (startPos >= 0)
            {
                var start = startPos + seekValue.Length;
                var finish = response.Content.IndexOf("\"", start + 1);
                if (start <= finish)
                    return response.Content.Substring(start, finish - start);
            }

            // Also returned when the key is present but no closing quote follows it.
            return parameterName + " not found.";
        }

        //--------------------------------------------------------------
        private void SetReAuthTimer()
        {
            // Create a timer 
            _aTimer = new Timer();
            // Hook up the Elapsed event for the timer. 
            _aTimer.Elapsed += ReAuthenticate;
            // 12-hrs
            _aTimer.Interval = HOURS_12;
            // A System.Timers.Timer repeats by default, so Elapsed fires about every 12 hours on a
            // thread-pool thread. The _aTimer field keeps the timer referenced for the object's
            // lifetime.
            _aTimer.Enabled = true;
        }

        //--------------------------------------------------------------
        private void ReAuthenticate(Object source, ElapsedEventArgs args)
        {
            // The timer is paused during the ping so a slow call can't overlap the next tick.
            // Finally re-enables it even when SetRequestTokens throws, and re-enabling restarts
            // the 12-hour countdown.
            if (_aTimer != null)
                _aTimer.Enabled = false;
            try
            {
                LogUtil.Info("Re Authenticating"); 
                SetRequestTokens("ReAuthenticate");
                LogUtil.Info("Done Re Authenticating"); 
            }
            finally
            {
                if (_aTimer != null)
                    _aTimer.Enabled = true;
            }
        }

        //--------------------------------------------------------------
        private RestClient BuildClient()
        {
            // Applies the same process-wide TLS and certificate settings as SetRequestTokens, so
            // they are in place before the first request is sent.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            ServicePointManager.ServerCertificateValidationCallback += (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;

            // The URL and credentials are read once here. Later config changes reach the login
            // ping, which builds a new authenticator each time, but not this shared client. A null
            // or malformed PAUrl makes the Uri constructor throw into the constructor's catch.
            RestClient restClient = new RestClient
            {
                BaseUrl = new Uri(localConfigDao.LocalConfig.PAUrl),
                Authenticator = new HttpBasicAuthenticator(localConfigDao.LocalConfig.PAUsername, localConfigDao.LocalConfig.PAPassword)
            };

            return restClient;
        }

        //------------------------------------------------------------------
        private static string ReqParameters(RestRequest request, string outputBetweenParameters)
        {
            // Joins parameter values only, without names. In RestSharp the list also holds the
            // Content-Type header added by GenerateRequest, so a first-page GetUsers echoes
            // "application/json, 500, 0".
            string result = "";

            for (int i=0; i < request.Parameters.Count; i++)
            {
                Parameter parm = request.Parameters[i];
                if (i == 0)
                    result = result + parm.Value;
                else
                    result = result + outputBetweenParameters + parm.Value;
            }

            return result;
        }

        //--------------------------------------------------------------
        private HttpBasicAuthenticator GetBasicHttpAuthentication()
        {
            // Builds a new authenticator on each call from the current config, which is how
            // SetRequestTokens picks up changed credentials.
            return new HttpBasicAuthenticator(localConfigDao.LocalConfig.PAUsername, localConfigDao.LocalConfig.PAPassword);
        }
    }


}
