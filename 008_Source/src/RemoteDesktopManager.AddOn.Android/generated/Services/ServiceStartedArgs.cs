/*
 * Carries the service passed to the constructor and exposes it unchanged and read-only through
 * Service.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Services
{
	public class ServiceStartedArgs : EventArgs
	{
		private IService service;

		public ServiceStartedArgs(IService theService)
		{
			this.service = theService;
		}

		public IService Service => service;
	}
}
