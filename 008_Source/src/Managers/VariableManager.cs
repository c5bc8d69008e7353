using System;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Expands the variables in paths and values.
    /// </summary>
    public static class VariableManager
    {
        public static string ExpandEnvironmentVariables(string value)
        {
            return string.IsNullOrEmpty(value) ? value : Environment.ExpandEnvironmentVariables(value);
        }
    }
}
