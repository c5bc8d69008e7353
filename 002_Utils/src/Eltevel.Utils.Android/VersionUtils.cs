/*
 * Compares Version values by major and minor, or by build as well in one overload, where OS checks
 * take Environment.OSVersion as the value. It also validates version strings and converts versions
 * to a three-part form.
 */
using System;


namespace Daldevel.Utils
{
	public class VersionUtils
	{
		public VersionUtils()
		{
		}

        #region Methods

        public static bool IsOSVersionGreater(int major, int minor)
        {
            Version value = Environment.OSVersion.Version;
            // True when the major part is higher, or equal with a higher minor; build and revision
            // are ignored. For example, OS 5.1 against (5, 0) is true, against (5, 1) is false,
            // and 6.0 against (5, 9) is true.
            return value.Major <= major ? value.Major == major && value.Minor > minor : true;
        }

        public static bool IsOSVersionGreaterOrEqualTo(int major, int minor)
        {
            Version value = Environment.OSVersion.Version;
            // Same rule as above but with an equal minor accepted, so 5.1 against (5, 1) is true.
            return value.Major <= major ? value.Major == major && value.Minor >= minor : true;
        }


        public static bool IsValid(string version)
        {
            try
            {
                Version result;
                return Version.TryParse(version, out result);
            }
            catch
            {
                //do nothing
            }

            return false;
        }


        public static bool IsVersionGreater(Version value, int major, int minor)
        {
            return value.Major <= major ? value.Major == major && value.Minor > minor : true;
        }


        public static bool IsVersionGreater(Version value, int major, int minor, int build)
        {
            // A higher major wins and a higher minor within the same major wins; otherwise the
            // result is true only when major and minor both match and build is higher. For
            // example, 2.3.5 against (2, 3, 4) is true and against (2, 4, 0) is false.
            return value.Major <= major ? value.Major != major || value.Minor <= minor ? value.Major == major && value.Minor == minor && value.Build > build : true : true;
        }


        public static bool IsVersionGreaterOrEqualTo(Version value, int major, int minor)
        {
            return value.Major <= major ? value.Major == major && value.Minor >= minor : true;
        }


        public static string ToLinuxVersion(string version)
        {
            return ToLinuxVersion(new Version(version));
        }


        public static string ToLinuxVersion(Version version)
        {
            return version.Major + "." + version.Minor + "." + version.Build;
        }


        #endregion


    }
}
