/*
 * Builds the plain-text diagnostic report and its data source section from the state held by the
 * connection, offline, security, option and data source managers. CreateDiagnosticReport writes
 * environment and permission flags, then appends the output of CreateDataSourceAnalysis, and adds
 * the repositories list only when more than one repository exists. The private helpers each return
 * one figure: a count over ConnectionManager.Connections, a byte size, or a Boolean shown as the
 * enabled or disabled label. Measuring the data source size exports every connection to a
 * temporary file, so building the analysis writes and deletes a file on disk.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using OpenMcdf;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class DiagnosticManager
    {
        /// <summary>
        /// Returns a multi-line block of counts, sizes and cache versions for the current data
        /// source, with blank lines between groups; it is appended as one piece to the diagnostic
        /// report.
        /// </summary>
        public static string CreateDataSourceAnalysis()
        {
            StringBuilder datasSourceAnalysis = new StringBuilder();

            datasSourceAnalysis.AppendLine("Datasource Id: " + ConnectionManager.DataSource.ID);
            datasSourceAnalysis.AppendLine("Datasource type: " + ConnectionManager.DataSource.TypeName);

            //Calculate data source size
            StringBuilder sb_dsSize = datasSourceAnalysis.AppendLine("Datasource size: " + FormatManager.FormatByteToString(GetDataSourceSize(), false));
            datasSourceAnalysis.AppendLine("Serialized DataSourceEntity size: " + FormatManager.FormatByteToString(GetSerializedDataSourceEntity(), false));

            // Reports 0 bytes when there is no saved user override string.
            StringBuilder sb_connectionOverridateSize = datasSourceAnalysis.AppendLine("Connection override size: " + FormatManager.FormatByteToString(GetConnectionOverridateSize(), false));

            // The first word is the Auto result; for example, when Auto is allowed the line reads
            // like "True (Current mode X with engine Y)", and when neither Auto nor AskFirstTime
            // is allowed it is just "False".
            String mode = OfflineManager.AllowOffline(OfflineMode.Auto).ToString();
            if (OfflineManager.AllowOffline(OfflineMode.Auto))
            {
                mode += " (Current mode " + OfflineManager.OfflineMode + " with engine " + OfflineManager.OfflineEngineType + ")";
            }
            else if (OfflineManager.AllowOffline(OfflineMode.AskFirstTime))
            {
                mode += " (Current mode " + OfflineManager.OfflineMode + " with engine " + OfflineManager.OfflineEngineType + ")";
            }

            datasSourceAnalysis.AppendLine("Allow Offline: " + mode);
            datasSourceAnalysis.AppendLine(string.Empty);

            // Connections.Length counts loaded entries while ItemCount is the row count, so the
            // two can differ.
            StringBuilder sb_connectionCount = datasSourceAnalysis.AppendLine(string.Format("Connection entries: {0} - Number of data rows: {1}", ConnectionManager.Connections.Length, ConnectionManager.ItemCount));
            StringBuilder sb_sessionCount = datasSourceAnalysis.AppendLine(string.Format("Session connections: {0}", ConnectionManager.SessionCount));
            StringBuilder sb_dataEntryCount = datasSourceAnalysis.AppendLine(string.Format("Data entries: {0}", ConnectionManager.DataEntryCount));
            datasSourceAnalysis.AppendLine(string.Format("Credentials: {0}", ConnectionManager.CredentialCount));
            StringBuilder sb_subConnectionCount = datasSourceAnalysis.AppendLine(string.Format("Sub connections: {0}", ConnectionManager.SubConnectionCount));
            StringBuilder sb_documentCount = datasSourceAnalysis.AppendLine(string.Format("Documents: {0}", ConnectionManager.DocumentCount));
            StringBuilder sb_contactCount = datasSourceAnalysis.AppendLine(string.Format("Contacts: {0}", ConnectionManager.ContactCount));
            // Sum of the six counts written just above; script tools and groups are left out,
            // which is why the label calls it an underestimate.
            int dataCalculation = ConnectionManager.SessionCount + ConnectionManager.DataEntryCount + ConnectionManager.CredentialCount + ConnectionManager.SubConnectionCount + ConnectionManager.DocumentCount + ConnectionManager.ContactCount;
            StringBuilder sb_dataEntryCount1 = datasSourceAnalysis.AppendLine(string.Format("Data count (underestimate): {0}", dataCalculation));
            StringBuilder sb_NewLigne = datasSourceAnalysis.AppendLine(string.Empty);
            StringBuilder sb_SessionScriptToolCount = datasSourceAnalysis.AppendLine(string.Format("Session script tool: {0}", ConnectionManager.SessionScriptToolCount));
            StringBuilder sb_GroupCount = datasSourceAnalysis.AppendLine(string.Format("Group: {0}", ConnectionManager.GroupCount));
            // Adds script tools and groups but removes sub connections; for example, with 10
            // sessions, 5 data entries, 3 credentials, 2 sub connections, 1 document, 0 contacts,
            // 4 script tools and 6 groups, the first sum is 21 and this one is 21 + 4 + 6 - 2 =
            // 29.
            int dataCalculationWithOthers = dataCalculation + ConnectionManager.SessionScriptToolCount + ConnectionManager.GroupCount - ConnectionManager.SubConnectionCount;
            StringBuilder sb_dataEntryCount2 = datasSourceAnalysis.AppendLine(string.Format("Data count: {0}", dataCalculationWithOthers));
            datasSourceAnalysis.AppendLine(string.Empty);

            StringBuilder sb_virtualCount = datasSourceAnalysis.AppendLine(string.Format("Virtual group: {0}", GroupConnectionTypeManager.VirtualGroupCount));
            StringBuilder sb_ImageCount = datasSourceAnalysis.AppendLine(string.Format("Connections with images: {0}", GetImageCount()));
            datasSourceAnalysis.AppendLine(string.Format("Connections with description or secure note: {0}", GetDescriptionCount()));
            datasSourceAnalysis.AppendLine(string.Empty);

            datasSourceAnalysis.AppendLine(string.Format("Connection cache version: {0}", DataSourceService.DataSource.ConnectionCacheVersion.ToHex()));
            // Only advanced data sources report server cache versions, and the two lines appear
            // only when exactly two versions come back, the first being data and the second
            // session.
            if (DataSourceService.DataSource.IsAdvancedDataSource)
            {
                byte[][] jetCacheVersions = DataSourceService.DataSource.GetServerVersions();
                if (!ArrayUtils.IsNullOrEmpty(jetCacheVersions) && jetCacheVersions.Length == 2)
                {
                    StringBuilder sb_jetVersion = datasSourceAnalysis.AppendLine(string.Format("Data cache version: {0}", jetCacheVersions[0].ToHex()));
                    datasSourceAnalysis.AppendLine(string.Format("Session cache version: {0}", jetCacheVersions[1].ToHex()));
                }
            }

            var analysis = datasSourceAnalysis.ToString();

            return analysis;
        }

        /// <summary>
        /// Builds the full report text, including the data source analysis and, when several
        /// repositories exist, the repositories section.
        /// </summary>
        public static string CreateDiagnosticReport()
        {
            var currentThread = Thread.CurrentThread;
            var currentUiCulture = currentThread.CurrentUICulture;

            try
            {
                // The UI culture is switched to invariant for the whole build and restored in the
                // finally block even if a step throws, so culture-dependent lookups made here do
                // not leave the thread's culture changed.
                currentThread.CurrentUICulture = CultureInfo.InvariantCulture;

                var diagnosticReport = new StringBuilder();

                diagnosticReport.AppendLine("Remote Desktop Manager Diagnostic Report:");

                diagnosticReport.AppendLine();

                diagnosticReport.AppendLine(string.Format("{0}: {1}", SystemUtils.OSInfo, FormatBoolean(SystemUtils.IsWindowsXPOrBetter)));
                diagnosticReport.AppendLine(string.Format("{0}: {1}", UIResources.lblIsAdministrator, FormatBoolean(SecurityManager.IsAdministrator)));
                // Non-advanced or missing data sources yield false; otherwise the security flag is
                // used, and the == true test below turns a null result into false.
                bool? boxedCanManageDataSource = ConnectionManager.DataSource?.IsAdvancedDataSource == true ? ConnectionManager.DataSource?.Security.IsSystemAdministrator : false;
                diagnosticReport.AppendLine(string.Format("{0}: {1}", UIResources.lblIsSystemAdministrator, FormatBoolean(boxedCanManageDataSource == true)));
                // The && short-circuits, so Security is only read when the data source is
                // advanced.
                bool? boxedIsDatabaseAdministrator = ConnectionManager.DataSource?.IsAdvancedDataSource == true && //Make sure datasource supports advancedDataSource
                    ConnectionManager.DataSource.Security.IsDatabaseAdministrator;
                diagnosticReport.AppendLine(string.Format("{0}: {1}", UIResources.lblIsDatabaseAdministrator, FormatBoolean(boxedIsDatabaseAdministrator == true)));
                diagnosticReport.AppendLine(string.Format("{0}: {1}", UIResources.lblIsElevatedPrivilege, FormatBoolean(SystemUtils.IsElevatedPrivilege)));
                // Produces for example "[Session Id: 2] - " followed by the enabled label, or just
                // " - " followed by the disabled label outside terminal services.
                var sb_isRunningInTerminalServices = diagnosticReport.AppendLine(string.Format("{0}: {1} - {2}", UIResources.lblIsRunningInTerminalServices, GetTerminalSessionIDValue(), FormatBoolean(SystemUtils.IsRunningInTerminalServices)));
                var sb_isInternetConnected = diagnosticReport.AppendLine(string.Format("{0}: {1}", UIResources.lblIsInternetConnected, FormatBoolean(ApplicationService.IsInternetConnected)));
                diagnosticReport.AppendLine(string.Format("{0}: {1}", UIResources.lblAllowMultiInstance, FormatBoolean(OptionManager.Options.AllowMultiInstance)));
                var sb_isAddonInfoAvailable = diagnosticReport.AppendLine(string.Format("{0}: {1}", UIResources.lblAddonInfoAvailable, FormatBoolean(IsAddonInfoAvailable())));
                // Drag and drop is reported enabled only when neither the user options nor the
                // data source settings disable it and the security manager allows it.
                var sb_isDragAndDropSupported = diagnosticReport.AppendLine(string.Format("{0}: {1}", UIResources.lblAllowDragAndDrop, FormatBoolean((!OptionManager.Options.DisableDragAndDrop) && !DataSourceService.DataSourceSettings.DisableDragAndDrop && SecurityManager.AllowDragAndDrop)));
                var sb_ConnectionterminalServicesCompatibilityMode = diagnosticReport.AppendLine(string.Format("{0}: {1}", UIResources.lblAutoRefresh, FormatBoolean(DataSourceService.DataSource.IsAutoRefreshSupported)));
                // Interval and ping method are meaningful only when auto refresh is supported, so
                // they are skipped otherwise.
                if (DataSourceService.DataSource.IsAutoRefreshSupported)
                {
                    diagnosticReport.AppendLine(string.Format("{0}: {1}", UIResources.lblAutoRefreshInterval, DataSourceService.DataSource.AutoRefreshInterval));
                    var sb_whitePageUri1 = diagnosticReport.AppendLine(string.Format("{0}: {1}", UIResources.lblPingOnlineMethod, LocalizationManager.GetEnumText(DataSourceService.DataSource.PingOnlineMethod)));
                }

                var sb_DebugLevel = diagnosticReport.AppendLine(string.Format("{0}: {1}", UIResources.lblDebugLevel, OptionManager.Options.DebugLevel));
                var sb_RunningSince = diagnosticReport.AppendLine(string.Format("{0}: {1}", UIResources.lblRunningSince, ApplicationService.RunningSinceText));
                var sb_BlankLine = diagnosticReport.AppendLine();

                //Data source info
                var sb_DataSouceInfo = diagnosticReport.AppendLine(UIResources.uiDataSource);
                var sb_BlankLine1 = diagnosticReport.AppendLine();
                // The analysis text already ends with a newline, so AppendLine leaves a blank line
                // after it.
                var sb_DataSourceAnalsyse = diagnosticReport.AppendLine(CreateDataSourceAnalysis());

                //Repositories
                if (RepositoryManager.HasMultipleRepositories)
                {
                    var sb_Repositories = diagnosticReport.AppendLine(UIResources.lblRepositories);
                    var sb_BlankLine2 = diagnosticReport.AppendLine();
                    var sb_RepositoriesAnalsyse = diagnosticReport.AppendLine(CreateRepositoriesReport());
                }

                return diagnosticReport.ToString();
            }
            finally
            {
                currentThread.CurrentUICulture = currentUiCulture;
            }
        }

        /// <summary>
        /// Returns the session id in brackets when running in terminal services, otherwise an empty
        /// string so the report line still formats.
        /// </summary>
        public static string GetTerminalSessionIDValue()
        {
            if (SystemUtils.IsRunningInTerminalServices)
            {
                return string.Format("[Session Id: {0}]", SystemUtils.GetTerminalServicesSessionID);
            }

            return string.Empty;
        }

        /// <summary>
        /// Counts connections whose HasImage flag is set; an empty connection list gives 0.
        /// </summary>
        private static int GetImageCount()
        {
            int count = 0;
            foreach (var con in ConnectionManager.Connections)
            {
                if (con.HasImage)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Measures the byte length of the serialized data source settings object, not of the
        /// connections.
        /// </summary>
        private static long GetSerializedDataSourceEntity()
        {
            return SerializationManager.SaveObjectToBytes(DataSourceService.DataSourceSettings).Length;
        }

        /// <summary>
        /// Gets the size by exporting all connections to a fixed-name file in the temp directory,
        /// reading its length and deleting the file, so the figure is the size of an exported file
        /// rather than of the stored data.
        /// </summary>
        private static long GetDataSourceSize()
        {
            const string TEMP_NAME = "test.rdm";
            var tempFileName = Path.Combine(FileManager.TempDirectory, TEMP_NAME);
            ImportExportManager.ExportToRDMFile(tempFileName, ConnectionManager.Connections, false, false, false, null, false);
            var size = FileUtils.GetFileSize(tempFileName);
            File.Delete(tempFileName);
            return size;
        }

        /// <summary>
        /// Lists each repository as "Name - ID" on its own line, then one line with the data
        /// source's session caching type.
        /// </summary>
        private static string CreateRepositoriesReport()
        {
            StringBuilder builder = new StringBuilder();

            foreach (RepositoryEntity repo in RepositoryManager.Repositories)
            {
                builder.AppendLine(string.Format("{0} - {1}", repo.Name, repo.IDString));
            }
            var sb_CachingType = builder.AppendLine(string.Format("{0}: {1}", UIResources.lblSessionCaching, DataSourceService.DataSource.SessionCachingType));

            return builder.ToString();
        }

        /// <summary>
        /// Counts each connection at most once: either it has a non-empty RTF description, or it is
        /// a data entry of secure note type whose note is stored as non-empty RTF.
        /// </summary>
        private static int GetDescriptionCount()
        {
            int count = 0;
            foreach (var con in ConnectionManager.Connections)
            {
                if (!string.IsNullOrEmpty(con.DescriptionRtf))
                {
                    count++;
                }
                else
                {
                    if (con.ConnectionType == ConnectionType.DataEntry)
                    {
                        if (con.DataEntry.HasType(DataEntryConnectionType.SecureNote))
                        {
                            if (con.DataEntry.SecureNoteType == SecureNoteType.RTF)
                            {
                                if (!string.IsNullOrEmpty(con.DataEntry.SecureNoteRtf))
                                {
                                    // Secure Note not migrated.
                                    count++;
                                }
                            }
                        }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Maps a flag to the localized enabled or disabled label used throughout the report.
        /// </summary>
        private static string FormatBoolean(bool value)
        {
            if (value)
            {
                return UIResources.uiEnabled;
            }

            return UIResources.uiDisabled;
        }

        private static long GetConnectionOverridateSize()
        {
            var str = ConnectionOverrideService.ConnectionUserOverridesSaverString;

            return str == null ? 0 : SerializationManager.SaveObjectToBytes(str).Length;
        }

        /// <summary>
        /// Returns false without a request when offline; otherwise tries to read a web address
        /// taken from an environment variable, or a built-in default, and returns true if that read
        /// does not throw.
        /// </summary>
        private static bool IsAddonInfoAvailable()
        {
            try
            {
                if (!ApplicationService.IsInternetConnected)
                {
                    return false;
                }
                string URL = Environment.GetEnvironmentVariable("RDM_INTERNET_CHECK_URL") ?? "http://127.0.0.1/generate_204";
                // The content read is discarded; only whether the call throws matters.
                StreamUtils.ReadFileContentFromWeb(URL, true);

            }
            catch (Exception e)
            {
                // Any failure is logged at debug level and turned into false so the report is
                // still produced.
                LogService.LogDebug(e);
                return false;
            }
            return true;
        }

    }
}
