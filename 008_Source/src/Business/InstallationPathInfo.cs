using System.Linq;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Where a client application is looked for: its name, the files that show it is installed there, the folders it
    /// is installed in by default and the option that holds the folder the user chose.
    /// </summary>
    public class InstallationPathInfo
    {
        public InstallationPathInfo(string optionPropertyName, string checkFileName, ConnectionType connectionType, string name, string defaultPath, string alternatePath,
            string label, string arguments, string baseDirectory, IImage smallImage, IImage largeImage, bool isFolder, bool isAddOn, bool isOptional)
        {
            OptionPropertyName = string.IsNullOrEmpty(optionPropertyName) ? null : optionPropertyName;
            CheckFileNames = string.IsNullOrEmpty(checkFileName) ? new string[0] : new[] { checkFileName };
            Name = name;
            DefaultPaths = new[] { defaultPath, alternatePath, baseDirectory }.Where(p => !string.IsNullOrEmpty(p)).ToArray();
        }

        public string Name { get; private set; }

        public string[] CheckFileNames { get; private set; }

        public string[] DefaultPaths { get; private set; }

        public string OptionPropertyName { get; private set; }

        /// <summary>
        /// The folders configured for the application (one empty value when none is).
        /// </summary>
        public string[] PathValue
        {
            get { return InstallationPathManager.GetPaths(this, false, false); }
        }
    }
}
