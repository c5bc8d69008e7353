using System.Diagnostics;
using System.Reflection;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System.IO;
using Android.Content;
using Daldevel.Utils;
using Daldevel.Utils.Android;

namespace Daldevel.RemoteDesktopManager.Services.Managers.SystemManager
{
    public static class SystemManager
    {
        #region Properties


        /// <summary>
        /// True only when an override is set and equals True. Both None and any other override
        /// value give false.
        /// </summary>
        public static bool IsDevelopmentComputer
        {
            get
            {
                if (OptionManager.IsDevelopmentComputerOverride != OptionManager.IsDevelopmentComputerOverrideValue.None)
                {
                    return OptionManager.IsDevelopmentComputerOverride == OptionManager.IsDevelopmentComputerOverrideValue.True;
                }
                return false;
            }
        }
        #endregion

        #region Methods!
        /// <summary>
        /// Returns the package's VersionName, or an empty string when the package manager, the
        /// package name or the package info is null. The flags value 0 asks Android for basic
        /// package info only.
        /// </summary>
        private static string GetPackageVersion()
        {
                if (ApplicationUtils.GetApplicationContext().PackageManager != null)
                {
                    if (Android.App.Application.Context.ApplicationInfo.PackageName != null)
                    {
                        var info = ApplicationUtils.GetApplicationContext().PackageManager.GetPackageInfo(Android.App.Application.Context.ApplicationInfo.PackageName, 0);

                        if (info != null)
                        {
                            return info.VersionName;
                        }
                    }
                }

                return string.Empty;
        }
        #endregion

        #region Assembly Properties

        public static string AssemblyCompany
        {
            get
            {
                // The null test means an empty string, stored when the attribute is absent, is
                // cached too, so the lookup runs at most once.
                if (_AssemblyCompany == null)
                {
                    // Reads from the entry assembly and uses only the first matching attribute.
                    var company = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
                    if (company.Length == 0)
                    {
                        _AssemblyCompany = string.Empty;
                    }
                    else
                    {
                        _AssemblyCompany = ((AssemblyCompanyAttribute)company[0]).Company;
                    }
                }
                return _AssemblyCompany;
            }
        }
        private static string _AssemblyCompany;

        public static string AssemblyCopyright
        {
            get
            {
                if (_AssemblyCopyright == null)
                {
                    var copyright = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                    if (copyright.Length == 0)
                    {
                        _AssemblyCopyright = string.Empty;
                    }
                    else
                    {
                        _AssemblyCopyright = ((AssemblyCopyrightAttribute)copyright[0]).Copyright;
                    }
                }
                return _AssemblyCopyright;
            }
        }
        private static string _AssemblyCopyright;




        /// <summary>
        /// Returns the directory part of AssemblyExecutingLocation, or an empty string when no
        /// location could be found.
        /// </summary>
        public static string AssemblyExecutingDirectory
        {
            get
            {
                var location = AssemblyExecutingLocation;
                if (string.IsNullOrEmpty(location))
                {
                    return string.Empty;
                }
                else
                {
                    return Path.GetDirectoryName(location);
                }
            }
        }

        /// <summary>
        /// Tries three sources in order: the executing assembly's location, then
        /// FileManager.ExecutablePath, then the entry assembly's location. The last one is returned
        /// even if it is empty.
        /// </summary>
        public static string AssemblyExecutingLocation
        {
            get
            {
                var location = Assembly.GetExecutingAssembly().Location;

                if (string.IsNullOrEmpty(location))
                {
                    location = FileManager.ExecutablePath;
                }

                if (string.IsNullOrEmpty(location))
                {
                    return Assembly.GetEntryAssembly().Location;
                }
                else
                {
                    return location;
                }
            }
        }

        public static string AssemblyProduct
        {
            get
            {
                if (_AssemblyProduct == null)
                {
                    var product = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                    if (product.Length == 0)
                    {
                        _AssemblyProduct = string.Empty;
                    }
                    else
                    {
                        _AssemblyProduct = ((AssemblyProductAttribute)product[0]).Product;
                    }

                }
                return _AssemblyProduct;
            }
        }
        private static string _AssemblyProduct;



        public static string AssemblyVersion
        {
            // GetPackageVersion returns an empty string rather than null on failure, so the ??
            // caches that result as well and the package lookup is not repeated.
            get { return _AssemblyVersion??(_AssemblyVersion = GetPackageVersion()); }
        }
        private static string _AssemblyVersion;


        public static string DotNetRunTime
        {
            get
            {
                // Takes the name of the folder that holds the core library. For a core library at
                // X/Y/lib.dll, this yields Y.
                return Path.GetFileName(Path.GetDirectoryName(typeof(object).Assembly.Location));
            }
        }

        public static string DotNetRunTimeLabel
        {
            get
            {
                // Inserts the runtime folder name into the localized label format.
                return string.Format(UIResources.lblDotNetRunTimeLabel, DotNetRunTime);
            }
        }



        public static Process Process
        {
            get
            {
                if (_Process == null)
                {
                    // The same Process instance is reused for the whole app lifetime. Its cached
                    // readings, such as memory figures, stay stale until Refresh is called on it.
                    _Process = Process.GetCurrentProcess();
                }
                return _Process;
            }
        }
        private static Process _Process;

        public static string RunningArchitectureBit
        {
            get
            {
                // Empty when running as x86 and "64" otherwise, so it can be appended directly as
                // a suffix.
                return (SystemUtils.RunningInX86 ? "" : "64");
            }
        }




        #endregion

     
    }
}
