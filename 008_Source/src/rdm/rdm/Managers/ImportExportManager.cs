/*
 * Moves connection entries between the running data source and files or strings. On import it
 * reads .rdp, VNC and serialized connection files, turns them into Connection objects, resolves
 * duplicates and access rights, and saves them. On export it clones, prunes and serializes
 * connections, and can encrypt them with a master key. File import starts at ImportOrLinkFiles:
 * Validate sorts the paths, ReadWindiff parses content or ReadVNC links files, and
 * ImportConnections saves the combined result. Serialized files go through
 * ReadConnectionsFromRDMFile, Unprotect and ImportFromRDMFile, while ExportToRDMFile clones
 * entries, adds related credential entries with ForceLogExportList and writes what Protect
 * returns. The only state held here is the add-on list; everything else is read from
 * ConnectionManager, SecurityManager and the UI services at call time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Daldevel.Utils;

using static Daldevel.RemoteDesktopManager.Kernel;
using RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ImportExportManager
    {
        #region CSV

        public static void ExportConnectionToCsvFile(IEnumerable<Business.Connection> connections, string fileName, string password)
        {
        
        }

        public static void ExportToCsvFile(string fileName, Business.Connection[] connections, bool includeDetails)
        {
        }

        /// <summary>
        /// Copies a parsed CSV line into a row whose column order may differ from the file's header
        /// order. For each header position it looks the header up in columns and writes the value
        /// at that position into the matching column index. Headers with no matching column are
        /// dropped, and a line with fewer values than headers leaves the remaining columns
        /// untouched. For example headers [Name, Host], columns [Host, Name, Port] and values [srv,
        /// h1] give SetValue(1, "srv") and SetValue(0, "h1"), leaving Port unset.
        /// </summary>
        private static void FillCsvRow(string[] headers, List<string> columns, string[] values, CsvRow row)
        {
            // A null header set means there is nothing to map, so the row is left as it was.
            if (headers == null)
                return;

            for (int i = 0; i < headers.Length; i++)
            {
                int index = columns.IndexOf(headers[i]);

                // IndexOf gives -1 for a header that is not a known column, and the length test
                // keeps a short line from reading past its last value.
                if (index != -1 && values.Length > i)
                {
                    row.SetValue(index, values[i]);
                }
            }
        }

        /// <summary>
        /// Returns how many CSV rows an entry occupies: credential entries ask their credential
        /// type descriptor, and every other connection type takes exactly one row.
        /// </summary>
        private static int GetCsvRowCount(Business.Connection connection)
        {
            if (connection.ConnectionType == ConnectionType.Credential)
            {
                CredentialResolverConnectionTypeDescriptor descriptor = CredentialTypeManager.Find(connection);

                // A credential entry whose type has no descriptor contributes zero rows instead of
                // failing.
                if (descriptor == null)
                    return 0;

                return descriptor.GetCsvRowCount(connection);
            }

            return 1;
        }

        #endregion

        /// <summary>
        /// Builds a comma-separated list of the names of existing connections whose Host matches
        /// the given IP or computer name, compared without regard to case. A connection matched by
        /// the IP is added once, and the continue skips the computer test, so an entry whose host
        /// equals both values is not listed twice. With no matches the result is an empty string,
        /// so callers can test for emptiness; with two matches named A and B it is "A, B".
        /// </summary>
        public static string ExistList(string computer, string ip)
        {
            List<string> names = new List<string>();

            foreach (var c in ConnectionManager.Connections)
            {
                // An empty IP or computer name disables that test, so passing both empty always
                // yields an empty string.
                if (!string.IsNullOrEmpty(ip))
                {
                    if (Utils.StringUtils.AreCaseInsensitiveEquals(c.Host, ip))
                    {
                        names.Add(c.Name);
                        continue;
                    }
                }

                if (!string.IsNullOrEmpty(computer))
                {
                    if (Utils.StringUtils.AreCaseInsensitiveEquals(c.Host, computer))
                    {
                        names.Add(c.Name);
                    }
                }
            }
            if (names.Count == 0)
                return string.Empty;
            return string.Join(", ", names.ToArray());
        }

        /// <summary>
        /// Extends an export list in place with the connections its entries depend on. These are
        /// the credential entries referenced by the main, RDP gateway, data entry, tools and run-as
        /// settings, plus the entry named as the existing VPN session and that entry's own
        /// credential. Each added item is a clone found through ConnectionManager, appended only
        /// when no list entry has the same ID. When includeCredentials is false, every entry
        /// appended here has its credentials and password history cleared; this method does not
        /// clear the entries that were passed in.
        /// </summary>
        internal static void ForceLogExportList(List<Business.Connection> connections, bool includeCredentials = true)
        {
            if (connections == null)
                return;

            // The loop walks a snapshot taken before any additions, so entries appended during the
            // loop are not scanned for their own references. The snapshot length also marks where
            // the appended entries start for the clearing pass at the end.
            Connection[] cons = connections.ToArray();

            foreach (Business.Connection connection in cons)
            {
                AddRelatedConnection(connection.CredentialConnectionID, connections);
                AddRelatedConnection(connection.RDP.GatewayCredentialConnectionID, connections);
                AddRelatedConnection(connection.DataEntry.CredentialConnectionID, connections);
                AddRelatedConnection(connection.Tools.CredentialConnectionID, connections);
                AddRelatedConnection(connection.RunAsConnection.CredentialConnectionID, connections);

                var vpnExistingSessionId = connection.VPN.ExistingSessionID;

                // The VPN entry is looked up by the stored session ID and is skipped when it is
                // unknown or already in the list, the same ID test AddRelatedConnection uses.
                if (!string.IsNullOrEmpty(vpnExistingSessionId))
                {
                    var existing = ConnectionManager.FindConnection(vpnExistingSessionId);

                    if (existing != null && !connections.Exists(cis => cis.ID == existing.ID))
                    {
                        // The clone is cleared as soon as it is created when credentials are
                        // excluded; the final pass clears it again along with the other appended
                        // entries.
                        var clone = existing.Clone(true, true);

                        if (!includeCredentials)
                        {
                            ClearCredentialFor(clone);
                        }

                        connections.Add(clone);

                        // The VPN entry's credential entry is added here because the VPN clone
                        // itself is never scanned by the outer loop.
                        AddRelatedConnection(existing.CredentialConnectionID, connections);
                    }
                }
            }

            if (!includeCredentials)
            {
                // Starting at the snapshot length touches only entries appended by this method.
                // For example, with 2 entries passed in and 3 related entries added, indices 2, 3
                // and 4 are cleared.
                for (int i = cons.Length; i < connections.Count; i++)
                {
                    ClearCredentialFor(connections[i]);
                }
            }
        }

        /// <summary>
        /// Looks up a referenced connection by ID and appends a deep clone when it exists and no
        /// list entry shares its ID. Empty IDs and IDs that resolve to nothing leave the list
        /// unchanged.
        /// </summary>
        private static void AddRelatedConnection(string connectionID, List<Business.Connection> connections)
        {
            if (!string.IsNullOrEmpty(connectionID))
            {
                Business.Connection c = ConnectionManager.FindConnection(connectionID);

                if (c != null)
                {
                    if (!connections.Exists(cis => cis.ID == c.ID))
                    {
                        connections.Add(c.Clone(true, true));
                    }
                }
            }
        }

        /// <summary>
        /// Removes stored credentials and password history from an entry and from each of its
        /// direct children; this loop does not visit grandchildren.
        /// </summary>
        private static void ClearCredentialFor(Business.Connection connection)
        {
            connection.ClearCredential();
            connection.ClearPasswordHistory();

            foreach (Business.Connection child in connection.Children)
            {
                child.ClearCredential();
                child.ClearPasswordHistory();
            }
        }

        /// <summary>
        /// Appends each string from entries that returnEntries does not already hold, keeping the
        /// order in which they are first seen; a null source adds nothing. Contains uses the
        /// default case-sensitive comparison, so "A" and "a" are both kept.
        /// </summary>
        private static void GetEntryListToStrings(IEnumerable<string> entries, List<string> returnEntries)
        {
            foreach (var item in entries ?? Enumerable.Empty<string>())
            {
                if (!returnEntries.Contains(item))
                    returnEntries.Add(item);
            }
        }

        /// <summary>
        /// Splits file paths into two outputs. windiff gets files whose content is parsed: RDM and
        /// PVM files, and .rdp files when content import is chosen. vnc gets files kept as linked
        /// configuration files: VNC files, and .rdp files when linking is chosen. Paths of any
        /// other type are dropped without a message. Returns false with both outputs null only when
        /// the user cancels the .rdp question.
        /// </summary>
        private static bool Validate(IEnumerable<string> fileNames, out string[] windiff, out string[] vnc, bool? legacyDialogResult = null)
        {
            var windiffs = new List<string>();
            var vncs = new List<string>();

            // A non-null legacyDialogResult presets the .rdp choice and suppresses the question:
            // true sends .rdp files to the link list and false to the parse list.
            bool? useLegacyImport = legacyDialogResult;

            foreach (var file in fileNames)
            {
                // .rdp files are tested first because they are the only type whose destination
                // depends on the user's choice.
                if (FileManager.IsRDPConfigurationFile(file))
                {
                    // The question is asked at most once per call, at the first .rdp file, and the
                    // answer is reused for every later .rdp file in the batch.
                    if (!useLegacyImport.HasValue)
                    {
                        useLegacyImport = false;

                        // Yes means import the .rdp content, No means link to the file and Cancel
                        // aborts. Any result other than No or Cancel leaves the choice set just
                        // above, which is content import.
                        switch (UIService.ShowYesNoCancelMessage(Core.Graphics.Image.ImageNamed(Resources.RibbonImportLarge), MsgResources.LinkRDPOrImportContent, MsgResources.ImportRDPcontent, MsgResources.LinkToRDPfile, UIResources.butCancel, string.Empty))
                        {
                            case DialogResult.Cancel:
                                windiff = null;
                                vnc = null;
                                return false;

                            case DialogResult.No:
                                useLegacyImport = true;
                                break;
                        }
                    }

                    // true means link, so the path goes to the list that ReadVNC turns into
                    // RDP-configured entries pointing at the file; otherwise ReadWindiff parses
                    // the file into a new entry.
                    if (useLegacyImport == true)
                    {
                        vncs.Add(file);
                        continue;
                    }
                    else
                    {
                        windiffs.Add(file);
                        continue;
                    }
                }

                // VNC configuration files are always linked and never parsed.
                if (FileManager.IsVNCConfigurationFile(file))
                {
                    vncs.Add(file);
                    continue;
                }

                // RDM and PVM files always go to the parse list, where the serialized entries in
                // them are read.
                if (FileManager.IsRDMFile(file) || FileManager.IsPVMFile(file))
                {
                    windiffs.Add(file);
                    continue;
                }
            }

            windiff = windiffs.ToArray();
            vnc = vncs.ToArray();

            return true;
        }

        /// <summary>
        /// Entry point for importing or linking a set of files into currentGroup. It does nothing
        /// if the connection manager is not ready, the path list is null, or the data source
        /// subscription has expired. Otherwise it classifies the files, reads both groups and saves
        /// every resulting connection. Returns false on cancel, on a read failure, or when nothing
        /// importable was found, and true once the save pass has run.
        /// </summary>
        public static bool ImportOrLinkFiles(IEnumerable<string> fileNames, string currentGroup, bool? forcelinkRDP = null)
        {
            if (!ConnectionManager.IsReady || fileNames == null) return false;

            if (ConnectionManager.DataSource.IsExpired)
            {
                UIService.ShowExpiredSubscriptionMessage();
                return false;
            }

            if (!Validate(fileNames, out var windiffs, out var vncs, forcelinkRDP))
                return false;

            // ReadWindiff can return null when an .rdp file fails to parse; ReadVNC always returns
            // an array.
            var windiffsConnections = ReadWindiff(windiffs, currentGroup);
            var vncConnections = ReadVNC(vncs, currentGroup);

            // A null here aborts the whole batch, so no entry from any of the files is saved.
            if (windiffsConnections == null || vncConnections == null) return false;
            // Both lists empty means no file had a usable type or every serialized file held no
            // entries, which counts as nothing imported.
            if (windiffsConnections.Length == 0 && vncConnections.Length == 0) return false;

            List<Business.Connection> allConnections = new List<Connection>();

            foreach (var connection in windiffsConnections)
            {
                allConnections.Add(connection);
            }

            foreach (var connection in vncConnections)
            {
                allConnections.Add(connection);
            }

            ImportConnections(allConnections);

            return true;
        }

        /// <summary>
        /// Saves each connection to the current data source while a wait-progress display is shown.
        /// Unlike ImportFromRDMFile, it makes no duplicate or rights checks.
        /// </summary>
        private static void ImportConnections(IEnumerable<Business.Connection> connections)
        {
            UIService.ShowWaitProgress(MsgResources.Importing, () =>
            {
                foreach (var connection in connections)
                {
                    ConnectionService.SaveConnection(ConnectionService.DataSource, connection, null, ConnectionDataSourceDestination.Default, true);
                }
            });
        }

        /// <summary>
        /// Shows a summary of an import or paste, built from the counters of ImportResult. Nothing
        /// is shown for a null result or when NotificationCount is zero. The first line gives the
        /// added count with the verb chosen by importMode. One more line follows for each non-zero
        /// count of skipped, overwritten and ignored entries, so 3 added and 1 skipped gives two
        /// lines.
        /// </summary>
        public static void ShowImportStatus(ImportResult result, ImportMode importMode)
        {
            if (result == null)
                return;

            if (result.NotificationCount == 0)
                return;

            string message = string.Empty;

            // Any mode other than Paste or Import leaves the verb empty, so the first line is
            // formatted with an empty string in its place.
            switch (importMode)
            {
                case ImportMode.Paste:
                    message = MsgResources.Pasted;
                    break;
                case ImportMode.Import:
                    message = MsgResources.Imported;
                    break;
            }

            message = string.Format(MsgResources.XConnectionsWereY, result.AddCount, message) + Environment.NewLine;

            if (result.SkipCount != 0)
                message = string.Format("{0}{1}\r\n", message, string.Format(MsgResources.XWereSkipped, result.SkipCount));

            if (result.OverwriteCount != 0)
                message = string.Format("{0}{1}\r\n", message, string.Format(MsgResources.XWereOverwrites, result.OverwriteCount));

            if (result.IgnoreCount != 0)
                message = string.Format("{0}{1}\r\n", message, string.Format(MsgResources.XWereIgnored, result.IgnoreCount));

            UIService.ShowMessage(message);
        }

        #region WindiffFiles
        /// <summary>
        /// Turns the files picked for parsing into connections. An .rdp file yields one new entry
        /// named after the file, placed in currentGroup and filled by ImportFromRDPFile. An RDM or
        /// PVM file yields the entries serialized in it, each nested under currentGroup. Every
        /// entry records its source file name in ImportSource, and null, empty and missing paths
        /// are skipped without a message.
        /// </summary>
        private static Business.Connection[] ReadWindiff(string[] windiffs, string currentGroup)
        {
            // A null or empty list gives an empty array, not null, because ImportOrLinkFiles
            // treats null as failure.
            if (Utils.ArrayUtils.IsNullOrEmpty(windiffs))
                return new Business.Connection[0];

            List<Business.Connection> outConnections = new List<Business.Connection>();

            foreach (string s in windiffs)
            {
                if (!string.IsNullOrEmpty(s))
                {
                    if (File.Exists(s))
                    {
                        if (FileManager.IsRDPConfigurationFile(s))
                        {
                            var fileName = FileManager.GetFullPath(s);

                            Business.Connection connection = new Business.Connection { Group = currentGroup, Name = Path.GetFileNameWithoutExtension(fileName) };

                            // One .rdp file that fails to parse makes the whole method return
                            // null, discarding entries already read from earlier files.
                            if (!ImportFromRDPFile(connection, fileName))
                                return null;

                            connection.ImportSource = Path.GetFileName(fileName);
                            outConnections.Add(connection);
                        }
                        else if (FileManager.IsRDMFile(s) || FileManager.IsPVMFile(s))
                        {
                            // ReadConnectionsFromRDMFile may prompt for a master key and returns
                            // null for an invalid file; the null-or-empty test below then skips
                            // that file instead of aborting.
                            var array = ReadConnectionsFromRDMFile(s);

                            if (!Utils.ArrayUtils.IsNullOrEmpty(array))
                            {
                                foreach (var con in array)
                                {
                                    // An unnamed entry takes its template name, and stays unnamed
                                    // when that is empty too.
                                    if (string.IsNullOrEmpty(con.Name))
                                        if (!string.IsNullOrEmpty(con.TemplateName))
                                            con.Name = con.TemplateName;

                                    if (!string.IsNullOrEmpty(currentGroup))
                                    {
                                        // The entry's own group path is appended under
                                        // currentGroup, so an entry stored in "Servers" and
                                        // imported into "Site" gets a path built from "Site"
                                        // followed by "Servers".
                                        con.Group = Utils.FileUtils.Combine(currentGroup, con.Group);
                                    }

                                    con.ImportSource = Path.GetFileName(s);
                                }

                                outConnections.AddRange(array);
                            }
                        }
                        else
                        {
                            // The file is reported as unsupported and the loop moves on to the
                            // next path; the message is shown once for each such file.
                            UIService.ShowValidationMessage(MsgResources.OnlyRDPAndRDMFileSupported);
                            continue;
                        }
                    }
                }
            }

            return outConnections.ToArray();
        }

        /// <summary>
        /// Reads a serialized connection file and passes its entries to the array overload with the
        /// data source's pre-import hook enabled; a file that reads as null or empty makes the
        /// overload return null.
        /// </summary>
        public static ImportResult ImportFromRDMFile(string currentGroup, string fileName, ImportParameter parameters = null)
        {
            var connections = ReadConnectionsFromRDMFile(fileName);
            return ImportFromRDMFile(currentGroup, connections, true, parameters);
        }

        /// <summary>
        /// Decides, entry by entry, what an import does, and can save the result. Each entry first
        /// goes through the data source's pre-import hook, gets the group prefix and has its
        /// security group checked. Then it is skipped for missing rights, ignored as a duplicate,
        /// added as new, or settled against an existing ID by the duplicate action. Returns null on
        /// empty input or when the user cancels any prompt; nothing has been saved then, because
        /// saving happens only after the loop.
        /// </summary>
        public static ImportResult ImportFromRDMFile(string currentGroup, Business.Connection[] connections, bool callBeforeImportFromFile = true, ImportParameter parameters = null)
        {
            if (parameters == null)
                parameters = new ImportParameter();

            // Null or empty input returns null, the same value a cancelled import returns.
            if (Utils.ArrayUtils.IsNullOrEmpty(connections))
                return null;

            // The hook may return a different array, so the reassignment matters; every later
            // step, including the Length test at the duplicate prompt, uses the returned array.
            if (callBeforeImportFromFile)
                connections = ConnectionManager.DataSource.BeforeImportFromFile(connections);

            if (!string.IsNullOrEmpty(currentGroup))
            {
                foreach (var conn in connections)
                {
                    // Unlike ReadWindiff, this nests GroupMain rather than Group under
                    // currentGroup and passes an explicit backslash separator.
                    conn.Group = Utils.FileUtils.Combine(currentGroup, conn.GroupMain, "\\");
                }
            }

            var securityGroups = SecurityManager.GetAllSecurityGroups();

            // Only entries with a non-empty security group ID are checked, and the selection is
            // turned into an array before any entry is changed. An ID that matches no group known
            // to SecurityManager is cleared, so the imported entry does not keep a reference to a
            // group the data source lacks.
            foreach (var connection in connections.Where(c => c.SecurityGroup.ToGuid() != Guid.Empty).ToArray())
            {
                if (securityGroups.All(g => g.ID != connection.SecurityGroup.ToGuid()))
                {
                    connection.SecurityGroup = null;
                }
            }

            // Each entry below adds to exactly one outcome: skip, ignore, add, or overwrite
            // together with add.
            var results = new ImportResult(connections);

            DuplicateAction duplicateAction = parameters.DuplicationAction;
            // When MissingRightsAction is ImportWithoutError, entries in groups the user cannot
            // add to are counted as skipped without a prompt.
            bool doNotcheckCanAddInGroup = parameters.MissingRightsAction == MissingRightsAction.ImportWithoutError;

            foreach (var conectionToImport in connections)
            {
                var canSaveResult = SecurityManager.CanAddInGroup(conectionToImport.Group);

                if (!canSaveResult.Result)
                {
                    // The skip is counted before the prompt, so Cancel still returns null, while
                    // Skip or Skip All keeps the count.
                    results.Skip();

                    if (!doNotcheckCanAddInGroup)
                    {
                        // Yes skips this entry only, No is Skip All and turns this prompt off for
                        // the rest of the batch, and Cancel aborts the whole import.
                        var result = UIService.ShowYesNoCancelMessage(ApplicationService.ApplicationLarge, UIService.GetAccessDeniedMessage(canSaveResult, true), UIResources.butSkip, UIResources.butSkipAll, UIResources.butCancel, string.Empty);

                        if (result == DialogResult.Cancel)
                            return null;

                        if (result == DialogResult.No)
                            doNotcheckCanAddInGroup = true;
                    }

                    continue;
                }

                if (string.IsNullOrEmpty(conectionToImport.Name))
                {
                    if (!string.IsNullOrEmpty(conectionToImport.TemplateName))
                    {
                        conectionToImport.Name = conectionToImport.TemplateName;
                    }
                }

                // A duplicate found by GroupConnectionTypeManager is counted as ignored without
                // looking at the duplicate action; because this test comes before the ID test,
                // such entries never reach the prompt.
                if (GroupConnectionTypeManager.IsDuplicate(conectionToImport, false, true))
                {
                    results.Ignore();
                    continue;
                }

                // An ID not yet in the data source is a plain addition, whatever the duplicate
                // action.
                if (!ConnectionManager.Exists(conectionToImport.ID))
                {
                    results.Add(conectionToImport);
                    continue;
                }

                // The three All actions, whether preset in parameters or chosen at an earlier
                // prompt, are applied here without asking again.
                if (duplicateAction == DuplicateAction.SkipAll)
                {
                    results.Ignore();
                    continue;
                }

                if (duplicateAction == DuplicateAction.OverwriteAll)
                {
                    results.Overwrite();
                    results.Add(conectionToImport);
                    continue;
                }

                if (duplicateAction == DuplicateAction.DuplicateAll)
                {
                    // A new ID makes the entry a separate copy, and Group is reset to the first
                    // element of Groups.
                    conectionToImport.ID = Guid.NewGuid();
                    conectionToImport.Group = conectionToImport.Groups[0];
                    results.Add(conectionToImport);
                    continue;
                }

                string msg = string.Format(MsgResources.TheSessionXAlreadyExistsPleaseSelectAnAction, conectionToImport.Name);
                // A single-entry choice such as Skip is also stored in duplicateAction, but
                // because it is not an All value the next conflicting entry prompts again.
                // Choosing an All value stops further prompts. The second argument tells the
                // dialog whether more than one entry is being imported.
                duplicateAction = UIService.ShowDuplicateActionMessage(msg, connections.Length > 1);

                switch (duplicateAction)
                {
                    case DuplicateAction.Cancel:
                        return null;
                    case DuplicateAction.Skip:
                    case DuplicateAction.SkipAll:
                        results.Ignore();
                        continue;
                    case DuplicateAction.Overwrite:
                    case DuplicateAction.OverwriteAll:
                        results.Overwrite();
                        results.Add(conectionToImport);
                        continue;
                    case DuplicateAction.Duplicate:
                    case DuplicateAction.DuplicateAll:
                        conectionToImport.ID = Guid.NewGuid();
                        conectionToImport.Group = conectionToImport.Groups[0];
                        results.Add(conectionToImport);
                        continue;
                }
            }

            // Without automatic saving the caller gets the decisions and must save Added itself;
            // the clear-text password conversion below is then not performed.
            if (!parameters.AutomaticallySaveToDataSource)
                return results;

            int count = 0;

            // Progress is measured against the number of added entries and advances by one per
            // saved entry, so with 4 added it steps through 1 to 4.
            UIService.ShowWaitProgress(MsgResources.Importing, results.Added.Length, wp =>
            {
                foreach (Business.Connection connection in results.Added)
                {
                    count++;

                    // A clear-text password carried by the import is applied through
                    // CredentialsManager, then emptied before the entry is added.
                    if (!string.IsNullOrEmpty(connection.ClearTextPassword))
                    {
                        CredentialsManager.ApplyPassword(connection, connection.ClearTextPassword);
                        connection.ClearTextPassword = string.Empty;
                    }

                    // A clear-text credential connection string is moved into ConnectionString and
                    // emptied; for the StarPassword credential type the move happens even when the
                    // clear-text value is empty.
                    if (!string.IsNullOrEmpty(connection.Credentials.ClearTextConnectionString) || connection.Credentials.CredentialType == CredentialResolverConnectionType.StarPassword)
                    {
                        connection.Credentials.ConnectionString = connection.Credentials.ClearTextConnectionString;
                        connection.Credentials.ClearTextConnectionString = string.Empty;
                    }

                    ConnectionManager.AddConnection(ConnectionManager.DataSource, connection, connection.SharedTemplate);

                    wp.SetProgress(count);
                }
            });

            return results;
        }

        #endregion
        #region RDPFiles
        /// <summary>
        /// Returns true only when the text after the label, trimmed, is exactly "1". For
        /// "bandwidthautodetect:i:1" the result is true; for a value of 0, any other value, or a
        /// line no longer than the label, it is false. Only the label's length is used, so the
        /// caller's case-insensitive match still lines up.
        /// </summary>
        private static bool IsStartIpWithLabel(string s, string label)
        {
            int length = label.Length;

            if (s.Length <= length)
                return false;

            return s.Substring(length).Trim() == "1";
        }

        /// <summary>
        /// Returns the text after the label, or an empty string when nothing follows it; only the
        /// label's length is used, so the case of the prefix in the file does not matter.
        /// </summary>
        private static string GetStringStartingWithLabel(string s, string label)
        {
            int length = label.Length;

            if (s.Length <= length)
                return string.Empty;

            return s.Substring(length);
        }

        /// <summary>
        /// Works like GetStringStartingWithLabel but also strips leading '|' characters, so
        /// "remoteapplicationprogram:s:||app" gives "app".
        /// </summary>
        private static string GetStringStartingWithLabelTrimStartCharacter(string s, string label)
        {
            int length = label.Length;

            if (s.Length <= length)
                return string.Empty;

            return s.Substring(length).TrimStart('|');
        }

        /// <summary>
        /// Fills an existing connection from a Remote Desktop .rdp file, reading it line by line
        /// and mapping known setting lines to connection properties. The tests form one if-else
        /// chain, so the first test a line meets handles it and unknown lines are ignored. Desktop
        /// width and height are collected during the pass and turned into a ScreenSize preset at
        /// the end. Any exception while opening or reading shows an invalid-session error and
        /// returns false; properties set before the failure stay on the connection.
        /// </summary>
        public static bool ImportFromRDPFile(Business.Connection connection, string fileName)
        {
            try
            {
                using (Stream fs = new FileInfo(FileManager.GetFullPath(fileName)).OpenRead())
                {
                    // ReadWindiff names the entry before calling, so this applies only to callers
                    // that pass an unnamed connection; GetFileName keeps the extension in the
                    // name.
                    if (string.IsNullOrEmpty(connection.Name))
                    {
                        //Get the file name as connection name if the connection is empty
                        connection.Name = Path.GetFileName(fileName);
                    }

                    using (StreamReader sr = new StreamReader(fs))
                    {
                        // Cleared by the console address line. While it is true, size lines are
                        // read and a size preset is chosen after the loop; once cleared, later
                        // size lines are ignored and the full-screen setting stays.
                        bool shouldExit = true;
                        int height = 0;
                        int width = 0;

                        for (string line = sr.ReadLine(); line != null; line = sr.ReadLine())
                        {
                            // This exact match must stay ahead of the general full address test,
                            // or the console value would be taken as a host name.
                            if (line.Equals("full address:s:Console"))
                            {
                                connection.ScreenSize = ScreenSize.OpenFullScreen;
                                shouldExit = false;
                            }
                            else if (line.StartsWith("desktopheight:i:") & shouldExit)
                            {
                                // 16 is the length of "desktopheight:i:". A value that does not
                                // parse leaves height at 0, which leads to CustomSize.
                                int.TryParse(line.Substring(16), out height);
                            }
                            else if (line.StartsWith("desktopwidth:i:") & shouldExit)
                            {
                                // 15 is the length of "desktopwidth:i:", and parsing works as for
                                // the height line.
                                int.TryParse(line.Substring(15), out width);
                            }
                            else if (line.StartsWith("server port:i:"))
                            {
                                // A non-numeric port is ignored and the existing HostPort is kept.
                                if (int.TryParse(line.Substring(14), out var num))
                                {
                                    connection.HostPort = num;
                                }
                            }
                            else if (line.StartsWith("full address:s:"))
                            {
                                // 15 is the length of "full address:s:"; the value goes through
                                // BusinessHelper.TrimNetworkInterface before it becomes the host.
                                connection.Host = BusinessHelper.TrimNetworkInterface(line.Substring(15));
                            }
                            else if (line.StartsWith("gatewayhostname:s:"))
                            {
                                connection.RDP.GatewayHostname = line.Substring(18);
                            }
                            else if (line.Equals("drivestoredirect:s:*"))
                            {
                                connection.UsesHardDrives = true;
                            }
                            else if (line.Equals("drivestoredirect:s:*:" + ((int)RemoteDriveType.Drive).ToString()))
                            {
                                // This line must equal "drivestoredirect:s:*:" followed by the
                                // integer value of RemoteDriveType.Drive.
                                connection.UsesHardDrives = true;
                            }
                            else if (line.Equals("redirectdrives:i:1"))
                            {
                                connection.UsesDevices = true;
                            }
                            else if (line.Equals("drivestoredirect:s:"))
                            {
                                // Only the exact empty drive list turns hard drive redirection
                                // off; a drive list with other content matches none of the drive
                                // tests and leaves the setting unchanged.
                                connection.UsesHardDrives = false;
                            }
                            else if (line.Equals("redirectprinters:i:1"))
                            {
                                connection.UsesPrinters = true;
                            }
                            else if (line.Equals("redirectprinters:i:0"))
                            {
                                connection.UsesPrinters = false;
                            }
                            else if (line.StartsWith("username:s:"))
                            {
                                // 11 is the length of "username:s:" and 9 that of "domain:s:"
                                // below; both values are taken as written, with no trimming.
                                connection.HostUserName = line.Substring(11);
                            }
                            else if (line.StartsWith("domain:s:"))
                            {
                                connection.HostDomain = line.Substring(9);
                            }
                            else if (line.Equals("connect to console:i:1"))
                            {
                                connection.Console = true;
                            }
                            else if (line.Equals("connect to console:i:0"))
                            {
                                connection.Console = false;
                            }
                            else if (line.Equals("administrative session:i:1"))
                            {
                                // The administrative session setting drives the same Console flag
                                // as connect to console, so whichever of the two comes later in
                                // the file wins.
                                connection.Console = true;
                            }
                            else if (line.Equals("administrative session:i:0"))
                            {
                                connection.Console = false;
                            }
                            else if (line.Equals("compression:i:0"))
                            {
                                connection.RDP.Compression = false;
                            }
                            else if (line.Equals("compression:i:1"))
                            {
                                connection.RDP.Compression = true;
                            }
                            else if (line.Equals("disable wallpaper:i:1"))
                            {
                                connection.DisableWallpaper = true;
                            }
                            else if (line.Equals("disable wallpaper:i:0"))
                            {
                                connection.DisableWallpaper = false;
                            }
                            else if (line.Equals("disable full window drag:i:1"))
                            {
                                connection.DisableFullWindowDrag = true;
                            }
                            else if (line.Equals("disable full window drag:i:0"))
                            {
                                connection.DisableFullWindowDrag = false;
                            }
                            else if (line.Equals("disable menu anims:i:1"))
                            {
                                connection.DisableMenuAnims = true;
                            }
                            else if (line.Equals("disable menu anims:i:0"))
                            {
                                connection.DisableMenuAnims = false;
                            }
                            else if (line.Equals("disable themes:i:1"))
                            {
                                connection.DisableThemes = true;
                            }
                            else if (line.Equals("disable themes:i:0"))
                            {
                                connection.DisableThemes = false;
                            }
                            else if (line.Equals("bitmapcachepersistenable:i:0"))
                            {
                                connection.DisableBitmapCache = true;
                            }
                            else if (line.Equals("bitmapcachepersistenable:i:1"))
                            {
                                connection.DisableBitmapCache = false;
                            }
                            else if (line.Equals("prompt for credentials:i:1"))
                            {
                                connection.PromptCredentials = true;
                            }
                            else if (line.Equals("prompt for credentials:i:0"))
                            {
                                connection.PromptCredentials = false;
                            }
                            else if (line.Equals("networkautodetect:i:1"))
                            {
                                connection.RDP.NetworkAutoDetect = true;
                            }
                            else if (line.Equals("networkautodetect:i:0"))
                            {
                                connection.RDP.NetworkAutoDetect = false;
                            }
                            else if (line.Equals("networklevelauthentication:i:1"))
                            {
                                // This setting drives two properties at once,
                                // NetworkLevelAuthentication and the CredSSP support setting, set
                                // to the matching DefaultBoolean.
                                connection.RDP.NetworkLevelAuthentication = true;
                                connection.RDP.EnableCredSSPSupport = DefaultBoolean.True;
                            }
                            else if (line.Equals("networklevelauthentication:i:0"))
                            {
                                connection.RDP.NetworkLevelAuthentication = false;
                                connection.RDP.EnableCredSSPSupport = DefaultBoolean.False;
                            }
                            else if (line.StartsWith("desktopcomposition:i:1"))
                            {
                                // From here on most tests use StartsWith with the value included,
                                // so text after the digit does not stop a match.
                                connection.DesktopComposition = true;
                            }
                            else if (line.StartsWith("desktopcomposition:i:0"))
                            {
                                connection.DesktopComposition = false;
                            }
                            else if (line.StartsWith("disable cursor setting:i:1"))
                            {
                                connection.DisableCursorSetting = true;
                            }
                            else if (line.StartsWith("disable cursor setting:i:0"))
                            {
                                connection.DisableCursorSetting = false;
                            }
                            else if (line.StartsWith("allow font smoothing:i:0"))
                            {
                                connection.FontSmoothing = false;
                            }
                            else if (line.StartsWith("allow font smoothing:i:1"))
                            {
                                connection.FontSmoothing = true;
                            }
                            else if (line.StartsWith("autoreconnection enabled:i:0"))
                            {
                                connection.AutoReconnection = false;
                            }
                            else if (line.StartsWith("autoreconnection enabled:i:1"))
                            {
                                connection.AutoReconnection = true;
                            }
                            else if (line.StartsWith("redirectclipboard:i:0"))
                            {
                                connection.UsesClipboard = false;
                            }
                            else if (line.StartsWith("redirectclipboard:i:1"))
                            {
                                connection.UsesClipboard = true;
                            }
                            else if (line.StartsWith("redirectsmartcards:i:0"))
                            {
                                connection.UsesSmartDevices = false;
                            }
                            else if (line.StartsWith("redirectsmartcards:i:1"))
                            {
                                connection.UsesSmartDevices = true;
                            }
                            else if (line.StartsWith("redirectcomports:i:0"))
                            {
                                connection.UsesSerialPorts = false;
                            }
                            else if (line.StartsWith("redirectcomports:i:1"))
                            {
                                connection.UsesSerialPorts = true;
                            }
                            else if (line.StartsWith("session bpp:i:8"))
                            {
                                connection.ScreenColor = ScreenColor.C256;
                            }
                            else if (line.StartsWith("session bpp:i:15"))
                            {
                                connection.ScreenColor = ScreenColor.C15Bits;
                            }
                            else if (line.StartsWith("session bpp:i:16"))
                            {
                                connection.ScreenColor = ScreenColor.C16Bits;
                            }
                            else if (line.StartsWith("session bpp:i:24"))
                            {
                                connection.ScreenColor = ScreenColor.C24Bits;
                            }
                            else if (line.StartsWith("session bpp:i:32"))
                            {
                                connection.ScreenColor = ScreenColor.C32Bits;
                            }
                            else if (line.StartsWith("audiomode:i:0"))
                            {
                                connection.SoundHook = SoundHook.BringToThisComputer;
                            }
                            else if (line.StartsWith("audiomode:i:1"))
                            {
                                connection.SoundHook = SoundHook.LeaveAtRemoteComputer;
                            }
                            else if (line.StartsWith("audiomode:i:2"))
                            {
                                connection.SoundHook = SoundHook.DoNotPlay;
                            }
                            else if (line.StartsWith("keyboardhook:i:2"))
                            {
                                connection.KeyboardHook = KeyboardHook.FullScreenOnly;
                            }
                            else if (line.StartsWith("keyboardhook:i:0"))
                            {
                                connection.KeyboardHook = KeyboardHook.No;
                            }
                            else if (line.StartsWith("keyboardhook:i:1"))
                            {
                                connection.KeyboardHook = KeyboardHook.Yes;
                            }
                            else if (line.StartsWith("promptcredentialonce:i:0"))
                            {
                                connection.RDP.PromptCredentialOnce = false;
                            }
                            else if (line.StartsWith("promptcredentialonce:i:1"))
                            {
                                connection.RDP.PromptCredentialOnce = true;
                            }
                            else if (line.StartsWith("authentication level:i:0"))
                            {
                                connection.AuthentificationLevel = AuthentificationLevel.NoAuthentification;
                            }
                            else if (line.StartsWith("authentication level:i:1"))
                            {
                                connection.AuthentificationLevel = AuthentificationLevel.Authentification;
                            }
                            else if (line.StartsWith("authentication level:i:2"))
                            {
                                connection.AuthentificationLevel = AuthentificationLevel.NoConnectAuthentification;
                            }
                            else if (line.StartsWith("displayconnectionbar:i:0"))
                            {
                                connection.RDP.BarPinned = false;
                            }
                            else if (line.StartsWith("displayconnectionbar:i:1"))
                            {
                                connection.RDP.BarPinned = true;
                            }
                            else if (line.StartsWith("smart sizing:i:1"))
                            {
                                // Only the value 1 is handled, so a smart sizing of 0 leaves
                                // ScreenSizingMode unchanged.
                                connection.RDP.ScreenSizingMode = RDPScreenSizingMode.ScaledToScreen;
                            }
                            else if (line.StartsWith("gatewaycredentialssource:i:0"))
                            {
                                connection.RDP.GatewayCredentialsSource = RDPGatewayCredentialsSource.AskPassword;
                            }
                            else if (line.StartsWith("gatewaycredentialssource:i:1"))
                            {
                                connection.RDP.GatewayCredentialsSource = RDPGatewayCredentialsSource.SmartCard;
                            }
                            else if (line.StartsWith("gatewaycredentialssource:i:4"))
                            {
                                connection.RDP.GatewayCredentialsSource = RDPGatewayCredentialsSource.SelectLater;
                            }
                            else if (line.StartsWith("gatewaycredentialssource:i:5"))
                            {
                                connection.RDP.GatewayCredentialsSource = RDPGatewayCredentialsSource.CookieBasedAuthentication;
                            }
                            else if (line.StartsWith("gatewayaccesstoken:s:"))
                            {
                                // 21 is the length of "gatewayaccesstoken:s:".
                                connection.RDP.GatewayAccessToken = line.Substring(21);
                            }
                            else if (line.StartsWith("gatewayprofileusagemethod:i:0"))
                            {
                                connection.RDP.GatewayProfileUsageMethod = RDPGatewayProfileUsageMethod.Default;
                            }
                            else if (line.StartsWith("gatewayprofileusagemethod:i:1"))
                            {
                                connection.RDP.GatewayProfileUsageMethod = RDPGatewayProfileUsageMethod.Explicit;
                            }
                            else if (line.StartsWith("gatewayusagemethod:i:0"))
                            {
                                connection.RDP.GatewayUsageMethod = RDPGatewayUsageMethod.Never;
                            }
                            else if (line.StartsWith("gatewayusagemethod:i:1"))
                            {
                                connection.RDP.GatewayUsageMethod = RDPGatewayUsageMethod.Always;
                            }
                            else if (line.StartsWith("gatewayusagemethod:i:2"))
                            {
                                connection.RDP.GatewayUsageMethod = RDPGatewayUsageMethod.Detect;
                            }
                            else if (line.StartsWith("gatewayusagemethod:i:3"))
                            {
                                connection.RDP.GatewayUsageMethod = RDPGatewayUsageMethod.Default;
                            }
                            else if (line.StartsWith("gatewayusagemethod:i:4"))
                            {
                                connection.RDP.GatewayUsageMethod = RDPGatewayUsageMethod.NoneDetect;
                            }
                            else if (line.StartsWith("use multimon:i:0"))
                            {
                                connection.RDP.MultiMonitors = false;
                            }
                            else if (line.StartsWith("use multimon:i:1"))
                            {
                                connection.RDP.MultiMonitors = true;
                            }
                            else if (line.StartsWith("redirectdirectx:i:0"))
                            {
                                connection.RDP.RedirectDirectX = false;
                            }
                            else if (line.StartsWith("redirectdirectx:i:1"))
                            {
                                connection.RDP.RedirectDirectX = true;
                            }
                            else if (line.StartsWith("audiocapturemode:i:0"))
                            {
                                connection.RDP.AudioCaptureRedirectionMode = false;
                            }
                            else if (line.StartsWith("audiocapturemode:i:1"))
                            {
                                connection.RDP.AudioCaptureRedirectionMode = true;
                            }
                            else if (line.StartsWith("videoplaybackmode:i:0"))
                            {
                                connection.RDP.VideoPlaybackMode = RDPVideoPlaybackMode.Disabled;
                            }
                            else if (line.StartsWith("videoplaybackmode:i:1"))
                            {
                                connection.RDP.VideoPlaybackMode = RDPVideoPlaybackMode.Enabled;
                            }
                            else if (line.StartsWith("connection type:i:1"))
                            {
                                connection.RDP.ConnectionType = RDPNetworkConnectionType.Modem;
                            }
                            else if (line.StartsWith("connection type:i:2"))
                            {
                                connection.RDP.ConnectionType = RDPNetworkConnectionType.LowSpeedBroadband;
                            }
                            else if (line.StartsWith("connection type:i:3"))
                            {
                                connection.RDP.ConnectionType = RDPNetworkConnectionType.Satellite;
                            }
                            else if (line.StartsWith("connection type:i:4"))
                            {
                                connection.RDP.ConnectionType = RDPNetworkConnectionType.HighSpeedBroadband;
                            }
                            else if (line.StartsWith("connection type:i:5"))
                            {
                                connection.RDP.ConnectionType = RDPNetworkConnectionType.WAN;
                            }
                            else if (line.StartsWith("connection type:i:6"))
                            {
                                connection.RDP.ConnectionType = RDPNetworkConnectionType.LAN;
                            }
                            else if (line.StartsWith("connection type:i:7"))
                            {
                                connection.RDP.ConnectionType = RDPNetworkConnectionType.AutoDetect;
                            }
                            else if (line.ToLower().StartsWith("azure instance"))
                            {
                                try
                                {
                                    // The line is matched without regard to case, but the value is
                                    // taken from a fixed offset. The role name is the text before
                                    // the first '#', and the instance number is whatever follows
                                    // the last '_', parsed as an integer. For a value of
                                    // "Web#Web_IN_3" this gives role "Web" and instance 3.
                                    var lineValue = line.Substring(35);
                                    int index = lineValue.IndexOf('#');
                                    var roleName = lineValue.Substring(0, index);
                                    connection.RDP.AzureRoleName = roleName;

                                    index = lineValue.LastIndexOf('_');
                                    if (int.TryParse(lineValue.Substring(index + 1, lineValue.Length - index - 1), out var instanceId))
                                    {
                                        connection.RDP.AzureInstanceID = instanceId;
                                    }

                                    // The RDP type becomes Azure even when the instance number
                                    // does not parse.
                                    connection.RDP.RDPType = RDPType.Azure;
                                    continue;
                                }
                                catch 
                                {
                                    // A line too short for the offset, or with no '#', throws
                                    // before any property is set; the catch skips that line and
                                    // the rest of the file is still read.
                                    continue;
                                }
                            }
                            else if (line.ToLower().StartsWith("remoteapplicationprogram:s:"))
                            {
                                // A non-empty program turns the entry into a RemoteApp connection;
                                // an empty value leaves RemoteApp as it was.
                                connection.RDP.RemoteApplicationProgram = GetStringStartingWithLabelTrimStartCharacter(line, "remoteapplicationprogram:s:");
                                if (!string.IsNullOrEmpty(connection.RDP.RemoteApplicationProgram))
                                {
                                    connection.RDP.RemoteApp = true;
                                }
                            }
                            else if (line.ToLower().StartsWith("shell working directory:s:"))
                            {
                                connection.ShellWorkingDirectory = GetStringStartingWithLabel(line, "shell working directory:s:");
                            }
                            else if (line.ToLower().StartsWith("remoteapplicationcmdline:s:"))
                            {
                                connection.RDP.RemoteApplicationCmdLine = GetStringStartingWithLabel(line, "remoteapplicationcmdline:s:");
                            }
                            else if (line.ToLower().StartsWith("loadbalanceinfo:s:"))
                            {
                                connection.RDP.LoadBalanceInfo = GetStringStartingWithLabel(line, "loadbalanceinfo:s:");
                            }
                            else if (line.ToLower().StartsWith("workspace id:s:"))
                            {
                                connection.RDP.WorkspaceId = GetStringStartingWithLabel(line, "workspace id:s:");
                            }
                            else if (line.ToLower().StartsWith("alternate full address:s:"))
                            {
                                connection.RDP.AlternateFullAddress = GetStringStartingWithLabel(line, "alternate full address:s:");
                            }
                            else if (line.ToLower().StartsWith("use redirection server name:i:"))
                            {
                                // Like the bandwidth setting below, only a trimmed value of
                                // exactly 1 gives true; any other value, including an empty one,
                                // gives false.
                                connection.RDP.UseRedirectionServerName = IsStartIpWithLabel(line, "use redirection server name:i:");
                            }
                            else if (line.ToLower().StartsWith("bandwidthautodetect:i:"))
                            {
                                connection.RDP.BandWidthAutoDetect = IsStartIpWithLabel(line, "bandwidthautodetect:i:");
                            }
                        }

                        // The size preset is chosen only when no console address was read, and
                        // each test needs both dimensions to match exactly. For example 1024 by
                        // 768 gives XGA, while 1366 by 768, or a file with no size lines where
                        // both stay 0, gives CustomSize.
                        if (shouldExit)
                        {
                            if (width == 640 && height == 480)
                            {
                                connection.ScreenSize = ScreenSize.VGA;
                            }
                            else if (width == 800 && height == 600)
                            {
                                connection.ScreenSize = ScreenSize.SVGA;
                            }
                            else if (width == 1024 && height == 768)
                            {
                                connection.ScreenSize = ScreenSize.XGA;
                            }
                            else if (width == 1152 && height == 864)
                            {
                                connection.ScreenSize = ScreenSize.XGAPlus;
                            }
                            else if (width == 1280 && height == 1024)
                            {
                                connection.ScreenSize = ScreenSize.XGAPlus;
                            }
                            else if (width == 1440 && height == 900)
                            {
                                connection.ScreenSize = ScreenSize.WXGA_900;
                            }
                            else if (width == 1600 && height == 1200)
                            {
                                connection.ScreenSize = ScreenSize.UGA2K;
                            }
                            else if (width == 1680 && height == 1050)
                            {
                                connection.ScreenSize = ScreenSize.WSXGAPlus;
                            }
                            else if (width == 1920 && height == 1200)
                            {
                                connection.ScreenSize = ScreenSize.WUXGA;
                            }
                            else
                            {
                                connection.ScreenSize = ScreenSize.CustomSize;
                            }
                        }
                    }
                }

                return true;
            }
            catch
            {
                bool result = UIService.ShowErrorMessage(MsgResources.InvalidRemoteDesktopSession, false);

                return false;
            }
        }

        #endregion
        #region VNC
        /// <summary>
        /// Builds linked entries for the files picked for linking. Each existing path becomes a new
        /// connection in currentGroup, named after the file and holding its full path. .rdp files
        /// become RDP-configured entries and VNC configuration files become VNC entries; their
        /// content is not read here. Other types show an unsupported-file message and are skipped,
        /// empty or missing paths are skipped without a message, and the result is never null.
        /// </summary>
        private static Business.Connection[] ReadVNC(string[] vncFiles, string currentGroup)
        {
            if (Utils.ArrayUtils.IsNullOrEmpty(vncFiles))
                return new Business.Connection[0];

            List<Business.Connection> outConnections = new List<Business.Connection>();

            foreach (string s in vncFiles)
            {
                if (!string.IsNullOrEmpty(s))
                {
                    if (File.Exists(s))
                    {
                        var fileName = FileManager.GetFullPath(s);

                        // The entry name drops the extension, while ImportSource below keeps it.
                        Business.Connection connection = new Business.Connection { Group = currentGroup, Name = Path.GetFileNameWithoutExtension(fileName) };

                        if (FileManager.IsRDPConfigurationFile(fileName))
                        {
                            connection.RDPFileName = fileName;
                            connection.ConnectionType = ConnectionType.RDPConfigured;
                        }
                        else if (FileManager.IsVNCConfigurationFile(fileName))
                        {
                            connection.VNC.ConfigFileName = fileName;
                            connection.ConnectionType = ConnectionType.VNC;
                        }
                        else
                        {
                            UIService.ShowValidationMessage(MsgResources.OnlyRDPAndVNCFileSupported);
                            continue;
                        }

                        connection.ImportSource = Path.GetFileName(fileName);
                        outConnections.Add(connection);
                    }
                }
            }

            return outConnections.ToArray();
        }

        #endregion
        #region Protect/UnProtect

        /// <summary>
        /// Serializes the connections to XML. When the master key is not empty, it encrypts that
        /// XML with the key and the same fixed salt Unprotect passes when decrypting. With no key
        /// the plain XML is returned, and ReadConnectionsFromRDMFile can load it without a prompt.
        /// </summary>
        public static string Protect(Business.Connection[] connections, SecureString masterKey)
        {
            string xml = SerializationManager.SaveObjectToString(connections);

            // StringUtils.IsNullOrEmpty on the SecureString treats a null or zero-length key as no
            // key.
            if (!Utils.StringUtils.IsNullOrEmpty(masterKey))
                return EncryptionManager.EncryptWithSalt(xml, Utils.StringUtils.FromSecureString(masterKey), Guid.Empty.ToString());

            return xml;
        }

        public static string Unprotect(string content)
        {
            // Content is returned unchanged when it is empty, already XML, or contains the word
            // Connection anywhere after its first character, ignoring case. Only text that fails
            // all three tests is treated as encrypted.
            if (string.IsNullOrEmpty(content) || SerializationManager.IsXml(content) || content.IndexOf(nameof(Business.Connection), StringComparison.OrdinalIgnoreCase) > 0)
                return content;

            string xml = null;

            // Up to four master key attempts are made. A cancelled prompt returns null at once, a
            // decryption error is logged and shown with its message before the next prompt, and a
            // successful decryption ends the loop. If all four attempts fail the result is null.
            for (int i = 0; i < 4; i++)
            {
                try
                {
                    var result = UIService.ShowXmlMasteyKeyLogin();

                    if (result.Canceled)
                    {
                        xml = null;
                        break;
                    }

                    // The key typed at the prompt is used with the same fixed salt as Protect; any
                    // exception from decryption is caught below and leads to another attempt.
                    xml = EncryptionManager.DecryptWithSalt(content, result.MasterKey, Guid.Empty.ToString());
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);

                    bool show = UIService.ShowErrorMessage(MsgResources.TheEnteredMasterkeyIsInvalid + Environment.NewLine + ex.Message, false);
                    continue;
                }

                break;
            }

            return xml;
        }

        #endregion

        #region Strings

        /// <summary>
        /// Deserializes one connection from serialized text; a null or empty string gives null
        /// without calling the serializer.
        /// </summary>
        public static Business.Connection ReadConnectionFromString(string str)
        {
            if (string.IsNullOrEmpty(str))
                return null;

            return (Business.Connection)SerializationManager.LoadObjectFromString(str, typeof(Business.Connection), false, null);
        }

        /// <summary>
        /// Array version of ReadConnectionFromString. The text is deserialized as given, without
        /// the master key step that ReadConnectionsFromRDMFile applies.
        /// </summary>
        public static Business.Connection[] ReadConnectionsFromString(string str)
        {
            if (string.IsNullOrEmpty(str))
                return null;

            return (Business.Connection[])SerializationManager.LoadObjectFromString(str, typeof(Business.Connection[]), false, null);
        }
        #endregion

        #region Import/Export formats

        /// <summary>
        /// Deserializes an array from a string and runs it through the full import with the
        /// pre-import hook, like a file import but without the master key step.
        /// </summary>
        public static ImportResult ImportFromRDMString(string currentGroup, string value, ImportParameter parameters = null)
        {
            Business.Connection[] con = (Business.Connection[])SerializationManager.LoadObjectFromString(value, typeof(Business.Connection[]), false, null);
            return ImportFromRDMFile(currentGroup, con, true, parameters);
        }

        #endregion

        /// <summary>
        /// Loads the connections stored in a serialized file. An empty file name gives an empty
        /// array, and a file that FileUtils.FileIsValid rejects shows an error naming the file and
        /// gives null. Otherwise the text is read, passed through Unprotect, which may prompt for a
        /// master key, and deserialized as an array. ReadWindiff treats both the empty and the null
        /// result as no entries.
        /// </summary>
        public static Business.Connection[] ReadConnectionsFromRDMFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return new Connection[] { };
            }

            fileName = FileManager.GetFullPath(fileName);

            if (!Utils.FileUtils.FileIsValid(fileName))
            {
                string fn = Path.GetFileName(fileName);
                bool show = UIService.ShowErrorMessage(string.Format(MsgResources.TheFileXisEmptyOrInvalid, fn), false);
                return null;
            }

            string xml = Utils.FileUtils.ReadAllText(fileName);
            // Unprotect returns the text unchanged when it already looks like serialized
            // connections, so plain files load without a prompt.
            return (Business.Connection[])SerializationManager.LoadObjectFromString(Unprotect(xml), typeof(Business.Connection[]), false, null);
        }

        /// <summary>
        /// Serializes one connection; a null connection gives null rather than an empty string.
        /// </summary>
        public static string WriteConnectionToString(Business.Connection connection)
        {
            if (connection == null)
                return null;
            return SerializationManager.SaveObjectToString(connection);
        }

        /// <summary>
        /// Array version of WriteConnectionToString; the output is always plain serialized text,
        /// unlike Protect when given a key.
        /// </summary>
        public static string WriteConnectionsToString(Business.Connection[] connections)
        {
            if (connections == null)
                return null;
            return SerializationManager.SaveObjectToString(connections);
        }

        #region RDM AddOns

        /// <summary>
        /// Registered import add-ons, kept for the life of the process and shared by every caller
        /// of this static class.
        /// </summary>
        private static readonly List<ISessionImportAddOn> iSessionImportAddOns = new List<ISessionImportAddOn>();

        public static ISessionImportAddOn[] ImportAddOns
        {
            get
            {
                // Returns a copy, so callers cannot add to or remove from the registered list
                // through this property.
                return iSessionImportAddOns.ToArray();
            }
        }

        /// <summary>
        /// Adds an import add-on to the list. Null add-ons and add-ons whose AddOnID equals
        /// Guid.Empty are ignored. There is no check for one already present, so registering the
        /// same add-on twice lists it twice.
        /// </summary>
        public static void RegisterAddOn(ISessionImportAddOn sessionImportAddOn, bool isAddOn)
        {
            if (sessionImportAddOn == null || sessionImportAddOn.AddOnID == Guid.Empty)
                return;

            iSessionImportAddOns.Add(sessionImportAddOn);
        }

        #endregion

        #region Data Source

        /// <summary>
        /// Writes a single data source definition to a file through DataSourceExporter; a null data
        /// source or an empty file name does nothing. VersionStamp and Yubikey are reset on the
        /// passed object itself before saving, so the caller's instance is changed too.
        /// </summary>
        public static void ExportDataSource(string fileName, Business.DataSources.BaseConnectionDataSource dataSource)
        {
            if (dataSource == null || string.IsNullOrEmpty(fileName))
                return;

            dataSource.VersionStamp = string.Empty;
            dataSource.Yubikey = false;

            Client.Model.DataSourceExporter exporter = new Client.Model.DataSourceExporter()
            {
                DataSourceList = { dataSource }
            };

            SerializationManager.SaveObjectToFile(fileName, exporter);
        }

        /// <summary>
        /// Reads data source definitions from a file written by ExportDataSource. A missing file
        /// gives null without a message. A file that fails to deserialize logs the error, shows an
        /// error message and also gives null through the null-conditional access.
        /// </summary>
        public static Business.DataSources.BaseConnectionDataSource[] ImportDataSource(string fileName)
        {
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName)) return null;

            fileName = FileManager.GetFullPath(fileName);

            Client.Model.DataSourceExporter dataSourceExporter = null;

            try
            {
                dataSourceExporter = (Client.Model.DataSourceExporter)SerializationManager.LoadObjectFromFile(fileName, typeof(Client.Model.DataSourceExporter));
            }
            catch (Exception ex)
            {
                LogService.LogSilentError(ex);

                bool result = UIService.ShowErrorMessage(MsgResources.DataSourceNotImportedMakeSureDatasourceSupported, false);
            }

            return dataSourceExporter?.DataSources;
        }

        #endregion

        #region Export

        /// <summary>
        /// Writes connections to an HTML file built by HtmlExportService with the given password,
        /// then logs an HTML export for each connection. Nothing happens without export rights or
        /// with a null array, and an empty password shows a validation message instead of writing.
        /// The connections' own passwords are included unless includeConnectionPassword is false.
        /// </summary>
        public static void ExportConnectionToHtmlFile(Business.Connection[] connections, string fileName, string password, bool includeConnectionPassword = true)
        {
            if (!SecurityManager.CanExport || connections == null)
                return;

            if (string.IsNullOrEmpty(password))
            {
                UIService.ShowValidationMessage(MsgResources.ThePasswordIsRequired);
                return;
            }

            HtmlExportParameters parameters = new HtmlExportParameters
            {
                Password = password.ToSecureString(),
                IncludeConnectionPassword = includeConnectionPassword
            };

            // The file name without its extension is passed to the HTML export along with the
            // connections and parameters.
            string str = HtmlExportService.Export(connections.ToList(), Path.GetFileNameWithoutExtension(fileName), parameters);
            File.WriteAllText(fileName, str);

            // Logging comes after the write, so if the write throws, no export is logged.
            connections.ForEach(c => LogManager.LogConnectionExported(c, LogConnectionExportedFormat.HTML));
        }

        public static void ExportConnectionToXmlFile(Business.Connection[] connections, string fileName, string password)
        {
        }

        /// <summary>
        /// Writes connections to a serialized RDM file. Each distinct ID is exported once as a
        /// clone, with credentials cleared when includeCredentials is false. Related credential and
        /// VPN entries are added when inludeRelated is set, and groups can be removed with the
        /// other entries flattened. The list is then passed through Protect with the optional
        /// master key and written.
        /// </summary>
        public static void ExportToRDMFile(string fileName, Business.Connection[] connections, bool includeCredentials, bool logExport, bool inludeRelated, SecureString masterKey = null, bool removeAllGroups = false)
        {
            // A null or empty array, or an empty file name, writes nothing.
            if (ArrayUtils.IsNullOrEmpty(connections) || connections.Length == 0)
                return;
            if (string.IsNullOrEmpty(fileName))
                return;

            List<Business.Connection> outConnections = new List<Business.Connection>();

            foreach (var connection in connections)
            {
                // The ID test drops repeated IDs in the input and keeps the first occurrence.
                if (!outConnections.Exists(d => d.ID == connection.ID))
                {
                    var clone = connection.Clone(true);
                    // The clone gets the source's ID, so the exported entry keeps its identity and
                    // the ID tests here and in ForceLogExportList compare against the original
                    // IDs.
                    clone.ID = connection.ID;

                    if (!includeCredentials)
                    {
                        ClearCredentialFor(clone);
                    }

                    outConnections.Add(clone);
                }
            }

            if (inludeRelated)
            {
                // Runs on the already cloned list, so related entries are found from the clones'
                // references and appended as further clones.
                ForceLogExportList(outConnections, includeCredentials);
            }

            if (removeAllGroups)
            {
                // Walking backwards keeps RemoveAt from shifting entries not yet visited. Group
                // entries are removed and every other entry gets an empty group path, so no group
                // path is written.
                for (int i = outConnections.Count - 1; i >= 0; i--)
                {
                    if (outConnections[i].ConnectionType == ConnectionType.Group)
                    {
                        outConnections.RemoveAt(i);
                    }
                    else
                    {
                        outConnections[i].Group = string.Empty;
                    }
                }
            }

            // Protect returns plain XML when masterKey is null or empty; otherwise it returns
            // encrypted text that ReadConnectionsFromRDMFile needs the key to read.
            string save = Protect(outConnections.ToArray(), masterKey);

            FileManager.WriteAllText(fileName, save);

            // The log covers the input array, not outConnections, so related entries pulled in are
            // not logged, and an ID repeated in the input is logged once per occurrence.
            if (logExport)
                connections.ForEach(c => LogManager.LogConnectionExported(c));
        }

        #region rdp

        public static void ExportToRDPFile(Business.Connection connection, string fileName, OpenConnectionMode openConnectionMode)
        {

        }

        public static string WriteToRDP(Business.Connection connection, OpenConnectionMode openConnectionMode)
        {
            return null;
        }

        #endregion

        #endregion

        #region Xml Only

        /// <summary>
        /// Appends one element line built by GetXmlNode. With ignoreIfEmpty set, a null or empty
        /// value adds nothing; without it, an empty element is written.
        /// </summary>
        public static void AddXmlNode(StringBuilder xml, string name, string value, bool ignoreIfEmpty = false)
        {
            if (ignoreIfEmpty)
            {
                if (string.IsNullOrEmpty(value))
                    return;
            }

            xml.AppendLine(GetXmlNode(name, value));
        }

        /// <summary>
        /// Builds an element whose name goes through XmlConvert.EncodeName, so "Host Name" becomes
        /// "Host_x0020_Name". The value is passed through XmlEncode inside a CDATA section, and the
        /// closing tag uses the same encoded name.
        /// </summary>
        public static string GetXmlNode(string name, string value)
        {
            return $"<{XmlConvert.EncodeName(name)}><![CDATA[{Utils.StringUtils.XmlEncode(value)}]]></{XmlConvert.EncodeName(name)}>";
        }

        /// <summary>
        /// True only when FileUtils.FileIsValid accepts the file and SerializationManager does not
        /// see it as an empty XML file; the content is not parsed further here.
        /// </summary>
        public static bool IsValidXmlFile(string filename)
        {
            if (!Utils.FileUtils.FileIsValid(filename))
            {
                return false;
            }

            if (SerializationManager.IsEmptyXmlFile(filename))
            {
                return false;
            }

            return true;
        }
        #endregion
    }
}
