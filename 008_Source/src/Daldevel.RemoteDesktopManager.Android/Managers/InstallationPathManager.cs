/*
 * Checks whether an external application that a connection type depends on can be found on disk,
 * and reads and writes where it is installed. Paths gathers the installation infos of every
 * connection type descriptor on each read, and Find picks one of them by name. GetPaths reads the
 * configured location, falling back to the first existing default directory. EnsureConfigured
 * tries stored and default directories through CheckFileNameIsValid. Save writes the location and
 * executable override back into the shared options and persists them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    //Manager to test if a connection can be done to a given type using the defaults, configured or custom argument paths.
    public static class InstallationPathManager
    {
        #region Public Methods

        /// <summary>
        /// Variables in basePath are expanded first, so callers may pass raw or expanded paths.
        /// When no check file names are listed, any directory is accepted. Otherwise each name is
        /// tried in order, then an override stored in options for this name. The
        /// customExecutableOverride argument is used only when no stored override exists.
        /// </summary>
        public static bool CheckFileNameIsValid(string basePath, InstallationPathInfo installationPathInfo, string customExecutableOverride)
        {
            basePath = VariableManager.ExpandVariables(basePath);

            if (ArrayUtils.IsNullOrEmpty(installationPathInfo.CheckFileNames))
            {
                return true; // No filename to check with, always valid
            }
            else
            {
                foreach (var checkFileName in installationPathInfo.CheckFileNames)
                {
                    var fullPath = basePath.CombinePath(checkFileName);

                    if (File.Exists(fullPath))
                    {
                        return true;
                    }
                    else if (fullPath.EndsWith($".{MacPortablePlatform.PlatformPortableName}", StringComparison.Ordinal))
                    {
                        if(File.Exists(fullPath.CombinePath($"Contents/MacOS/{MacPortablePlatform.PlatformPortableName}")))
                            return true;
                    }
                }

                // When a stored override exists, its result is returned and the argument is never
                // tried.
                string overridenFileName = GetExecutableOverride(installationPathInfo.Name);

                if (!string.IsNullOrEmpty(overridenFileName))
                {
                    return File.Exists(basePath.CombinePath(overridenFileName));
                }
                else if (!string.IsNullOrEmpty(customExecutableOverride))
                {
                    return File.Exists(basePath.CombinePath(customExecutableOverride));
                }
            }

            return false;
        }


        /// <summary>
        /// Builds a new array on every read, in descriptor order, with nothing cached, so each call
        /// to Find repeats this flattening.
        /// </summary>
        public static InstallationPathInfo[] Paths
        {
            get
            {
                List<InstallationPathInfo> list = new List<InstallationPathInfo>();

                foreach (IConnectionTypeDescriptor connectionTypeDescriptor in ApplicationManager.ConnectionTypeDescriptors)
                {
                    foreach (var installationPathInfo in connectionTypeDescriptor.InstallationPathInfos)
                    {
                        list.Add(installationPathInfo);
                    }
                }

                return list.ToArray();
            }
        }

        public static bool CheckFileNameIsValid(string basePath, InstallationPathInfo installationPathInfo)
        {
            return CheckFileNameIsValid(basePath, installationPathInfo, null);
        }

        public static bool EnsureConfigured(string name)
        {
            return EnsureConfigured(name, true);
        }

        /// <summary>
        /// Returns false for an unknown name or when there are no path values. A non-empty path
        /// counts only if the directory exists and holds an expected file. Default paths are tried
        /// only for values that expand to nothing, so a configured but wrong path does not fall
        /// back to the defaults.
        /// </summary>
        public static bool EnsureConfigured(string name, bool prompt)
        {
            InstallationPathInfo ipi = Find(name);

            if (ipi == null)
                return false;

            foreach (var pathValue in ipi.PathValue)
            {
                // Trimming illegal characters can reduce a value to an empty string, which then
                // selects the defaults branch below.
                var path = VariableManager.ExpandVariables(pathValue.NullToEmpty()).TrimIllegalPathChars();

                if (!string.IsNullOrEmpty(path))
                {
                    if (Directory.Exists(path) && CheckFileNameIsValid(path, ipi))
                    {
                        return true;
                    }
                }

                if (string.IsNullOrEmpty(path) && ipi.DefaultPaths != null)
                {
                    foreach (var defaultPath in ipi.DefaultPaths)
                    {
                        var defPath = VariableManager.ExpandVariables(defaultPath).TrimIllegalPathChars();

                        if (Directory.Exists(defPath) && CheckFileNameIsValid(defPath, ipi))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Case-sensitive equality; the first match wins if names repeat, and null is returned when
        /// none match.
        /// </summary>
        public static InstallationPathInfo Find(string name)
        {
            foreach (InstallationPathInfo info in Paths)
            {
                if (info.Name == name)
                    return info;
            }

            return null;
        }

        /// <summary>
        /// Exact name match against the options list; null when no override is stored.
        /// </summary>
        public static string GetExecutableOverride(string applicationName)
        {
            foreach (var executableOverride in OptionManager.Options.ExecutableOverrideArray)
            {
                if (executableOverride.Name == applicationName)
                    return executableOverride.Path;
            }

            return null;
        }

        /// <summary>
        /// Returns null for an unknown name. With select false, the first path is returned even
        /// when several are configured. With select true and more than one path, the result is
        /// null.
        /// </summary>
        public static string GetPath(string name, bool fullPath, bool withDefault, bool select)
        {
            InstallationPathInfo installationPathInfo = Find(name);

            if (installationPathInfo == null)
                return null;

            var paths = GetPaths(installationPathInfo, fullPath, withDefault);

            if (paths.Length == 0)
                return string.Empty;
            else if (paths.Length == 1 || !select)
                return paths[0];

            return null;
        }

        public static string[] GetPaths(string name, bool fullPath, bool withDefault)
        {
            InstallationPathInfo installationPathInfo = Find(name);

            return installationPathInfo == null
                       ? null
                       : GetPaths(installationPathInfo, fullPath, withDefault);
        }

        /// <summary>
        /// For a non-null info the result always has at least one element: the configured value
        /// split on ';', the first default directory that exists, or a single empty string. When
        /// OptionPropertyName is null, the value comes from the first custom installation path
        /// entry with the same name. Otherwise it comes from the options property of that name,
        /// read by reflection.
        /// </summary>
        public static string[] GetPaths(InstallationPathInfo installationPathInfo, bool fullPath, bool withDefault)
        {
            if (installationPathInfo == null)
                return null;

            string value;

            if (installationPathInfo.OptionPropertyName == null)
            {
                foreach (Option.CustomInstallationPath ip in OptionManager.Options.CustomInstallationPathArray)
                {
                    if (ip.Name != installationPathInfo.Name)
                        continue;

                    if (string.IsNullOrEmpty(ip.Path))
                    {
                        if (withDefault)
                        {
                            if (installationPathInfo.DefaultPaths == null)
                                return new string[] { string.Empty };

                            // Defaults are expanded but not trimmed, and only directory existence
                            // is checked, not the expected file names.
                            var existingDefaultPath = installationPathInfo.DefaultPaths.Select(VariableManager.ExpandVariables).FirstOrDefault(p => Directory.Exists(p));
                            if (!string.IsNullOrEmpty(existingDefaultPath))
                            {
                                return new string[] { existingDefaultPath };
                            }
                        }

                        return new string[] { string.Empty };
                    }

                    return SplitPath(ip.Path, fullPath);
                }

                if (withDefault)
                {
                    if (installationPathInfo.DefaultPaths == null)
                        return new string[] { string.Empty };

                    var existingDefaultPath = installationPathInfo.DefaultPaths.Select(VariableManager.ExpandVariables).FirstOrDefault(p => Directory.Exists(p));
                    if (!string.IsNullOrEmpty(existingDefaultPath))
                    {
                        return new string[] { existingDefaultPath };
                    }
                }

                return new string[] { string.Empty };
            }

            // A property value that is not a string becomes null through the as cast and is
            // handled like an empty value.
            value = ReflectionUtils.GetPropertyValue(OptionManager.Options, installationPathInfo.OptionPropertyName) as string;
            if (string.IsNullOrEmpty(value))
            {
                if (withDefault)
                {
                    if (installationPathInfo.DefaultPaths == null)
                        return new string[] { string.Empty };

                    var existingDefaultPath = installationPathInfo.DefaultPaths.Select(VariableManager.ExpandVariables).FirstOrDefault(p => Directory.Exists(p));
                    if (!string.IsNullOrEmpty(existingDefaultPath))
                    {
                        return new string[] { existingDefaultPath };
                    }
                }

                return new string[] { string.Empty };
            }

            return SplitPath(value, fullPath);
        }

        /// <summary>
        /// The installation path change only updates the in-memory options. SaveExecutableOverride
        /// then calls SaveOptions, so both changes are stored by that single call.
        /// </summary>
        public static void Save(InstallationPathInfo installationPathInfo, string path, string executableOverride)
        {
            if (installationPathInfo == null)
                return;

            SaveInstallationPath(installationPathInfo, path);
            SaveExecutableOverride(installationPathInfo, executableOverride);
        }

        /// <summary>
        /// Empty segments are kept, so "a;;b" gives ["a", "", "b"] and null gives [""]. With
        /// fullPath, each non-empty segment is expanded, trimmed and made absolute, and one that
        /// trims to nothing becomes empty.
        /// </summary>
        public static string[] SplitPath(string path, bool fullPath)
        {
            string[] paths = path.NullToEmpty().Split(';');

            if (fullPath)
            {
                for (int i = 0; i < paths.Length; i++)
                {
                    if (!string.IsNullOrEmpty(paths[i]))
                    {
                        string fp = VariableManager.ExpandVariables(paths[i]).TrimIllegalPathChars();
                        if (string.IsNullOrEmpty(fp))
                        {
                            paths[i] = string.Empty;
                        }
                        else
                        {
                            paths[i] = GetFullPath(fp);
                        }
                    }
                }
            }

            return paths;
        }

        #endregion


        #region Private Methods

        /// <summary>
        /// An empty base returns the file name and an empty file name returns the base, so
        /// FileUtils.Combine only ever sees two non-empty parts.
        /// </summary>
        private static string CombinePath(this string basePath, string fileName)
        {
            if (string.IsNullOrEmpty(basePath))
            {
                return fileName;
            }

            if (string.IsNullOrEmpty(fileName))
            {
                return basePath;
            }

            return FileUtils.Combine(basePath, fileName);
        }

        /// <summary>
        /// Any exception from Path.GetFullPath, such as for a malformed path, is swallowed and the
        /// input is returned unchanged.
        /// </summary>
        private static string GetFullPath(string filePath)
        {
            try
            {
                return Path.GetFullPath(filePath);
            }
            catch
            {
                return filePath;
            }
        }

        /// <summary>
        /// An empty override removes the first stored override with this name. A non-empty one
        /// updates the first match or appends a new entry. Options are saved for every non-null
        /// info, even when nothing changed.
        /// </summary>
        private static void SaveExecutableOverride(InstallationPathInfo installationPathInfo, string executableOverride)
        {
            if (installationPathInfo == null)
                return;

            if (string.IsNullOrEmpty(executableOverride))
            {
                for (int i = 0; i < OptionManager.Options.ExecutableOverrideArray.Length; i++)
                {
                    if (OptionManager.Options.ExecutableOverrideArray[i].Name == installationPathInfo.Name)
                    {
                        OptionManager.Options.ExecutableOverrideList.RemoveAt(i);
                        break;
                    }
                }
            }
            else
            {
                Option.CustomInstallationPath customInstallationPath = null;

                foreach (Option.CustomInstallationPath ci in OptionManager.Options.ExecutableOverrideArray)
                {
                    if (ci.Name != installationPathInfo.Name)
                        continue;

                    customInstallationPath = ci;
                    break;
                }

                if (customInstallationPath == null)
                {
                    customInstallationPath = new Option.CustomInstallationPath();
                    customInstallationPath.Name = installationPathInfo.Name;
                    OptionManager.Options.ExecutableOverrideList.Add(customInstallationPath);
                }

                customInstallationPath.Path = executableOverride;
            }

            OptionManager.SaveOptions(false);
        }

        /// <summary>
        /// Writes where GetPaths reads. When OptionPropertyName is null, it updates the first
        /// matching custom entry or appends one; otherwise it sets the named options property by
        /// reflection.
        /// </summary>
        private static void SaveInstallationPath(InstallationPathInfo installationPathInfo, string path)
        {
            if (installationPathInfo == null)
                return;

            if (installationPathInfo.OptionPropertyName == null)
            {
                foreach (Option.CustomInstallationPath ip in OptionManager.Options.CustomInstallationPathArray)
                {
                    if (ip.Name == installationPathInfo.Name)
                    {
                        ip.Path = path;
                        return;
                    }
                }

                // Not found, create a new one
                OptionManager.Options.CustomInstallationPathList.Add(new Option.CustomInstallationPath() { Name = installationPathInfo.Name, Path = path });

            }
            else
            {
                ReflectionUtils.SetPropertyValue(OptionManager.Options, installationPathInfo.OptionPropertyName, path);
            }
        }

        #endregion
    }
}
