/*
 * Builds two identity strings from Android build information: the machine name joins manufacturer,
 * model and serial with underscores, and the user name is "Android_" plus the release string and
 * the name of the running SDK level.
 */
using Java.Lang;

namespace Daldevel.Utils.Android
{
	public static class EnvironmentUtils
	{
		public static string MachineName
		{
			get
			{
				string machineName = $"{(global::Android.OS.Build.Manufacturer)}_{(global::Android.OS.Build.Model)}_{(global::Android.OS.Build.Serial)}";

				return machineName;
			}
		}

		public static string UserName
		{
			get
			{
				string apiLevel = string.Empty;

				// Scans the enum for the value equal to the running SDK level; if none matches,
				// apiLevel stays empty and the name ends with an underscore.
				foreach (global::Android.OS.BuildVersionCodes version in System.Enum.GetValues(typeof(global::Android.OS.BuildVersionCodes)))
				{
					if (version == global::Android.OS.Build.VERSION.SdkInt)
					{
						apiLevel = $"{version}";
						break;
					}
				}

				string userName = $"Android_{(global::Android.OS.Build.VERSION.Release)}_{apiLevel}";
				
				return userName;
			}
		}
	}
}
