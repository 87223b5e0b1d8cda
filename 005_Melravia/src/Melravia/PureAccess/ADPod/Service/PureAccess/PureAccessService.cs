/*
 * Wraps a PureAccess data-access object and turns its REST responses into tenants, users and
 * access points by JSON deserialization. List reads go through GetPagedItems, which requests
 * fixed-size pages with a two-second pause after each. Access points are then narrowed to door and
 * video devices and merged with statuses fetched in chunks of 500 ids. Single user reads return an
 * empty User when the data-access object reports itself not OK, and the door commands pass
 * straight through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Melravia.PureAccess.ADPod.Entity;
using RestSharp;
using Melravia.PureAccess.ADPod.Common;
using Melravia.PureAccess.ADPod.Data;
using Melravia.PureAccess.ADPod.Entity.ExtensionMethods;
using Melravia.PureAccess.ADPod.Entity.PureAccess;
using Melravia.PureAccess.ADPod.Entity.StompProtocol;
using RestSharp.Serialization.Json;
using Newtonsoft.Json;

namespace Melravia.PureAccess.ADPod.Service.PureAccess
{
	public class PureAccessService : IPureAccessService
	{
		private readonly IPureAccessDao _pureAccessDao;

		public PureAccessService(IPureAccessDao pureAccessDao)
		{
			_pureAccessDao = pureAccessDao;
		}

		public bool Authenticate()
		{
			return _pureAccessDao.SetRequestTokens("Authenticate");
		}

		public Tenant GetTenant()
		{
			try
			{
				var restResponse = _pureAccessDao.GetTenant();

				var tenant = new JsonDeserializer().Deserialize<Tenant>(restResponse);

				return tenant;

			}
			catch (Exception ex)
			{
				// Errors are logged with their message and exception, then rethrown to the caller.
				LogUtil.Error(ex.Message, ex);
				throw ex;
			}
		}

		public User GetUser(long userId)
		{
			if (!_pureAccessDao.pureAccessDao_OK)
			{
				//When pingbackservice appears dead, return a garbage object
				return new User();
			}
			return JsonConvert.DeserializeObject<User>(_pureAccessDao.GetUser(userId).Content);
		}

        public User GetUserAndImage(long userId)
        {
            if (!_pureAccessDao.pureAccessDao_OK)
            {
                //When pingbackservice appears dead, return a garbage object
                return new User();
            }

            return JsonConvert.DeserializeObject<User>(_pureAccessDao.GetUserAndImage(userId).Content);
        }

		public List<User> GetUsers(long tenantId)
		{
			// No id filter is passed, so paging runs until a page comes back short.
			return GetPagedItems<User>(tenantId, PureAccessDao.MAX_ITEMS_PER_PAGE, null, _pureAccessDao.GetUsers);
        }

		/// <summary>
		/// Requests pages until one comes back shorter than maxItemsPerPage; without ids, a final page
		/// that is exactly full costs one extra request that returns an empty list. When ids are given,
		/// each request carries only that page's slice of them and paging stops once they run out.
		/// </summary>
		private List<T> GetPagedItems<T>(long tenantId, int maxItemsPerPage, List<long> ids, Func<long, int, List<long>, IRestResponse> request)
        {
            var result = new List<T>();
            var pageToGet = 1;
            var hasMore = false;

            do
            {
                // Zero-based offset of the page: with a page size of 100, page 1 gives 0 and page
                // 3 gives 200.
                var skip = maxItemsPerPage * pageToGet - maxItemsPerPage;
				var pagedIds = new List<long>();
				// Without ids, pagedIds stays an empty list rather than null, so the request
				// delegate always receives a list.
				if (ids != null && ids.Count > 0)
				{
					pagedIds = ids.Skip(skip)
								   .Take(maxItemsPerPage)
								   .ToList();
				}
                var response = request(tenantId, skip, pagedIds);

                var pagedItems = JsonConvert.DeserializeObject<List<T>>(response.Content);
                // With ids, paging also stops once this page's slice reaches the end of the list:
                // for 200 ids and 100 per page, page 2 has skip 100, 100 + 100 < 200 is false, and
                // no empty third request is made.
                hasMore = pagedItems.Count == maxItemsPerPage
                          && (ids == null || ids.Count == 0 || skip + maxItemsPerPage < ids.Count);

                result.AddRange(pagedItems);
                pageToGet++;

                // Every page, the last one included, is followed by a two-second pause, so N pages
                // take at least 2N seconds.
                Thread.Sleep(2000);
            } while (hasMore);

            return result;
        }

        public List<User> GetUsersAndImages(long tenantId, List<long> userIds = null)
        {
            // Uses the page-size constant for requests with images; a null or empty userIds means
            // no id filter.
            return GetPagedItems<User>(tenantId, PureAccessDao.MAX_ITEMS_PER_PAGE_WITH_IMAGES, userIds, _pureAccessDao.GetUsersAndImages);
        }

        public AccessPoint GetAccessPoint(long currentTenantId, long accessPointId)
        {
            var accessPoint = JsonConvert.DeserializeObject<AccessPoint>(_pureAccessDao.GetAccessPoint(currentTenantId, accessPointId).Content);

            var accessPointIds = new List<long> { accessPointId };
            // Statuses are requested for a one-id list. If none comes back, the access point keeps
            // the connection, lock and open values it was deserialized with.
            var accessPointStatus = JsonConvert.DeserializeObject<List<AccessPointStatus>>(_pureAccessDao.GetAccessPointStatuses(accessPointIds).Content).FirstOrDefault();
            if (accessPointStatus != null)
            {
				accessPoint.IsConnected = accessPointStatus.IsConnected;
				accessPoint.LockStatus = accessPointStatus.LockStatus;
				accessPoint.OpenStatus = accessPointStatus.OpenStatus;
            }
            return accessPoint;
        }

        /// <summary>
        /// Largest number of ids sent in one status request.
        /// </summary>
        private static readonly int CHUNK_SIZE = 500;
        public List<AccessPoint> GetAccessPoints(long currentTenantId)
        {
            // Filtering happens before statuses are fetched, so only door and video access points
            // are included in status requests.
            var accessPoints = FilterOutEngageAccessPoints(GetPagedItems<AccessPoint>(currentTenantId, PureAccessDao.MAX_ITEMS_PER_PAGE, null, _pureAccessDao.GetAccessPoints));

            var accessPointIds = accessPoints.Select(accessPoint => accessPoint.Id).ToList();
            var chunk = new List<long>();
            var allAccessPointStatuses = new List<AccessPointStatus>();
            
			foreach (long id in accessPointIds)
			{
                chunk.Add(id);

                // Fires when the chunk reaches 500, because it is cleared right after. For
                // example, 1,200 ids give two requests of 500 here and one of 200 below.
                if (chunk.Count % CHUNK_SIZE == 0)
                {
                    var acccessPointStatuses = JsonConvert.DeserializeObject<List<AccessPointStatus>>(_pureAccessDao.GetAccessPointStatuses(chunk).Content);
                    allAccessPointStatuses.AddRange(acccessPointStatuses);
                    chunk.Clear();
                }
            }

            if (chunk.Count > 0) //for the leftovers
            {
                var accessPointStatuses = JsonConvert.DeserializeObject<List<AccessPointStatus>>(_pureAccessDao.GetAccessPointStatuses(chunk).Content);
                allAccessPointStatuses.AddRange(accessPointStatuses);
            }

			// update each accesspoint with its status
			foreach (var accessPointStatus in allAccessPointStatuses)
			{
				// Each status costs a linear scan of the list, and statuses whose id matches no
				// access point are ignored.
				var accessPoint = accessPoints.Find(ap => ap.Id == accessPointStatus.AccessPointId);
				if (accessPoint != null)
				{
					accessPoint.IsConnected = accessPointStatus.IsConnected;
					accessPoint.LockStatus = accessPointStatus.LockStatus;
					accessPoint.OpenStatus = accessPointStatus.OpenStatus;
				}
			}


			return accessPoints;
        }

        private static List<AccessPoint> FilterOutEngageAccessPoints(List<AccessPoint> accessPoints)
        {
            // Any device category other than DOOR or VIDEO is dropped.
            return accessPoints.Where(accessPoint => accessPoint.DeviceType.GetDeviceCategory() == DeviceCategory.DOOR || accessPoint.DeviceType.GetDeviceCategory() == DeviceCategory.VIDEO).ToList();
        }

        /// <summary>
        /// The door commands return the raw REST response unchecked, leaving the status handling to
        /// the caller.
        /// </summary>
        public IRestResponse Admit(long accessPointId)
        {
            return _pureAccessDao.Admit(accessPointId);
        }

        public IRestResponse Unlock(long accessPointId)
        {
            return _pureAccessDao.Unlock(accessPointId);
        }

        public IRestResponse LockDown(long accessPointId)
        {
            return _pureAccessDao.LockDown(accessPointId);
        }

        public IRestResponse SetNormal(long accessPointId)
        {
            return _pureAccessDao.SetNormal(accessPointId);
        }
    }
}
