/*
 * Reports platform and build facts. Some values come from SystemManager, while the device checks
 * and OSInfo read Android's Build class directly. Every property is recomputed on each read.
 */
using Daldevel.RemoteDesktopManager.Services.Managers.SystemManager;
using System;
using System.Diagnostics;
using Android.OS;
using Daldevel.RemoteDesktopManager.Localizations;

namespace Daldevel.RemoteDesktopManager.Services
{
	public class SystemService : ISystemService
	{
		#region Properties

		public string AssemblyCompany => SystemManager.AssemblyCompany;

		public string AssemblyVersion => SystemManager.AssemblyVersion;

		public string DotNetRunTime => SystemManager.DotNetRunTime;

		public bool IsAmazonDevice
		{
			get
			{
                // The comparison ignores case, so a brand reported as "Amazon" or "AMAZON" still
                // counts as an Amazon device.
                return Build.Brand.Equals("amazon", StringComparison.OrdinalIgnoreCase);
			}
		}

		public bool IsDevelopmentComputer => SystemManager.IsDevelopmentComputer;

        public bool IsSupportedOS => true;

		public bool IsTerminalFullScreenSupported
		{
			get
			{
                return Build.Brand.Equals("samsung", StringComparison.OrdinalIgnoreCase);
			}
		}

		public bool IsThreeFingerTouchSupported
		{
			get
			{
				// Defined as the inverse of IsAmazonDevice, so any brand other than amazon reports
				// support.
				return !IsAmazonDevice;
			}
		}

		public string OSInfo
		{
			get
			{
                // The translated OSInfo template receives four values, supplied in order as format
                // arguments 0 to 3: brand, model, release version and SDK level.
                return string.Format(Translation.Value.TranslateStatic("OSInfo", this), Build.Brand, Build.Model, Build.VERSION.Release, Build.VERSION.Sdk);
			}
		}

		public Process Process => SystemManager.Process;

		public string RunningArchitectureBit => SystemManager.RunningArchitectureBit;

		public string ServiceName => "System";
		
		#endregion
	}
}
