/*
 * Static start-up point for the add-on's services. DefaultInitialise sets up translation first and
 * then registers one connection-type service per descriptor kind in ServiceContainer. Run
 * announces start-up through the events. Because the events are static, handlers attach to the
 * class itself and are raised with a null sender.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Services
{
	public partial class ServiceMediator
	{
		#region Events

		public static event ServiceStartedHandler OnServiceStarted;

		public static event EventHandler OnStarted;

		public static event EventHandler OnStarting;

		#endregion

		#region Methods

		public static void DefaultInitialise()
		{
			DefaultInitialiseTranslation();

			DefaultInitialiseServices();
		}

		public static void Run()
		{
			// OnStarting is raised before OnStarted, both synchronously on the calling thread, so
			// every OnStarting handler has returned before any OnStarted handler runs.
			RaiseOnStarting();

			RaiseOnStarted();
		}

		public static void Shutdown()
		{
		}

		private static void OnDataSourceChanged()
		{
		}

		private static void DefaultInitialiseTranslation()
		{
		}

		private static void DataSourceChanged_Handler(IBaseClient client)
		{
			OnDataSourceChanged();
		}

		private static void RaiseOnServiceStarted(IService service)
		{
			// The null-conditional invoke makes raising a no-op when no handler is attached; the
			// same applies to the two events below.
			OnServiceStarted?.Invoke(new ServiceStartedArgs(service));
		}

		private static void RaiseOnStarted()
		{
			OnStarted?.Invoke(null, EventArgs.Empty);
		}

		private static void RaiseOnStarting()
		{
			OnStarting?.Invoke(null, EventArgs.Empty);
		}

		private static void DefaultInitialiseServices()
		{
			// Each interface is closed over its own connection type and descriptor pair, so the
			// seven registrations use distinct type keys; each service instance is constructed
			// once, here.
			ServiceContainer.Register(typeof(IBaseConnectionTypeService<ConnectionType, Business.ConnectionTypeDescriptor>), new ConnectionTypeService());
			ServiceContainer.Register(typeof(IBaseConnectionTypeService<DocumentConnectionType, Business.DocumentTypeDescriptor>), new Services.ServiceStack.DocumentTypeService());
			ServiceContainer.Register(typeof(IBaseConnectionTypeService<DataEntryConnectionType, Business.DataEntryConnectionTypeDescriptor>), new DataEntryConnectionTypeService());
			ServiceContainer.Register(typeof(IBaseConnectionTypeService<GroupConnectionType, Business.GroupConnectionTypeDescriptor>), new GroupConnectionTypeService());
			ServiceContainer.Register(typeof(IBaseConnectionTypeService<CredentialResolverConnectionType, Business.CredentialResolverConnectionTypeDescriptor>), new CredentialTypeService());
			ServiceContainer.Register(typeof(IBaseConnectionTypeService<ContactConnectionType, Business.ContactTypeDescriptor>), new ContactTypeService());
			ServiceContainer.Register(typeof(IBaseConnectionTypeService<SessionToolConnectionType, Business.SessionToolConnectionTypeDescriptor>), new SessionToolConnectionTypeService());
		}

		#endregion
	}
}
