/*
 * Builds a service T from a Unity container: InitializeService sets Container first, the
 * subclass's RegisterInterfaces fills it, and T is then resolved from it.
 */
using Unity;

namespace Melravia.PureAccess.ADPod.Service.Factories
{
	public abstract class BaseServiceFactory<T>
	{
		public UnityContainer Container { get; set; }
				
		public T InitializeService()
		{
			return InitializeService(new UnityContainer());
		}

		public T InitializeService(UnityContainer container)
		{
			if (container == null)
			{
				container = new UnityContainer();
			}
			Container = container;
			RegisterInterfaces();
			return Container.Resolve<T>();
		}

		public abstract void RegisterInterfaces();

	}
}
