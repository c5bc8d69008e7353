using System.Globalization;
using System.Resources;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The application's named strings (RDResourceStrings.resx), looked up by name.
    /// </summary>
    public static class RDResourceStrings
    {
        private static readonly ResourceManager resourceManager = new ResourceManager("Daldevel.RemoteDesktopManager.RDResourceStrings", typeof(RDResourceStrings).Assembly);

        public static CultureInfo Culture { get; set; }

        public static string GetValue(string name)
        {
            return resourceManager.GetString(name, Culture);
        }
    }
}
