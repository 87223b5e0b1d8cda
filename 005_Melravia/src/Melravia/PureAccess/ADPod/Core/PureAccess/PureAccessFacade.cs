/*
 * Wraps IPureAccessService with checks against local configuration and a tenant cached at
 * construction. The constructor subscribes to LogUtil.AppExceptionThrown and then loads the
 * tenant, but only when FrmMain reports the server started and credentials are present; otherwise
 * _tenant stays null. Read methods check _tenant and CredentialsArePresent before delegating. They
 * report problems both on the main form's status line and through LogUtil.Error, which in turn
 * raises the event this class listens to. Door commands go straight to the service without these
 * checks.
 */
using System;
using System.Collections.Generic;
using Melravia.PureAccess.ADPod.Common;
using Melravia.PureAccess.ADPod.Data;
using Melravia.PureAccess.ADPod.Entity;
using Melravia.PureAccess.ADPod.Entity.PureAccess;
using Melravia.PureAccess.ADPod.Service.PureAccess;
using PANRServ;
using RestSharp;

namespace Melravia.PureAccess.ADPod.Core.PureAccess
{
    public class PureAccessFacade : IPureAccessFacade
    {
        private readonly IPureAccessService _pureAccessService;
        private readonly ILocalConfigDao _localConfigDao;

        /// <summary>
        /// Assigned only in InitializeFacade. GetTenant returns a fresh tenant without storing it
        /// here, so a null value persists for the life of the facade.
        /// </summary>
        private Tenant _tenant;

        public PureAccessFacade(IPureAccessService pureAccessService, ILocalConfigDao localConfigDao)
        {
            try
            {           
                _pureAccessService = pureAccessService;
                _localConfigDao = localConfigDao;
                // Subscribing before InitializeFacade means errors logged during initialization
                // already reach AppExceptionThrown below.
                LogUtil.AppExceptionThrown += AppExceptionThrown;

                InitializeFacade();
                
            }catch(Exception e)
            {
                LogUtil.Error(e.Message, e);
                // The status line is updated only after the form has finished loading; earlier
                // failures are only logged.
                if (FrmMain._formLoadComplete)
                {
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 2, "Url probably not valid. PureAccessFacade Exception: " + e.Message);
                }
            }
        }

        #region PUBLIC METHODS

        public bool TestConnection()
        {
            return _pureAccessService.Authenticate();
        }

        /// <summary>
        /// Queries the service on every call instead of using _tenant. It returns null and reports
        /// an error when credentials are missing.
        /// </summary>
        public Tenant GetTenant()
        {
            Tenant tenant = null;
            if (_localConfigDao.CredentialsArePresent())
            {
                tenant = _pureAccessService.GetTenant();
            }
            else
            {
                LogErrorMessage("Cannot retrieve tenant from Pure Access because credentials are not defined in config.");
            }

            return tenant;
        }

        public User GetUser(long userId)
        {
            User user = null;
            // Unlike the list methods, a missing tenant is only reported here. The lookup below
            // still runs, because the service call takes no tenant id.
            if (_tenant == null)
            {
                LogErrorMessage("Cannot retrieve user from Pure Access because tenant is not defined.");
            }

            if (_localConfigDao.CredentialsArePresent())
            {
                user = _pureAccessService.GetUser(userId);
            }
            else
            {
                LogErrorMessage("Cannot retrieve user from Pure Access because credentials are not defined in config.");
            }

            return user;
        }

        public User GetUserAndImage(long userId)
        {
            User user = null;
            if (_tenant == null)
            {
                LogErrorMessage("Cannot retrieve user from Pure Access because tenant is not defined.");
            }

            if (_localConfigDao.CredentialsArePresent())
            {
                user = _pureAccessService.GetUserAndImage(userId);
            }
            else
            {
                LogErrorMessage("Cannot retrieve user from Pure Access because credentials are not defined in config.");
            }

            return user;
        }

        public List<User> GetUsers()
        {
            // Starts as an empty list, so a missing tenant or missing credentials yields an empty
            // list rather than null.
            List<User> users = new List<User>();
            if (_tenant == null)
            {
                LogErrorMessage("Cannot retrieve Users from Pure Access because tenant is not defined.");
            }
            else if (_localConfigDao.CredentialsArePresent())
            {
                users = _pureAccessService.GetUsers(_tenant.Id);
            }
            else
            {
                LogErrorMessage("Cannot retrieve Users from Pure Access because credentials are not defined in config.");
            }

            return users;
        }

