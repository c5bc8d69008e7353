/*
 * Exposes sync type descriptors and lookups from SyncTypeManager through ISyncTypeService, with
 * both typed Descriptors views derived from the one untyped public property.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
	public class SyncTypeService : ISyncTypeService
	{
		#region Properties

		/// <summary>
		/// Both typed views cast the array from Descriptors. The cast succeeds only when that
		/// array's runtime type is SyncTypeDescriptor[] or an array of a derived type; otherwise it
		/// throws InvalidCastException.
		/// </summary>
		SyncTypeDescriptor[] IBaseConnectionTypeService<SyncConnectionType, SyncTypeDescriptor>.Descriptors => (SyncTypeDescriptor[])Descriptors;

		SyncTypeDescriptor[] ISyncTypeService.Descriptors => (SyncTypeDescriptor[])Descriptors;

		public IConnectionTypeDescriptor[] Descriptors => SyncTypeManager.Descriptors;
		
		public string ServiceName => "SyncType";

		#endregion

		#region Methods

		public SyncTypeDescriptor Find(SyncConnectionType connectionType, string connectionSubType)
		{
			return SyncTypeManager.Find(connectionType, connectionSubType);
		}

		public string GetTypeID(SyncConnectionType connectionType, string connectionSubType)
		{
			return SyncTypeManager.GetTypeID(connectionType, connectionSubType);
		}
		#endregion
	}
}
