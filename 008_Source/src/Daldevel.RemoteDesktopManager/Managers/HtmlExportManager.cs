/*
 * Builds one self-contained HTML page from a list of connections and returns it as a string.
 * Export first renders the body, and while doing so each plugin writer records which type
 * descriptors it used in two shared lists. WriteStyles and the image loop then emit CSS only for
 * those descriptors and for each distinct connection image. The head is assembled last: title, the
 * mode's stylesheet, the password-prompt script when a password is set, and the collected styles.
 * The public helpers build table rows, item-content wrappers, encrypted blocks and image CSS
 * classes, and descriptors can call them from their own ExportToHtml.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Security;

using Core;
using Core.Graphics;

using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class HtmlExportManager
    {
        /// <summary>
        /// Returns the complete document text. A null parameters object is replaced with a default
        /// instance, so every later step can read Mode, Password and ShowState without null checks.
        /// </summary>
        public static string Export(List<Connection> connections, string title, HtmlExportParameters parameters)
        {
            if (parameters == null)
            {
                parameters = new HtmlExportParameters();
            }

            StringBuilder html = new StringBuilder();
            StringBuilder body = new StringBuilder();
            StringBuilder styles = new StringBuilder();

            // These two lists are filled by WriteConnections and read by WriteStyles, so the body
            // must be written before the styles. Otherwise no descriptor CSS would be emitted.
            var usedConnectionTypeDescriptors = new List<ConnectionTypeDescriptor>();
            var usedConnectionTypeDataEntryDescriptors = new List<DataEntryConnectionTypeDescriptor>();

            WriteConnections(connections, usedConnectionTypeDescriptors, usedConnectionTypeDataEntryDescriptors, body, parameters);
            WriteStyles(usedConnectionTypeDataEntryDescriptors, styles, usedConnectionTypeDescriptors, parameters);
            // The keys are image names or image hashes and serve as a set, so each image's CSS
            // rule is emitted once. Only top-level connections and their direct children are
            // visited. An image name is checked first, and the hash is used only when the name is
            // empty or already seen.
            var hashTable = new Hashtable();
            foreach (var connection in connections)
            {
                if (!string.IsNullOrEmpty(connection.ImageName) && !hashTable.ContainsKey(connection.ImageName))
                {
                    // The class name given here comes from GetCssClassName. It matches the class
                    // that WriteGenericHead puts on the row's img element, so the base64 image
                    // rule attaches to that icon.
                    styles.AppendLine(GetDefaultHtmlStyle(GetLargeConnectionImage(connection), GetCssClassName(connection), parameters.Mode));
                    hashTable.Add(connection.ImageName, null);
                }
                else if (connection.HasImage && !hashTable.ContainsKey(connection.ImageMD5))
                {
                    styles.AppendLine(GetDefaultHtmlStyle(GetLargeConnectionImage(connection), GetCssClassName(connection), parameters.Mode));
                    hashTable.Add(connection.ImageMD5, null);
                }

                foreach (var childConnection in connection.Children)
                {
                    if (!string.IsNullOrEmpty(childConnection.ImageName) && !hashTable.ContainsKey(childConnection.ImageName))
                    {
                        styles.AppendLine(GetDefaultHtmlStyle(GetLargeConnectionImage(childConnection), GetCssClassName(childConnection), parameters.Mode));
                        hashTable.Add(childConnection.ImageName, null);
                    }
                    else if (childConnection.HasImage && !hashTable.ContainsKey(childConnection.ImageMD5))
                    {
                        styles.AppendLine(GetDefaultHtmlStyle(GetLargeConnectionImage(childConnection), GetCssClassName(childConnection), parameters.Mode));
                        hashTable.Add(childConnection.ImageMD5, null);
                    }
                }
            }

            html.AppendLine("<!Doctype HTML>");
            html.AppendLine("<html lang=\"en\">");
            html.AppendLine("<head>");
            html.AppendFormat("<title>{0}</title>", title);
            html.AppendLine();
            html.AppendLine("<style type=\"text/css\">");
            html.AppendLine();

            string cssCommon;
            // Picks the common stylesheet resource by mode. NonCollapsible uses the high-contrast
            // sheet, Light uses the light sheet, and any other mode falls back to the default
            // sheet.
            switch (parameters.Mode)
            {
                case HtmlExportMode.Light:
                    cssCommon = "RemoteDesktopManager.Light.css";
                    break;
                case HtmlExportMode.NonCollapsible:
                    cssCommon = "RemoteDesktopManager.HighContrast.css";
                    break;
                default:
                    cssCommon = "RemoteDesktopManager.css";
                    break;
            }
            html.Append(ReportDescriptor.GetCssText(cssCommon, new Guid("726f9c6f-12b6-4f52-9a48-164ae00fed50")));
            html.AppendLine();

            var protectedContent = new StringBuilder();
            // The password-prompt script is included only when the secure password converts to a
            // non-empty string. GetProtectedBlock writes encrypted div elements, and this script
            // is what prompts for the password when the page is viewed.
            if (!string.IsNullOrEmpty(parameters.Password.FromSecureString()))
            {
                // Each {PLACEHOLDER} token in the embedded script is replaced with the localized
                // UI string, so the prompt, buttons and error messages appear in the application's
                // language.
                protectedContent.Append(ManifestManager.GetText(@"Daldevel.RemoteDesktopManager.Resources.Javascript.protected.js"));
                protectedContent.Replace("{PLEASE_ENTER_THE_PASSWORD}", UIResources.lblPleaseEnterThePassword);
                protectedContent.Replace("{INVALID_PASSWORD}", UIResources.lblInvalidPassword);
                protectedContent.Replace("{ENTER_THE_PASSWORD}", UIResources.lblEnterPassword);
                protectedContent.Replace("{CANCEL_PASSWORD_INPUT}", UIResources.butCancel);
                protectedContent.Replace("{OK_PASSWORD_INPUT}", UIResources.butOk);
                protectedContent.Replace("{BAD_KEY}", UIResources.lblBadKey);
                protectedContent.Replace("{DECRYPTION_ERROR}", UIResources.lblDecryptionErrorMaybeBadCipher);
                protectedContent.Replace("{DECRYPTION_ERROR_MAYBE_BAD_KEY}", UIResources.lblDecryptionErrorMaybeBadKey);
                protectedContent.Replace("{INVALID_KEY_SIZE_SPECIFIED}", UIResources.lblInvalidKeySizeSpecified);
                html.Append(protectedContent);
            }
            html.AppendLine();

            // The per-image and per-descriptor CSS gathered above follows the common stylesheet,
            // so these rules come later in the cascade.
            if (styles.Length > 0)
            {
                html.AppendLine("/* CSS Styles */");
                html.Append(styles);
                html.AppendLine();
                html.AppendLine("</style>");
            }

            html.AppendLine("</head>");
            // The body builder already contains its own opening and closing container div, which
            // WriteConnections writes.
            html.Append(body);
            html.AppendLine("</html>");

            return html.ToString();
        }

        /// <summary>
        /// Wraps all connections in a single "container page" div. Each connection is dispatched by
        /// type: data entries and documents have dedicated writers, and everything else goes
        /// through WriteGeneric.
        /// </summary>
        private static void WriteConnections(IEnumerable<Connection> connections, List<ConnectionTypeDescriptor> usedConnectionTypeDescriptors, List<DataEntryConnectionTypeDescriptor> usedConnectionTypeDataEntryDescriptors, StringBuilder body, HtmlExportParameters parameters)
        {
            body.AppendLine("<div class=\"container page\">");

            connections.ForEach(connection =>
            {
                switch (connection.ConnectionType)
                {
                    case ConnectionType.DataEntry:
                        WriteDataEntry(connection, body, usedConnectionTypeDescriptors, usedConnectionTypeDataEntryDescriptors, parameters);
                        break;
                    case ConnectionType.Document:
                        WriteDocument(connection, body, usedConnectionTypeDescriptors, usedConnectionTypeDataEntryDescriptors, parameters);
                        break;
                    default:
                        WriteGeneric(connection, body, usedConnectionTypeDescriptors, usedConnectionTypeDataEntryDescriptors, parameters);
                        break;
                }
            });

            body.AppendLine("</div>");
        }

        private static void WriteGeneric(Connection connection, StringBuilder body, List<ConnectionTypeDescriptor> usedConnectionTypeDescriptors, List<DataEntryConnectionTypeDescriptor> usedConnectionTypeDataEntryDescriptors, HtmlExportParameters parameters)
        {
            // Variables are resolved only in NonCollapsible mode. ApplyVariables is given depth 0
            // here, while WriteChildren passes 1 for children.
            var resolveVariables = parameters.Mode == HtmlExportMode.NonCollapsible;
            connection = VariableManager.ApplyVariables(false, resolveVariables, connection, 0);

            // WriteGenericHead leaves the post-start-content div open. The final
            // WriteClosingPluginDiv in WriteChildren closes it, so the head and the children call
            // must stay paired.
            WriteGenericHead(connection, body, parameters, false);
            WriteGroupInformation(connection, body);
            WriteGenericPlugin(connection, body, usedConnectionTypeDescriptors, parameters);
            // Generic connections pass writeDiv true, so their children get an indented
            // post-start-content div. Documents and data entries pass false, which adds the
            // no-indent class.
            WriteChildren(connection, body, usedConnectionTypeDescriptors, usedConnectionTypeDataEntryDescriptors, parameters, resolveVariables, true);
        }

        /// <summary>
        /// Unlike WriteGeneric, this writer does not run ApplyVariables on the top-level
        /// connection. resolveVariables affects only its children.
        /// </summary>
        private static void WriteDocument(Connection connection, StringBuilder body, List<ConnectionTypeDescriptor> usedConnectionTypeDescriptors, List<DataEntryConnectionTypeDescriptor> usedConnectionTypeDataEntryDescriptors, HtmlExportParameters parameters)
        {
            var resolveVariables = parameters.Mode == HtmlExportMode.NonCollapsible;

            WriteGenericHead(connection, body, parameters, false);
            WriteDocumentInformation(connection, body);
            WriteGenericPlugin(connection, body, usedConnectionTypeDescriptors, parameters);
            WriteChildren(connection, body, usedConnectionTypeDescriptors, usedConnectionTypeDataEntryDescriptors, parameters, resolveVariables, false);
        }

        /// <summary>
        /// Data entries use the data-entry information block and the data-entry plugin path. Their
        /// children are handled the same way as in the other writers.
        /// </summary>
        private static void WriteDataEntry(Connection connection, StringBuilder body, List<ConnectionTypeDescriptor> usedConnectionTypeDescriptors, List<DataEntryConnectionTypeDescriptor> usedConnectionTypeDataEntryDescriptors, HtmlExportParameters parameters)
        {
            var resolveVariables = parameters.Mode == HtmlExportMode.NonCollapsible;

            WriteGenericHead(connection, body, parameters, false);
            WriteDataEntryInformation(connection, body);
            WriteDataEntryPlugin(connection, body, usedConnectionTypeDataEntryDescriptors, parameters);
            WriteChildren(connection, body, usedConnectionTypeDescriptors, usedConnectionTypeDataEntryDescriptors, parameters, resolveVariables, false);
        }

        /// <summary>
        /// Writes each child with its own head, information block and plugin output, then closes
        /// that child's post-start-content div. The trailing close after the loop ends the parent's
        /// post-start-content div, which WriteGenericHead opened. With no children, only that
        /// parent div is closed.
        /// </summary>
        private static void WriteChildren(Connection connection, StringBuilder body, List<ConnectionTypeDescriptor> usedConnectionTypeDescriptors, List<DataEntryConnectionTypeDescriptor> usedConnectionTypeDataEntryDescriptors, HtmlExportParameters parameters, bool resolveVariables, bool writeDiv)
        {
            foreach (Connection child in connection.Children)
            {
                Connection childConnection = VariableManager.ApplyVariables(false, resolveVariables, child, 1);
                WriteGenericHead(childConnection, body, parameters, writeDiv);

                // The switch tests the original child's type, but the variable-applied copy is
                // what gets written. Data-entry children use the data-entry writers, and every
                // other type is written like a group.
                switch (child.ConnectionType)
                {
                    case ConnectionType.DataEntry:
                        WriteDataEntryInformation(childConnection, body);
                        WriteDataEntryPlugin(childConnection, body, usedConnectionTypeDataEntryDescriptors, parameters);
                        break;
                    default:
                        WriteGroupInformation(childConnection, body);
                        WriteGenericPlugin(childConnection, body, usedConnectionTypeDescriptors, parameters);
                        break;
                }

                WriteClosingPluginDiv(body);
            }

            WriteClosingPluginDiv(body);
        }

        /// <summary>
        /// Looks up the descriptor by type and subtype and records it once in the used list so
        /// WriteStyles emits its CSS. It then appends the descriptor's own HTML. When no descriptor
        /// is found, nothing is written and nothing is recorded.
        /// </summary>
        private static void WriteGenericPlugin(Connection connection, StringBuilder div, List<ConnectionTypeDescriptor> usedConnectionTypeDescriptors, HtmlExportParameters parameters)
        {
            ConnectionTypeDescriptor descriptor = ConnectionTypeManager.Find(connection.ConnectionType, connection.ConnectionSubType);
            if (descriptor == null)
            {
                return;
            }

            if (!usedConnectionTypeDescriptors.Contains(descriptor))
            {
                usedConnectionTypeDescriptors.Add(descriptor);
            }
            div.AppendLine(descriptor.ExportToHtml(connection, parameters));
        }

        /// <summary>
        /// A data entry can hold several connection types, and each one is exported in order. A
        /// missing descriptor is logged and skipped; the lambda's return moves on to the next entry
        /// rather than stopping the loop.
        /// </summary>
        private static void WriteDataEntryPlugin(Connection connection, StringBuilder div, List<DataEntryConnectionTypeDescriptor> usedConnectionTypeDataEntryDescriptors, HtmlExportParameters parameters)
        {
            connection.DataEntry.ConnectionTypes.ForEach(dataEntryConnectionTypeInfo =>
            {
                DataEntryConnectionTypeDescriptor descriptor = DataEntryConnectionTypeManager.Find(dataEntryConnectionTypeInfo.DataEntryConnectionType, dataEntryConnectionTypeInfo.SubConnectionType);

                if (descriptor == null)
                {
                    LogManager.LogInfo(string.Format("The data entry connection type '{0}/.../{1}' could not be found.", dataEntryConnectionTypeInfo.DataEntryConnectionType, dataEntryConnectionTypeInfo.SubConnectionType));
                    return;
                }

                if (!usedConnectionTypeDataEntryDescriptors.Contains(descriptor))
                {
                    usedConnectionTypeDataEntryDescriptors.Add(descriptor);
                }
                div.AppendLine(descriptor.ExportToHtml(connection, parameters));
            });
        }

        private static void WriteClosingPluginDiv(StringBuilder div)
        {
            div.AppendLine("</div>");
        }

        /// <summary>
        /// Opens the post-start-content and lower-information divs, may write a check-out or lock
        /// table, and always leaves a table open. WriteGenericHead fills that table with one row,
        /// then WriteClosingDivDataEntry closes the table and the lower-information div. The
        /// post-start-content div stays open for the caller.
        /// </summary>
        private static void WriteLowerInformation(Connection connection, StringBuilder div, HtmlExportParameters parameters, bool writeDiv = false)
        {
            //Start
            div.AppendFormat(writeDiv ? "<div class=\"post-start-content\">" : "<div class=\"post-start-content no-indent\">");
            div.AppendLine("<div class=\"lower-information\">");

            //Information
            var connectionStateInformations = ConnectionStateManager.ConnectionStateInformations ?? new Business.Results.ConnectionStateInformation[0];
            // A null state list is replaced with an empty array, so a connection without state
            // information gets null here and no state table.
            var connectionStateInformation = connectionStateInformations.FirstOrDefault(p => p.ConnectionID == connection.ID);
            if (parameters.ShowState)
            {
                if (connectionStateInformation != null)
                {
                    var type = string.Empty;
                    var edit = "Locked";
                    var user = string.Empty;
                    var comment = string.Empty;

                    // Checkout reads the user name and comment from the data source's check-out
                    // record, and the comment may stay empty if no record exists. LockWrite
                    // changes the action text to "Edited". None only opens the content table and
                    // returns early. Any other state keeps "Locked" with an empty type label.
                    switch (connectionStateInformation.State)
                    {
                        case ConnectionStateType.Checkout:
                            type = UIResources.lblCheckedOut;
                            var item = ConnectionManager.DataSource.State.GetCheckOut(connection.ID.ToString());
                            if (item != null)
                            {
                                user = UserManager.GetUserNameByUserInfoID(item.UserID);
                                comment = item.Comment;
                            }
                            break;
                        case ConnectionStateType.LockWrite:
                            type = UIResources.lblLockedEdit;
                            edit = "Edited";
                            break;
                        case ConnectionStateType.None:
                            div.AppendLine("<table>");
                            return;
                    }

                    // A non-empty comment is wrapped for display after the user name; for example,
                    // "maintenance" becomes " (maintenance)".
                    if (!string.IsNullOrEmpty(comment))
                    {
                        comment = string.Format(" ({0})", comment);
                    }

                    div.AppendLine("<table class=\"checked-out\"><tr><td>" + user + comment + "</td><td>" + edit + "</td><td>" + type + "</td></tr></table>");
                }
            }

            div.AppendLine("<table>");
        }

        /// <summary>
        /// Closes the content table and the lower-information div that WriteLowerInformation
        /// opened. It does not close post-start-content.
        /// </summary>
        private static void WriteClosingDivDataEntry(StringBuilder div)
        {
            div.AppendLine("</table>");
            div.AppendLine("</div>");
        }

        #region Meta Head/Content
        /// <summary>
        /// Adds a description row based on DescriptionMode. Text is skipped when empty and shown in
        /// a pre block. Rtf is converted to plain text and shown the same way. Url is rendered as
        /// an encoded link. Any other mode writes nothing.
        /// </summary>
        private static void WriteMetaHead(Connection connection, StringBuilder div)
        {
            switch (connection.DescriptionMode)
            {
                case DescriptionMode.Text:

                    if (String.IsNullOrEmpty(connection.Description))
                    {
                        return;
                    }

                    div.Append(GetLabelValueRowAdvanced("description-text", UIResources.lblDescription, connection.Description, false, true));
                    break;
                case DescriptionMode.Rtf:
                    string description = RtfHelper.ToText(connection.DescriptionRtf);
                    div.Append(GetLabelValueRowAdvanced("description-rtf", UIResources.lblDescription, description, false, true));
                    break;
                case DescriptionMode.Url:
                    div.Append(GetLabelValueRowAdvanced("description-url", UIResources.lblDescription, connection.DescriptionUrlFormatted, true, false));
                    break;
            }
        }

        /// <summary>
        /// Turns the connection's keywords into encoded tag spans and writes them as one row.
        /// Disabled keywords are dropped, and an empty result writes no row because WriteLabelRow
        /// ignores empty values.
        /// </summary>
        private static void WriteMetaInformation(Connection connection, StringBuilder div)
        {
            StringBuilder tags = new StringBuilder();
            Keyword[] keywords = KeywordsManager.GetKeywords(connection.MetaInformation.Keywords, connection.ToSingleArray()).ToArray();

            if (keywords.Length == 0)
            {
                return;
            }

            foreach (var keyword in keywords)
            {
                if (keyword.Enabled)
                {
                    tags.AppendFormat("<span class=\"tag\">{0}</span>", Daldevel.Utils.HtmlUtils.HtmlEncode(keyword.Value));
                }
            }

            // Encoding is switched off because each keyword value was already encoded inside its
            // span. Encoding again would escape the span markup itself.
            WriteLabelRow("tags", UIResources.lblTags, tags.ToString(), div, false);
        }

        /// <summary>
        /// Rows are first collected in a separate builder so the item-content wrapper is written
        /// only when at least one row exists. The group row is skipped when GroupMain equals the
        /// connection's own name.
        /// </summary>
        private static void WriteGroupInformation(Connection connection, StringBuilder div)
        {
            StringBuilder html = new StringBuilder();

            if (connection.GroupMain != connection.Name)
            {
                WriteLabelRow("group", UIResources.lblGroupFolder, connection.GroupMain, html);
            }

            if (connection.IsExternalRepository)
            {
                WriteLabelRow("repository", UIResources.lblRepository, RepositoryManager.GetRepositoryName(connection.RepositoryID.ToGuid()), html);
            }

            WriteMetaHead(connection, html);
            // ToDateString returns an empty string for a missing expiration, which makes
            // WriteLabelRow skip the row.
            WriteLabelRow("expiration", UIResources.lblExpiration, ToDateString(connection.MetaInformation.Expiration), html);

            WriteMetaInformation(connection, html);

            //Begin
            if (String.IsNullOrEmpty(html.ToString()))
            {
                return;
            }

            WriteItemContentStart("default", null, true, div);
            //Content
            div.Append(html);
            WriteItemContentEnd(true, div);
        }

        private static void WriteDocumentInformation(Connection connection, StringBuilder div)
        {
            StringBuilder html = new StringBuilder();
            // This tests the shared output builder rather than the local one. The early return
            // happens only when nothing has been written to div yet.
            if (String.IsNullOrEmpty(div.ToString()))
            {
                return;
            }

            // Here the wrapper is opened straight on the output and the group row is written into
            // it directly. Only the tags go through the local builder.
            WriteItemContentStart("default", null, true, div);
            if (connection.GroupMain != connection.Name)
            {
                WriteLabelRow("group", UIResources.lblGroup, connection.GroupMain, div);
            }

            WriteMetaInformation(connection, html);
            div.Append(html);

            WriteItemContentEnd(true, div);
        }

        private static void WriteDataEntryInformation(Connection connection, StringBuilder div)
        {
            StringBuilder html = new StringBuilder();

            if (connection.GroupMain != connection.Name)
            {
                WriteLabelRow("group", UIResources.lblGroup, connection.GroupMain, html);
            }

            // A non-empty DownloadUrl takes priority over Url for the website row. If both are
            // empty, no row is written.
            if (!string.IsNullOrEmpty(connection.DataEntry.DownloadUrl))
            {
                WriteLabelRow("website", UIResources.lblWebsite, connection.DataEntry.DownloadUrl, html);
            }
            else
            {
                WriteLabelRow("website", UIResources.lblWebsite, connection.DataEntry.Url, html);
            }

            WriteMetaHead(connection, html);
            WriteLabelRow("expiration", UIResources.lblExpiration, ToDateString(connection.MetaInformation.Expiration), html);
            WriteMetaInformation(connection, html);
            WriteLabelRow("employee", UIResources.lblEmployee, connection.DataEntry.Employee, html);
            WriteLabelRow("machine-name", UIResources.lblMachineName, connection.DataEntry.Host, html);

            if (String.IsNullOrEmpty(html.ToString()))
            {
                return;
            }

            WriteItemContentStart("default", null, true, div);
            div.Append(html);
            WriteItemContentEnd(true, div);
        }
        #endregion

        #region Generic Head/Content
        /// <summary>
        /// Writes the icon, encoded title and type name as a single row inside the table that
        /// WriteLowerInformation opened, then closes that table. The img element's class from
        /// GetCssClassName must match a CSS rule emitted in Export for the icon to appear.
        /// </summary>
        private static void WriteGenericHead(Connection connection, StringBuilder div, HtmlExportParameters parameters, bool writeDiv = false)
        {
            WriteLowerInformation(connection, div, parameters, writeDiv);
            div.AppendFormat("<tr><td><img class=\"{0}\" /></td>", GetCssClassName(connection));
            div.AppendFormat("<td><div class=\"{0}\">{1}</div>", "title", Daldevel.Utils.HtmlUtils.HtmlEncode(connection.NameExpanded));
            div.AppendFormat("<div class=\"{0}\">{1}</div></td></tr>", "subtitle", ConnectionTypeManager.GetTypeName(connection));
            WriteClosingDivDataEntry(div);
        }
        #endregion

        #region Common
        /// <summary>
        /// Formats a date with the application's date format, returning an empty string for null so
        /// callers can skip the row.
        /// </summary>
        public static string ToDateString(DateTime? dateTime)
        {
            return dateTime == null ? string.Empty : dateTime.Value.ToString(FormatManager.GetDateFormat(false));
        }

        /// <summary>
        /// Appends a label/value row only when the value is non-empty. With htmlEncode false, the
        /// value is inserted as raw markup.
        /// </summary>
        public static void WriteLabelRow(string className, string label, string value, StringBuilder body, bool htmlEncode = true)
        {
            if (!String.IsNullOrEmpty(value))
            {
                body.Append(GetLabelValueRow(className, label, value, htmlEncode));
            }
        }

        public static string GetLabelValueRow(string className, string labelValue, string value, bool htmlEncode = true)
        {
            // When encoding is on, characters that are illegal in paths are removed before HTML
            // encoding. The label is never encoded.
            return String.Format("<tr class=\"{0}\"><td class=\"label\">{1}</td><td class=\"value\">{2}</td></tr>", className, labelValue, htmlEncode ? Daldevel.Utils.HtmlUtils.HtmlEncode(FileUtils.TrimIllegalPathChars(value)) : value);
        }

        public static string GetLabelValueRowAdvanced(string className, string labelValue, string value, bool href = false, bool pre = false)
        {
            // The placeholders are ordered so that pre wraps the anchor, which wraps the encoded
            // value. For example, href true and pre false give <a href="v" class="c"
            // target="_blank">v</a>. The value is used encoded both as the link target and as the
            // text.
            return String.Format("<tr class=\"{0}\"><td class=\"label\">{1}</td><td class=\"value\">{5}{3}{2}{4}{6}</td></tr>",
                                    className,
                                    labelValue,
                                    Daldevel.Utils.HtmlUtils.HtmlEncode(value),
                                    href ? String.Format("<a href=\"{0}\" class=\"{1}\" target=\"_blank\">", Daldevel.Utils.HtmlUtils.HtmlEncode(value), className) : string.Empty,
                                    href ? "</a>" : string.Empty,
                                    pre ? "<pre>" : string.Empty,
                                    pre ? "</pre>" : string.Empty);
        }

        /// <summary>
        /// Builds a div-based label and memo block. Both the label and the value are inserted
        /// without encoding.
        /// </summary>
        public static string GetDivLabelValueMemo(string className, string labelValue, string value)
        {
            return String.Format("<div class=\"{0}\"><div class=\"label\">{1}</div><div class=\"memo\">{2}</div></div>", className, labelValue, value);
        }

        public static string GetTitleRow(string className, string value)
        {
            return String.Format("<div class=\"{0}\">{1}</div>", className, value);
        }

        /// <summary>
        /// The same value is used as both the link target and the link text, and the link opens in
        /// a new window.
        /// </summary>
        public static string GetTitleRowUrl(string className, string value)
        {
            return String.Format("<div class=\"{0}\">{2}{1}{3}</div>", className, value, String.Format("<a href=\"{0}\" target=\"_blank\">", value), "</a>");
        }

        public static string GetValueColumn(string className, string value)
        {
            return String.Format("<td class=\"{0}\">{1}</td>", className, value);
        }

        /// <summary>
        /// Encodes the value and writes a row whose value cell has the with-returns class. Empty
        /// values write nothing.
        /// </summary>
        public static void WriteLabelRowWithReturns(string className, string labelValue, string value, StringBuilder div)
        {
            if (String.IsNullOrEmpty(value))
            {
                return;
            }

            div.Append(GetLabelValueRowWithReturns(className, labelValue, Daldevel.Utils.HtmlUtils.HtmlEncode(value)));
        }

        /// <summary>
        /// The caller must pass an already encoded value, because this method inserts it as is.
        /// </summary>
        public static string GetLabelValueRowWithReturns(string className, string labelValue, string value)
        {
            return String.Format("<tr class=\"{0}\"><td class=\"label\">{1}</td><td class=\"value with-returns\">{2}</td></tr>", className, labelValue, value);
        }

        /// <summary>
        /// Wraps a prepared section in the item-content block, or writes nothing when the section
        /// is null or empty.
        /// </summary>
        public static void WriteItemContent(StringBuilder section, string htmlStyleName, string imageStyleName, StringBuilder div)
        {
            if (section == null || String.IsNullOrEmpty(section.ToString()))
            {
                return;
            }

            WriteItemContentStart(htmlStyleName, imageStyleName, true, div);
            div.Append(section);
            WriteItemContentEnd(true, div);
        }

        /// <summary>
        /// Opens the two item-content divs and, optionally, a table. WriteItemContentEnd must be
        /// called with the same table flag to close exactly what was opened here. A null builder is
        /// ignored.
        /// </summary>
        public static void WriteItemContentStart(string htmlStyleName, string imageStyleName, bool table, StringBuilder div)
        {
            if (div == null)
            {
                return;
            }

            div.AppendFormat("<div class=\"item-content {0}\">", htmlStyleName);
            div.AppendFormat("<div class=\"item-content-body\">");
            if (table)
            {
                div.AppendFormat("<table>");
            }
        }

        public static void WriteItemContentEnd(bool table, StringBuilder div)
        {
            if (div == null)
            {
                return;
            }

            if (table)
            {
                div.Append("</table>");
            }
            div.Append("</div>");
            div.Append("</div>");
        }
        #endregion

        /// <summary>
        /// Returns an empty string for empty data or missing parameters. Without a password, and
        /// with unencrypted output allowed, the data is returned unchanged. In all other cases the
        /// HTML-encoded data is encrypted with the password into a data-cipher attribute, and a new
        /// GUID is used as the div id, so every call yields a distinct element.
        /// </summary>
        public static string GetProtectedBlock(string data, HtmlExportParameters parameters)
        {
            if (string.IsNullOrEmpty(data) || parameters == null)
            {
                return string.Empty;
            }
            if (StringUtils.IsNullOrEmpty(parameters.Password) && parameters.AllowUnencryptedPassword)
            {
                return data;
            }

            return String.Format("<div class=\"protected\" id=\"{0}\" data-cipher=\"{1}\"></div>", Guid.NewGuid().ToString(), EncryptionUtils.GibberishAesEncrypt(HtmlUtils.HtmlEncode(data), parameters.Password.FromSecureString()));
        }

        /// <summary>
        /// Derives the icon CSS class. A custom image gives "img_" plus its hash. Document,
        /// meta-information, credential, group and shared-file types use the type name. Any other
        /// type uses the first non-empty value among the image name, the master subtype, and the
        /// type and subtype concatenated, and "Generic" when all of them are empty.
        /// </summary>
        public static string GetCssClassName(Connection connection)
        {
            if (connection.HasImage)
            {
                return "img_" + connection.ImageMD5;
            }
            if (connection.ConnectionType == ConnectionType.Document || connection.ConnectionType == ConnectionType.MetaInformation || connection.ConnectionType == ConnectionType.Credential || connection.ConnectionType == ConnectionType.Group || connection.ConnectionType == ConnectionType.SharedFile)
            {
                return connection.ConnectionType.ToString();
            }
            else
            {
                return new string[] { connection.ImageName, connection.ConnectionMasterSubType, connection.ConnectionType + connection.ConnectionSubType, "Generic" }.FirstOrDefault(p => !String.IsNullOrEmpty(p));
            }
        }

        /// <summary>
        /// Returns the connection's image name, or the given default when the connection is null or
        /// has no image name.
        /// </summary>
        public static string GetImageStyleName(Connection connection, string defaultStyleName)
        {

            if (connection == null || String.IsNullOrEmpty(connection.ImageName))
            {
                return defaultStyleName;
            }
            return connection.ImageName;
        }

        /// <summary>
        /// Builds a CSS rule that embeds the image as base64 PNG content for img elements with the
        /// given class. The doubled braces produce literal braces in the format string. Light mode
        /// first resizes the image to 24x24 and adds float and size rules. When the image or its
        /// resized copy is null, the result is an empty string.
        /// </summary>
        public static string GetDefaultHtmlStyle(IImage largeImage, string htmlStyleName, HtmlExportMode mode)
        {
            if (mode == HtmlExportMode.Light)
            {
                var largeConnectionimage = ImageUtilsService.ResizeImage(largeImage, 24, 24);
                if (largeConnectionimage != null)
                {
                    return String.Format(System.Globalization.CultureInfo.CurrentCulture, @"img.{0} {{ content: url(data:image/png;base64,{1}); float: left; width: 24px; height: 24px;  margin-right: 0.3rem; }}", htmlStyleName, LargeConnectionimageToBase64(largeConnectionimage));
                }
            }
            else if (largeImage != null)
            {
                return String.Format(System.Globalization.CultureInfo.CurrentCulture, @"img.{0} {{ content: url(data:image/png;base64,{1}); }}", htmlStyleName, LargeConnectionimageToBase64(largeImage));
            }

            return string.Empty;
        }

        /// <summary>
        /// Conversion failures are logged and give an empty string, so one bad image yields a rule
        /// with an empty data URL instead of stopping the export.
        /// </summary>
        private static string LargeConnectionimageToBase64(IImage largeImage)
        {
            try
            {
                return ImageUtilsService.ImageToBase64(largeImage, ImageFormat.Png);
            }
            catch (Exception ex)
            {
                LogService.LogError(ex);
                return String.Empty;
            }
        }

        private static IImage GetLargeConnectionImage(Connection connection)
        {
            return ImageManager.GetLargeImage(connection);
        }

        /// <summary>
        /// Appends each used descriptor's style for the current mode, followed by the "default" and
        /// "phone" image rules. Outside Light mode the default rule receives a null image and so
        /// adds only an empty line.
        /// </summary>
        private static void WriteStyles(List<DataEntryConnectionTypeDescriptor> usedConnectionDataEntryTypeDescriptors, StringBuilder htmlBuilder, List<ConnectionTypeDescriptor> usedConnectionTypeDescriptors, HtmlExportParameters parameters)
        {
            var exportMode = parameters.Mode;

            usedConnectionTypeDescriptors.ForEach(_ => htmlBuilder.AppendLine(_.GetHtmlStyle(exportMode)));
            usedConnectionDataEntryTypeDescriptors.ForEach(_ => htmlBuilder.AppendLine(_.GetHtmlStyle(exportMode)));

            if (exportMode == HtmlExportMode.Light)
            {
                htmlBuilder.AppendLine(GetDefaultHtmlStyle(Image.ImageNamed(Resources.InformationLarge), "default", exportMode));
            }
            else
            {
                htmlBuilder.AppendLine(GetDefaultHtmlStyle(null, "default", exportMode));
            }
            htmlBuilder.AppendLine(GetDefaultHtmlStyle(Image.ImageNamed(Resources.RibbonPhoneLarge), "phone", exportMode));
        }
    }
}
