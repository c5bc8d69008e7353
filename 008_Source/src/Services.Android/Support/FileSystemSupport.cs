/*
 * An Android support service whose three checks all pass straight to SupportManager, so this class
 * adds no rules of its own and only supplies a service name.
 */
using System;

using Services.Android;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;

namespace Services.Android.Support {
	
	internal class FileSystemSupport: ISupportService {
		
		#region Constructors
		
		public FileSystemSupport() {}
		
		#endregion
	
		#region IService Members

		/// <summary>
		/// The same fixed name is returned for every instance.
		/// </summary>
		public string ServiceName { get { return "File System Android"; } }
		
		#endregion
		#region ISupportService Members
		public bool IsAddSupport(IConnectionTypeDescriptor @descriptor)
		{
			return SupportManager.IsAddSupport(@descriptor);
		}
		
		
		public bool IsSubTypeSupported(System.String @subType)
		{
			return SupportManager.IsSubTypeSupported(@subType);
		}
		
		public bool IsSupported(IConnectionTypeDescriptor @descriptor)
		{
			return SupportManager.IsSupported(@descriptor);
		}
		#endregion
	}
}
