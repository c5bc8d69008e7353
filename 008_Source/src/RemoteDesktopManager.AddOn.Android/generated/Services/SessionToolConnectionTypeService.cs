/*
 * Provides session tool type descriptors and lookups by forwarding each call to
 * SessionToolTypeManager, without keeping any state of its own.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
	public class SessionToolConnectionTypeService : ISessionToolTypeService
	{
		#region Properties

		/// <summary>
		/// Both explicit Descriptors implementations return the same
		/// SessionToolTypeManager.Descriptors without a cast; the untyped one relies on array
		/// covariance to hand the typed array out as IConnectionTypeDescriptor[].
		/// </summary>
		SessionToolConnectionTypeDescriptor[] IBaseConnectionTypeService<SessionToolConnectionType, SessionToolConnectionTypeDescriptor>.Descriptors => SessionToolTypeManager.Descriptors;

		IConnectionTypeDescriptor[] IBaseConnectionTypeService.Descriptors => SessionToolTypeManager.Descriptors;
		
		public string ServiceName => "SessionToolType";

		#endregion

		#region Methods

		public SessionToolConnectionTypeDescriptor Find(SessionToolConnectionType sessionToolType, string toolSubType)
		{
			return SessionToolTypeManager.Find(sessionToolType, toolSubType);
		}

		public MacroScriptToolVisibility GetDefaultVisibility(Connection sessionToolConnection)
		{
			return SessionToolTypeManager.GetDefaultVisibility(sessionToolConnection);
		}

		/// <summary>
		/// Forwards the type and subtype pair unchanged; Find takes the same pair but returns the
		/// descriptor rather than its id.
		/// </summary>
		public string GetTypeID(SessionToolConnectionType connectionType, string connectionSubType)
		{
			return SessionToolTypeManager.GetTypeID(connectionType, connectionSubType);
		}
		#endregion
	}
}
