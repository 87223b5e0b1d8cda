/*
 * Sets up a Unity dependency-injection container that maps the service, facade, data-access and
 * local-config interfaces to their concrete classes, then resolves requested types from it. If
 * Container has been set to null, Create<T> resolves from a fresh, empty container, so none of
 * these mappings apply.
 */
using Melravia.PureAccess.ADPod.Core.PureAccess;
using Melravia.PureAccess.ADPod.Data;
using Melravia.PureAccess.ADPod.Service.PureAccess;
using Unity;
using System.Security.Cryptography;

namespace Melravia.PureAccess.ADPod.Core
{
    public class Creator
    {
        public UnityContainer Container { get; set; }

        public Creator()
        {
            Container = new UnityContainer();
            RegisterInterfaces();
        }

        public T Create<T>()
        {
            if (Container == null)
            {
                Container = new UnityContainer();
            }

            return Container.Resolve<T>();
        }

        private void RegisterInterfaces()
        {
            Container.RegisterType<IPureAccessService,PureAccessService>();
            Container.RegisterType<IPureAccessFacade, PureAccessFacade>();
            Container.RegisterType<IPureAccessDao, PureAccessDao>();
            Container.RegisterType<ILocalConfigDao, LocalConfigDao>();
            // Maps RijndaelManaged to itself so the container can supply it as a constructor
            // dependency.
            Container.RegisterType<RijndaelManaged, RijndaelManaged>();
        }
    }
}
