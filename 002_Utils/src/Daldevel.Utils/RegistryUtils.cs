/*
 * Maps registry root names to fixed enum values and offers a string lookup that returns
 * String.Empty whatever key, subkey or name is passed.
 */
namespace Daldevel.Utils
{
	public class RegistryUtils
	{
		public RegistryUtils()
		{
		}


        public static string GetStringValue(RegistryKeyEnum registryKey, string subKey, string name)
        {
            return string.Empty;
        }

        public enum RegistryKeyEnum
        {
            LocalMachine = 0,
            ClassesRoot = 1,
            CurrentConfig = 2,
            CurrentUser = 3,
            DynData = 4
        }
    }
}