        public List<User> GetUsersAndImages(List<long> userIds = null)
        {
            List<User> users = new List<User>();
            if (_tenant == null)
            {
                LogErrorMessage("Cannot retrieve Users from Pure Access because tenant is not defined.");
            }
            else if (_localConfigDao.CredentialsArePresent())
            {
                users = _pureAccessService.GetUsersAndImages(_tenant.Id, userIds);
            }
            else
            {
                // Unlike GetUsers, missing credentials here are logged and then thrown as a plain
                // Exception, so callers must handle it.
                const string tenantLogMessage = "Could not get Users from Pure Access because credentials are not defined in config.";
                LogUtil.Error(tenantLogMessage);
                throw new Exception(tenantLogMessage);
            }

            return users;
        }

        public AccessPoint GetAccessPoint(long doorId)
        {
            // Returns null when the tenant is missing. Missing credentials throw after logging, as
            // in GetUsersAndImages.
            AccessPoint accessPoint = null;
            if (_tenant == null)
            {
                LogErrorMessage("Cannot retrieve Access Point from Pure Access because tenant is not defined.");
            }
            else if (_localConfigDao.CredentialsArePresent())
            {
                accessPoint = _pureAccessService.GetAccessPoint(_tenant.Id, doorId);
            }
            else
            {
                const string tenantLogMessage = "Could not get Access Point from Pure Access because credentials are not defined in config.";
                LogUtil.Error(tenantLogMessage);
                throw new Exception(tenantLogMessage);
            }

            return accessPoint;
        }

        public List<AccessPoint> GetAccessPoints()
        {
            // Same pattern: an empty list when there is no tenant, an exception when there are no
            // credentials.
            List<AccessPoint> accessPoints = new List<AccessPoint>();
            if (_tenant == null)
            {
                LogErrorMessage("Cannot retrieve Access Points from Pure Access because tenant is not defined.");
            }
            else if (_localConfigDao.CredentialsArePresent())
            {
                accessPoints = _pureAccessService.GetAccessPoints(_tenant.Id);
            }
            else
            {
                const string tenantLogMessage = "Could not get Access Points from Pure Access because credentials are not defined in config.";
                LogUtil.Error(tenantLogMessage);
                throw new Exception(tenantLogMessage);
            }

            return accessPoints;
        }

        /// <summary>
        /// The four door commands skip the tenant and credential checks and hand the service's REST
        /// response straight back.
        /// </summary>
        public IRestResponse Admit(long doorId)
        {
            return _pureAccessService.Admit(doorId);
        }

        public IRestResponse Unlock(long doorId)
        {
            return _pureAccessService.Unlock(doorId);
        }

        public IRestResponse LockDown(long doorId)
        {
            return _pureAccessService.LockDown(doorId);
        }

        public IRestResponse SetNormal(long doorId)
        {
            return _pureAccessService.SetNormal(doorId);
        }

        /// <summary>
        /// Handler for LogUtil.AppExceptionThrown; the sender is the message string built by
        /// LogUtil.Error. Failures here are logged with the two-argument Error overload, which does
        /// not raise the event, so handling does not re-enter itself.
        /// </summary>
        public void AppExceptionThrown(object sender, EventArgs e)
        {
            if (_tenant != null)
            {
                try
                {
                    _ = _tenant.Id;
                }
                catch (Exception exception)
                {
                    LogUtil.Error(exception.Message, exception);
                }

                try
                {
                    sender.ToString();
                }
                catch (Exception exception)
                {
                    LogUtil.Error(exception.Message, exception);
                }
            }
        }

        #endregion

        #region PRIVATE METHODS

        private void InitializeFacade()
        {
            // The tenant is fetched only once the server has been flagged as started. Otherwise
            // _tenant stays null and tenant-dependent calls report errors.
            if (FrmMain._PANRServSTARTED)
            {
                if (_localConfigDao.CredentialsArePresent())
                {
                    _tenant = _pureAccessService.GetTenant();

                }
                else
                {
                    const string tenantLogMessage = "Cannot retrieve Tenant from Pure Access because credentials are not defined in config.";
                    // Reported on the status line directly rather than through LogErrorMessage,
                    // with the same effect.
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 2, tenantLogMessage);
                    LogUtil.Error(tenantLogMessage);
                }
            }
        }

        /// <summary>
        /// Shows the message on the main form's status line through Invoke, then logs it. The
        /// one-argument LogUtil.Error call also raises AppExceptionThrown.
        /// </summary>
        private static void LogErrorMessage(string tenantLogMessage)
        {
            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 2, tenantLogMessage);
            LogUtil.Error(tenantLogMessage);
        }
        #endregion
    }
}
