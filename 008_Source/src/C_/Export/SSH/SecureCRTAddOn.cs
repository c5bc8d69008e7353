/*
 * A terminal session add-on that declares its capabilities, lists running client processes and
 * reads a saved session's host name from disk. GetHost picks the shared sessions directory when
 * one is given and LocalSessionFolder otherwise. It passes that root to GetHostFromFolder, which
 * opens <root>/Sessions/<name>.ini and scans it line by line. Every failure along that path, from
 * missing arguments to an I/O exception, ends in null rather than an error. CreateEditor throws
 * PlatformNotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Daldevel.RemoteDesktopManager;

namespace RemoteDesktopManager.AddOn.SecureCRTAddOn
{
    /// <summary>
    /// Provides a SecureCRT SSH addon.
    /// </summary>
    public class SecureCRTAddOn : BaseSessionAddOn3
    {

        public const string ADDON_ID = "{7B177B79-1C21-453c-A7B8-64C523C21CDE}";
        private const string MAC_EXECUTABLE_PATH = "Contents/MacOS/SecureCRT";

        #region Constructors

        public SecureCRTAddOn() : base()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Fallback root for GetHost. As an empty string, it makes GetHostFromFolder return null
        /// straight away.
        /// </summary>
        public static string LocalSessionFolder
        {
            get { return String.Empty; }
        }

        /// <summary>
        /// This add-on description.
        /// </summary>
        public override string AddOnDescription
        {
            get { return "SSH connector for SecureCRT."; }
        }

        /// <summary>
        /// This add-on unique ID.
        /// </summary>
        public override Guid AddOnID
        {
            get { return new Guid(SecureCRTAddOn.ADDON_ID); }
        }

        /// <summary>
        /// Idicates which type of connection this add-on is about.
        /// </summary>
        public override SessionAddOnConnectionCategory ConnectionCategory
        {
            get { return SessionAddOnConnectionCategory.Terminal; }
        }

        /// <summary>
        /// Provides this add-on name.
        /// </summary>
        public override String Name
        {
            get
            {
                return "SecureCRT";
            }
        }

        /// <summary>
        /// This add-on support embedded connections.
        /// </summary>
        public override bool SupportEmbedded
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// This add-on support pre connect.
        /// </summary>
        public override bool SupportPreConnect
        {
            get
            {
                return true;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// A null or empty shared directory falls back to LocalSessionFolder. Any other value is
        /// used as given; whether it exists is checked later, in GetHostFromFolder.
        /// </summary>
        public static String GetHost(String sharedSessionsDirectory, String sessionName)
        {
            if (String.IsNullOrEmpty(sharedSessionsDirectory))
                return GetHostFromFolder(LocalSessionFolder, sessionName);
            else
                return GetHostFromFolder(sharedSessionsDirectory, sessionName);
        }

        public override ISessionEditorUserControl CreateEditor()
        {
            throw new PlatformNotSupportedException();
        }

        /// <summary>
        /// Gets an array of every application instances.
        /// </summary>
        /// <returns></returns>
        public override Process[] GetOpenedConnections()
        {
            List<Process> list = new List<Process>();
            Process[] process;

            // Matches on the process name without extension. Running instances are copied into the
            // list, and an empty array, not null, is returned when none is running.
            process = Process.GetProcessesByName("SecureCRT");
            if (process.Length > 0)
                list.AddRange(process);

            return list.ToArray();
        }

        private static String GetHostFromFolder(String rootDirectroy, String sessionName)
        {
            try
            {
                if (String.IsNullOrEmpty(rootDirectroy))
                    return null;

                if (String.IsNullOrEmpty(sessionName))
                    return null;

                // Session files sit in a Sessions subfolder of the root; for example, root
                // D:\Shared and session web01 give D:\Shared\Sessions\web01.ini.
                rootDirectroy = Path.Combine(rootDirectroy, "Sessions");

                if (!Directory.Exists(rootDirectroy))
                    return null;

                string path = Path.Combine(rootDirectroy, sessionName + ".ini");

                if (!File.Exists(path))
                    return null;

                // Reads the whole file at once. The first line that contains both S:"HOSTNAME" and
                // D:"VALUE" after upper-casing decides the result, and later lines are never
                // examined.
                foreach (string line in File.ReadAllLines(path))
                {
                    if (line.ToUpper().Contains("S:\"HOSTNAME\""))
                    {
                        if (line.ToUpper().Contains("D:\"VALUE\""))
                        {
                            // Takes the text after the first '=' and trims it, so a matching line
                            // ending in "= host1 " gives "host1". With no '=', IndexOf returns -1,
                            // the substring starts at 0 and the whole trimmed line is returned.
                            string text = line.Substring(line.IndexOf("=") + 1).Trim();

                            // An empty value ends the search with null; later lines are not tried.
                            if (String.IsNullOrEmpty(text))
                                return null;

                            else
                                return text;
                        }
                    }
                }

                return null;
            }
            catch
            {
                // Any exception, such as an access or I/O error while reading, is swallowed and
                // reported as null, the same as "not found".
                return null;
            }
        }

        #endregion
    }
}
