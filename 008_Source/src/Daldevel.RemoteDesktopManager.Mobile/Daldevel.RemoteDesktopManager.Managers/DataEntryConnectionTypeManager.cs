/*
 * Keeps a process-wide registry of data entry connection type descriptors and web login templates.
 * The static constructor fills both lists once, and the copying properties expose them.
 * Descriptors drive lookup by type and subtype, support checks, and the gathering of clipboard
 * custom actions, and add-ons can append more descriptors later through RegisterAddOn. Templates
 * seed new web data entries. The remaining helpers map a connection's default action and display
 * mode to an open mode, forward host credential reads to a business helper, and write log entries
 * when an entry's secrets are copied, viewed or used.
 */
namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Static class with no instance state: everything it knows lives in the two lists below, and
    /// every caller in the process shares them.
    /// </summary>
    public static class DataEntryConnectionTypeManager
    {
        /// <summary>
        /// Registered descriptors in registration order: first the built-ins from
        /// RegisterDescriptors, then any add-ons appended by RegisterAddOn. Find, IsSupported and
        /// GetEnabledClipboardCustomAction all scan this list from front to back, so its order
        /// decides which entry wins when two share a type and subtype, and the order in which
        /// clipboard actions are returned.
        /// </summary>
        private static readonly System.Collections.Generic.List<Daldevel.RemoteDesktopManager.Business.DataEntryConnectionTypeDescriptor> descriptors;
        /// <summary>
        /// Built-in web login templates. They are added only during static construction through
        /// AddTemplate and then sorted by name; no member of this class adds to or removes from the
        /// list afterwards.
        /// </summary>
        private static readonly System.Collections.Generic.List<Daldevel.RemoteDesktopManager.Business.DataEntryTemplate> templates;
        /// <summary>
        /// Runs once, before any static member is first used. Both lists must exist before the
        /// Register methods run, because those methods add to them. The sort must come after
        /// RegisterTemplates so that it sees every template.
        /// </summary>
        static DataEntryConnectionTypeManager() {
            descriptors = new System.Collections.Generic.List<Daldevel.RemoteDesktopManager.Business.DataEntryConnectionTypeDescriptor>();
            templates = new System.Collections.Generic.List<Daldevel.RemoteDesktopManager.Business.DataEntryTemplate>();
            RegisterDescriptors();
            RegisterTemplates();
            // Ordinal comparison orders names by UTF-16 code unit, not by culture rules. Every
            // name starting with an uppercase letter therefore sorts before a name starting with a
            // lowercase letter, so the template whose name begins with a lowercase i ends up last.
            // The result does not depend on the order in which the group Register methods ran.
            templates.Sort((first, second) => string.CompareOrdinal(first.Name, second.Name));
        }
        /// <summary>
        /// Each read builds a new array with List.ToArray. Callers can reorder or drop entries in
        /// the returned array without touching the registry, though the descriptor objects
        /// themselves are shared. The array reflects add-ons registered up to the moment of the
        /// call, so later RegisterAddOn calls do not show up in an array already obtained.
        /// </summary>
        public static Daldevel.RemoteDesktopManager.Business.DataEntryConnectionTypeDescriptor[] Descriptors
        {
            get
            {
                return descriptors.ToArray();
            }
        }
        /// <summary>
        /// Copies the template list the same way Descriptors does. Because the list was sorted at
        /// construction and never changes afterwards, the array always comes back in ordinal name
        /// order.
        /// </summary>
        public static Daldevel.RemoteDesktopManager.Business.DataEntryTemplate[] Templates
        {
            get
            {
                return templates.ToArray();
            }
        }
        /// <summary>
        /// Builds a new web data entry prefilled from a template: the name comes from the template,
        /// the default action is set to open the link, and the URL is the template's first URL. The
        /// field locators stored on the template are not copied onto the connection here.
        /// </summary>
        public static Daldevel.RemoteDesktopManager.Business.Connection CreateConnection(Daldevel.RemoteDesktopManager.Business.DataEntryTemplate dataEntryTemplate) {
            // A null template yields null rather than an empty connection, so callers must check
            // the result before using it.
            if (null == dataEntryTemplate) {
                return null;
            }
            Daldevel.RemoteDesktopManager.Business.Connection connection;
            connection = Daldevel.RemoteDesktopManager.Managers.ConnectionManager.CreateConnectionInstance (Daldevel.RemoteDesktopManager.ConnectionType.DataEntry, true);
            // The entry always gets exactly one type, Web with an empty subtype, whatever group
            // the template belongs to. Find and IsSupported later look up the descriptor for that
            // empty subtype.
            connection.DataEntry.ConnectionTypes.Add (new Daldevel.RemoteDesktopManager.Business.DataEntryConnectionTypeInfo (Daldevel.RemoteDesktopManager.DataEntryConnectionType.Web, string.Empty));
            connection.Name = dataEntryTemplate.Name;
            // OpenLink makes GetDefaultAction return BuildForm for this entry, whatever its
            // display mode.
            connection.DataEntry.DefaultAction = Daldevel.RemoteDesktopManager.DataEntryAction.OpenLink;
            // Only the first URL of the template is used. The template must hold at least one URL,
            // or this indexing throws.
            connection.DataEntry.Url = dataEntryTemplate.Urls [0];
            return connection;
        }
        /// <summary>
        /// Creates a bare data entry carrying only the given type with an empty subtype. Unlike the
        /// template overload, it sets no name, URL or default action, and it passes false rather
        /// than true to CreateConnectionInstance.
        /// </summary>
        public static Daldevel.RemoteDesktopManager.Business.Connection CreateConnection(Daldevel.RemoteDesktopManager.DataEntryConnectionType connectionType) {
            Daldevel.RemoteDesktopManager.Business.Connection connection;
            connection = Daldevel.RemoteDesktopManager.Managers.ConnectionManager.CreateConnectionInstance (Daldevel.RemoteDesktopManager.ConnectionType.DataEntry, false);
            connection.DataEntry.ConnectionTypes.Add (new Daldevel.RemoteDesktopManager.Business.DataEntryConnectionTypeInfo (connectionType, string.Empty));
            return connection;
        }
        /// <summary>
        /// Linear search that returns the first descriptor whose ConnectionType equals the argument
        /// and whose SubType matches the subtype ignoring letter case, or null when none matches.
        /// For example, type Web with subtype null is compared as "" against each descriptor's
        /// upper-cased SubType, and the scan stops at the first hit.
        /// </summary>
        public static Daldevel.RemoteDesktopManager.Business.DataEntryConnectionTypeDescriptor Find(Daldevel.RemoteDesktopManager.DataEntryConnectionType connectionType, string connectionSubType) {
            // Treats a null subtype as empty, so ToUpper is never called on a null argument and
            // callers can pass either null or "" with the same result.
            if (connectionSubType == null) {
                connectionSubType = string.Empty;
            }
            // This is the enumerator pattern that foreach expands to. The finally block disposes
            // the enumerator even when the loop returns early with a match.
            System.Collections.Generic.IEnumerator<Daldevel.RemoteDesktopManager.Business.DataEntryConnectionTypeDescriptor> enumerator;
            enumerator = descriptors.GetEnumerator ();
            try {
                while (enumerator.MoveNext ())
                {
                    Daldevel.RemoteDesktopManager.Business.DataEntryConnectionTypeDescriptor item;
                    item = enumerator.Current;
                    // Parameterless ToUpper follows the current culture, so how letters fold can
                    // vary with that setting. Both sides use it within the same call, so they stay
                    // consistent with each other. The cast reads SubType through the base
                    // descriptor type.
                    if (item.ConnectionType == connectionType && ((Daldevel.RemoteDesktopManager.Business.BaseConnectionTypeDescriptor)item).SubType.ToUpper() == connectionSubType.ToUpper())
                    {
                        return item;
                    }
                }
            }
            finally {
                if (enumerator != null)
                    enumerator.Dispose();
            } return null;
        }
        /// <summary>
        /// Resolves the display mode a data entry opens in. Popup and Embedded are returned
        /// unchanged, and every other value resolves to Popup. Callers in this class therefore only
        /// ever see Popup or Embedded from it.
        /// </summary>
        public static Daldevel.RemoteDesktopManager.ConnectionDisplayMode GetDataEntryDisplayMode(Daldevel.RemoteDesktopManager.ConnectionDisplayMode displayMode) {
            if ((displayMode == Daldevel.RemoteDesktopManager.ConnectionDisplayMode.Popup))
            {
                return Daldevel.RemoteDesktopManager.ConnectionDisplayMode.Popup;
            }
            if ((displayMode == Daldevel.RemoteDesktopManager.ConnectionDisplayMode.Embedded))
            {
                return Daldevel.RemoteDesktopManager.ConnectionDisplayMode.Embedded;
            }
            Daldevel.RemoteDesktopManager.ConnectionDisplayMode defaultDataEntryDisplayMode;
            defaultDataEntryDisplayMode = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.DefaultDataEntryDisplayMode;
            return Daldevel.RemoteDesktopManager.ConnectionDisplayMode.Popup;
        }
        /// <summary>
        /// Chooses how to open a data entry from its DefaultAction. A null connection gives
        /// Default, and any action not listed in the switch also falls through to Default.
        /// </summary>
        public static Daldevel.RemoteDesktopManager.OpenConnectionMode GetDefaultAction(Daldevel.RemoteDesktopManager.Business.Connection connection) {
            if (null == connection)
            {
                return Daldevel.RemoteDesktopManager.OpenConnectionMode.Default;
            }
            switch (connection.DataEntry.DefaultAction)
            {
                // The plain data entry action builds a form only when the entry has the Web type
                // and a non-empty UrlMain; otherwise it opens with Default. For example, with the
                // Web type, UrlMain set and DisplayMode Embedded, GetDataEntryDisplayMode returns
                // Embedded rather than Popup, so the result is BuildFormBackground.
                case Daldevel.RemoteDesktopManager.DataEntryAction.DataEntry:
                    if (connection.DataEntry.HasType(Daldevel.RemoteDesktopManager.DataEntryConnectionType.Web) && !string.IsNullOrEmpty(connection.DataEntry.UrlMain))
                    {
                        if ((Daldevel.RemoteDesktopManager.Managers.DataEntryConnectionTypeManager.GetDataEntryDisplayMode(connection.DisplayMode) == Daldevel.RemoteDesktopManager.ConnectionDisplayMode.Popup))
                        {
                            return Daldevel.RemoteDesktopManager.OpenConnectionMode.BuildForm;
                        }
                        return Daldevel.RemoteDesktopManager.OpenConnectionMode.BuildFormBackground;
                    }
                    return Daldevel.RemoteDesktopManager.OpenConnectionMode.Default;
                // FillForm skips the Web type and URL checks and goes straight to the display
                // mode. A mode that resolves to Popup gives BuildForm, and one that resolves to
                // Embedded gives BuildFormBackground.
                case Daldevel.RemoteDesktopManager.DataEntryAction.FillForm:
                    if ((Daldevel.RemoteDesktopManager.Managers.DataEntryConnectionTypeManager.GetDataEntryDisplayMode(connection.DisplayMode) == Daldevel.RemoteDesktopManager.ConnectionDisplayMode.Popup))
                    {
                        return Daldevel.RemoteDesktopManager.OpenConnectionMode.BuildForm;
                    }
                    return Daldevel.RemoteDesktopManager.OpenConnectionMode.BuildFormBackground;
                // The two link actions ignore display mode entirely: the foreground action always
                // builds a form, and the background action always builds it in the background.
                case Daldevel.RemoteDesktopManager.DataEntryAction.OpenLink:
                    return Daldevel.RemoteDesktopManager.OpenConnectionMode.BuildForm;
                case Daldevel.RemoteDesktopManager.DataEntryAction.OpenLinkBackground:
                    return Daldevel.RemoteDesktopManager.OpenConnectionMode.BuildFormBackground;
                // The copy actions map one to one onto open modes of matching names. The
                // background copy variant maps to the mode that copies host and password and then
                // builds the form in the background.
                case Daldevel.RemoteDesktopManager.DataEntryAction.CopyAndOpenLink:
                    return Daldevel.RemoteDesktopManager.OpenConnectionMode.CopyAndOpenLink;
                case Daldevel.RemoteDesktopManager.DataEntryAction.CopyHostPasswordAndOpenLink:
                    return Daldevel.RemoteDesktopManager.OpenConnectionMode.CopyHostPasswordAndOpenLink;
                case Daldevel.RemoteDesktopManager.DataEntryAction.CopyHostAndPasswordAndOpenLinkBackground:
                    return Daldevel.RemoteDesktopManager.OpenConnectionMode.CopyHostAndPasswordAndBuildFormBackground;
                default:
                    return Daldevel.RemoteDesktopManager.OpenConnectionMode.Default;
            }
        }
        /// <summary>
        /// Gathers, across all registered descriptors including add-ons, every clipboard custom
        /// action whose IsEnabled accepts the connection. Results keep descriptor order first, then
        /// the action order within each descriptor. An action instance listed by two descriptors
        /// appears twice, and the result is an empty array when nothing is enabled. The connection
        /// is passed through unchecked, so null handling is left to IsEnabled.
        /// </summary>
        public static Daldevel.RemoteDesktopManager.Business.ConnectionCustomAction[] GetEnabledClipboardCustomAction(Daldevel.RemoteDesktopManager.Business.Connection connection) {
            System.Collections.Generic.List<Daldevel.RemoteDesktopManager.Business.ConnectionCustomAction> enabledCustomActions;
            enabledCustomActions = new System.Collections.Generic.List<Daldevel.RemoteDesktopManager.Business.ConnectionCustomAction>();
            System.Collections.Generic.IEnumerator<Daldevel.RemoteDesktopManager.Business.DataEntryConnectionTypeDescriptor> enumerator;
            enumerator = descriptors.GetEnumerator ();
            try {
                while (enumerator.MoveNext ())
                {
                    Daldevel.RemoteDesktopManager.Business.DataEntryConnectionTypeDescriptor descriptor;
                    descriptor = enumerator.Current;
                    Daldevel.RemoteDesktopManager.Business.ConnectionCustomAction[] clipboardCustomActions;
                    // Each descriptor supplies its own array of clipboard actions, and each action
                    // decides separately whether it applies to this connection.
                    clipboardCustomActions = descriptor.ClipboardCustomActions;
                    foreach (Daldevel.RemoteDesktopManager.Business.ConnectionCustomAction action in clipboardCustomActions)
                    {
                        if (action.IsEnabled(connection))
                        {
                            enabledCustomActions.Add(action);
                        }
                    }
                }
            }
            finally {
                if (enumerator != null)
                    enumerator.Dispose();
            } return enabledCustomActions.ToArray();
        }
        /// <summary>
        /// Host, domain, password and user name reads each forward straight to
        /// ConnectionBusinessHelper; this class adds no caching or null handling of its own.
        /// </summary>
        public static string GetHost(Daldevel.RemoteDesktopManager.Business.Connection connection) {
            return Daldevel.RemoteDesktopManager.Business.ConnectionBusinessHelper.GetDataEntryHost(connection);
        }
        public static string GetHostDomain(Daldevel.RemoteDesktopManager.Business.Connection connection) {
            return Daldevel.RemoteDesktopManager.Business.ConnectionBusinessHelper.GetDataEntryHostDomain(connection);
        }
        public static string GetHostPassword(Daldevel.RemoteDesktopManager.Business.Connection connection) {
            return Daldevel.RemoteDesktopManager.Business.ConnectionBusinessHelper.GetDataEntryHostPassword(connection);
        }
        public static int GetHostPort(Daldevel.RemoteDesktopManager.Business.Connection connection) {
            return 0;
        }
        public static string GetHostUserName(Daldevel.RemoteDesktopManager.Business.Connection connection) {
            return Daldevel.RemoteDesktopManager.Business.ConnectionBusinessHelper.GetDataEntryHostUserName(connection);
        }
        public static string GetHostWithPort(Daldevel.RemoteDesktopManager.Business.Connection connection) {
            return DataEntryConnectionTypeManager.GetHost(connection);
        }
        /// <summary>
        /// Joins "XT", the name of the enum value and the subtype with no separator. For example,
        /// Web with subtype "" gives "XTWeb". A null subtype concatenates as empty, so it produces
        /// the same ID as "".
        /// </summary>
        public static string GetTypeID(Daldevel.RemoteDesktopManager.DataEntryConnectionType connectionType, string connectionSubType) {
            return "XT" + connectionType + connectionSubType;
        }
        /// <summary>
        /// Returns true only for a non-null connection whose ConnectionType is DataEntry and whose
        /// data entry holds the given type. The first two checks ensure DataEntry is read only on
        /// data entry connections.
        /// </summary>
        public static bool HasType(Daldevel.RemoteDesktopManager.Business.Connection connection, Daldevel.RemoteDesktopManager.DataEntryConnectionType dataEntryConnectionType) {
            if (null == connection)
            {
                return false;
            }
            if ((connection.ConnectionType != Daldevel.RemoteDesktopManager.ConnectionType.DataEntry))
            {
                return false;
            }
            return connection.DataEntry.HasType(dataEntryConnectionType);
        }
        /// <summary>
        /// Returns true only when every type and subtype pair listed on the entry is supported, and
        /// returns false at the first one that is not. An entry with no listed types returns true,
        /// because the loop never runs. The connection itself must be non-null.
        /// </summary>
        public static bool IsSupported(Daldevel.RemoteDesktopManager.Business.DataEntryConnection connection) {
            System.Collections.Generic.IEnumerator<Daldevel.RemoteDesktopManager.Business.DataEntryConnectionTypeInfo> enumerator;
            enumerator = connection.ConnectionTypes.GetEnumerator();
            try {
                while (enumerator.MoveNext()) {
                    Daldevel.RemoteDesktopManager.Business.DataEntryConnectionTypeInfo current;
                    current = enumerator.Current;
                    if (!(DataEntryConnectionTypeManager.IsSupported(current.DataEntryConnectionType, current.SubConnectionType))) {
                        return false;
                    }
                }
            }
            finally {
                if (enumerator != null)
                    enumerator.Dispose();
            }
            return true;
        }
        /// <summary>
        /// A type and subtype pair with no registered descriptor counts as unsupported. Otherwise
        /// SupportManager makes the decision for the descriptor that Find returned.
        /// </summary>
        public static bool IsSupported(Daldevel.RemoteDesktopManager.DataEntryConnectionType type, string subType) {
            Daldevel.RemoteDesktopManager.Business.DataEntryConnectionTypeDescriptor x;
            x = Daldevel.RemoteDesktopManager.Managers.DataEntryConnectionTypeManager.Find(type, subType);
            return null != x && Daldevel.RemoteDesktopManager.Services.SupportManager.IsSupported(x);
        }
        /// <summary>
        /// Wraps an add-on in a descriptor and appends it to the registry. A null add-on, or one
        /// whose AddOnID is the empty Guid, is ignored without error. There is no duplicate check:
        /// registering the same add-on twice appends two descriptors, and Find returns the earlier
        /// one. Because add-ons land after the built-ins, a built-in with the same type and subtype
        /// is always found first. Templates are unaffected.
        /// </summary>
        public static void RegisterAddOn(global::RemoteDesktopManager.AddOn.IDataEntryAddOn dataEntryAddOn, bool isAddOn) {
            if (null == dataEntryAddOn || dataEntryAddOn.AddOnID == System.Guid.Empty) {
                return;
            }
            Daldevel.RemoteDesktopManager.Business.DataEntryAddOnConnectionTypeDescriptor d;
            d = new Daldevel.RemoteDesktopManager.Business.DataEntryAddOnConnectionTypeDescriptor (dataEntryAddOn);
            ((Daldevel.RemoteDesktopManager.Business.BaseConnectionTypeDescriptor)d).IsAddOn = isAddOn;
            descriptors.Add (d);
        }
        /// <summary>
        /// Each of the Touch and logging methods below returns silently on a null connection.
        /// Otherwise it writes one entry through LogManager.LogConnectionViewed, using a resource
        /// message and the caller's prompt. This one records that a user name and password were
        /// supplied to a web login.
        /// </summary>
        public static void SuppliedLoginCredentials(Daldevel.RemoteDesktopManager.Business.Connection connection, string prompt) {
            if (null == connection) {
                return;
            }
            LogManager.LogConnectionViewed(connection, Daldevel.RemoteDesktopManager.Properties.BusinessResources.LogMessage_SuppliedUsernamePasswordToWebLogin, prompt);
        }
        /// <summary>
        /// Records that the connection string was copied, passing the prompt through unchanged.
        /// </summary>
        public static void TouchCopyConnectionString(Daldevel.RemoteDesktopManager.Business.Connection connection, string prompt) {
            if (null == connection) {
                return;
            }
            LogManager.LogConnectionViewed(connection, Daldevel.RemoteDesktopManager.Properties.BusinessResources.LogMessage_ConnectionString, prompt);
        }
        /// <summary>
        /// The message comes from formatting the copied-to-clipboard resource with the custom data
        /// label. The prompt is always passed as null here.
        /// </summary>
        public static void TouchCopyCustomData(Daldevel.RemoteDesktopManager.Business.Connection connection, string customDataLabel) {
            if (null == connection) {
                return;
            }
            LogManager.LogConnectionViewed(connection, string.Format(Daldevel.RemoteDesktopManager.Properties.BusinessResources.LogMessage_CopiedXToClipboard, customDataLabel), null);
        }
        /// <summary>
        /// A non-empty description is appended to the message in parentheses. For example,
        /// description "admin" turns the message into the resource text followed by " (admin)".
        /// Null or empty adds nothing.
        /// </summary>
        public static void TouchCopyDomain(Daldevel.RemoteDesktopManager.Business.Connection connection, string prompt, string description) {
            if (null == connection) {
                return;
            }
            string message;
            message = Daldevel.RemoteDesktopManager.Properties.BusinessResources.LogMessage_CopiedDomainToClipboard;
            if (!string.IsNullOrEmpty(description)) {
                message = message + string.Format(" ({0})", description);
            }
            LogManager.LogConnectionViewed(connection, message, prompt);
        }
        /// <summary>
        /// Follows the same description suffix rule as TouchCopyDomain, using the password resource
        /// message.
        /// </summary>
        public static void TouchCopyPassword(Daldevel.RemoteDesktopManager.Business.Connection connection, string prompt, string description) {
            if (null == connection) {
                return;
            }
            string message;
            message = Daldevel.RemoteDesktopManager.Properties.BusinessResources.LogMessage_CopiedPasswordToClipboard;
            if (!string.IsNullOrEmpty(description)) {
                message = message + string.Format(" ({0})", description);
            }
            LogManager.LogConnectionViewed(connection, message, prompt);
        }
        /// <summary>
        /// Records a serial copy with a fixed message and no description suffix.
        /// </summary>
        public static void TouchCopySerial(Daldevel.RemoteDesktopManager.Business.Connection connection, string prompt) {
            if (null == connection) {
                return;
            }
            LogManager.LogConnectionViewed(connection, Daldevel.RemoteDesktopManager.Properties.BusinessResources.LogMessage_CopiedSerialToClipboard, prompt);
        }
        /// <summary>
        /// Follows the same description suffix rule as TouchCopyDomain, using the user name
        /// resource message.
        /// </summary>
        public static void TouchCopyUserName(Daldevel.RemoteDesktopManager.Business.Connection connection, string prompt, string description) {
            if (null == connection) {
                return;
            }
            string message;
            message = Daldevel.RemoteDesktopManager.Properties.BusinessResources.LogMessage_CopiedUsernameToClipboard;
            if (!string.IsNullOrEmpty(description)) {
                message = message + string.Format(" ({0})", description);
            }
            LogManager.LogConnectionViewed(connection, message, prompt);
        }
        /// <summary>
        /// Logs on the credential entry, not on the connection, through LogConnectionInformation.
        /// The message names the connection and the localized text of the destination. Nothing is
        /// logged when the connection is null, or when the credential and the connection share an
        /// ID, meaning an entry used its own credentials.
        /// </summary>
        public static void TouchCredentialUsed(Daldevel.RemoteDesktopManager.Business.Connection credential, Daldevel.RemoteDesktopManager.Business.Connection connection, Daldevel.RemoteDesktopManager.CredentialRepositoryDestination destination) {
            if (null == connection) {
                return;
            }
            if (credential.ID == connection.ID) {
                return;
            }
            LogManager.LogConnectionInformation(credential, string.Format(Daldevel.RemoteDesktopManager.Properties.BusinessResources.LogMessage_UsedByConnectionXDestinationY, connection.Name, LocalizationManager.GetEnumText(destination)), true);
        }
        /// <summary>
        /// Records that a typing macro ran for the connection, with the caller's prompt.
        /// </summary>
        public static void TouchExecuteTypingMacro(Daldevel.RemoteDesktopManager.Business.Connection connection, string prompt) {
            if (null == connection) {
                return;
            }
            LogManager.LogConnectionViewed(connection, Daldevel.RemoteDesktopManager.Properties.BusinessResources.LogMessage_ExecutedTypingMacro, prompt);
        }
        /// <summary>
        /// Records a login with the entry's user name and password. TouchWebLoginCredentials below
        /// is the web login counterpart, and each uses its own resource message.
        /// </summary>
        public static void TouchLoginCredentials(Daldevel.RemoteDesktopManager.Business.Connection connection, string prompt) {
            if (null == connection) {
                return;
            }
            LogManager.LogConnectionViewed(connection, Daldevel.RemoteDesktopManager.Properties.BusinessResources.LogMessage_UsedUsernamePasswordForLogin, prompt);
        }
        /// <summary>
        /// The three RDMGet methods each log a fixed message about a value read through PowerShell,
        /// always with a null prompt.
        /// </summary>
        public static void TouchRDMGetDomain(Daldevel.RemoteDesktopManager.Business.Connection connection) {
            if (null == connection) {
                return;
            }
            LogManager.LogConnectionViewed(connection, Daldevel.RemoteDesktopManager.Properties.BusinessResources.LogMessage_DomainWasReadInPowerShell, null);
        }
        public static void TouchRDMGetPassword(Daldevel.RemoteDesktopManager.Business.Connection connection) {
            if (null == connection) {
                return;
            }
            LogManager.LogConnectionViewed(connection, Daldevel.RemoteDesktopManager.Properties.BusinessResources.LogMessage_PasswordWasReadInPowerShell, null);
        }
        public static void TouchRDMGetUserName(Daldevel.RemoteDesktopManager.Business.Connection connection) {
            if (null == connection) {
                return;
            }
            LogManager.LogConnectionViewed(connection, Daldevel.RemoteDesktopManager.Properties.BusinessResources.LogMessage_UsernameWasReadInPowerShell, null);
        }
        /// <summary>
        /// The prompt defaults to "", so callers may omit it; an empty prompt is passed on as-is.
        /// </summary>
        public static void TouchViewPassword(Daldevel.RemoteDesktopManager.Business.Connection connection, string prompt = "") {
            if (null == connection) {
                return;
            }
            LogManager.LogConnectionViewed(connection, Daldevel.RemoteDesktopManager.Properties.BusinessResources.LogMessage_PasswordWasViewed, prompt);
        }
        public static void TouchWebLoginCredentials(Daldevel.RemoteDesktopManager.Business.Connection connection, string prompt) {
            if (null == connection) {
                return;
            }
            LogManager.LogConnectionViewed(connection, Daldevel.RemoteDesktopManager.Properties.BusinessResources.LogMessage_UsedUsernamePasswordInWebLogin, prompt);
        }
        /// <summary>
        /// Builds a template from a name, a match URL, a create URL, a group and an icon, sets the
        /// three HTML field locators, and appends the template to the list. The calls below pass
        /// locators in "id=" or "name=" form, and a few pass comma-separated alternatives. Null and
        /// string.Empty are both stored as given; nothing here normalizes them.
        /// </summary>
        private static void AddTemplate(
            string name,
            string urlMatch,
            string urlCreate,
            Daldevel.RemoteDesktopManager.DataEntryTemplateGroup group,
            Core.Graphics.IImage icon,
            string htmlUserNameOrID,
            string htmlPasswordNameOrID,
            string htmlSubmitNameOrID = null
            )
        {
            Daldevel.RemoteDesktopManager.Business.DataEntryTemplate template;
            template = new Daldevel.RemoteDesktopManager.Business.DataEntryTemplate(name, urlMatch, urlCreate, group, icon);
                template.HtmlUserNameOrID = htmlUserNameOrID;
                template.HtmlPasswordNameOrID = htmlPasswordNameOrID;
                template.HtmlSubmitNameOrID = htmlSubmitNameOrID;
           templates.Add (template);
        }
        /// <summary>
        /// Registers the thirteen built-in descriptors, one per data entry kind. Unlike templates,
        /// descriptors are not sorted, so this order is the one Find scans and the one in which
        /// GetEnabledClipboardCustomAction returns actions.
        /// </summary>
        private static void RegisterDescriptors() {
            descriptors.Add(new Daldevel.RemoteDesktopManager.Business.DataEntryAlarmConnectionTypeDescriptor());
            descriptors.Add(new Daldevel.RemoteDesktopManager.Business.DataEntryCreditCardConnectionTypeDescriptor());
            descriptors.Add(new Daldevel.RemoteDesktopManager.Business.DataEntryCredentialConnectionTypeDescriptor());
            descriptors.Add(new Daldevel.RemoteDesktopManager.Business.DataEntryOtherConnectionTypeDescriptor());
            descriptors.Add(new Daldevel.RemoteDesktopManager.Business.DataEntryBankConnectionTypeDescriptor());
            descriptors.Add(new Daldevel.RemoteDesktopManager.Business.DataEntryEmailAccountConnectionTypeDescriptor());
            descriptors.Add(new Daldevel.RemoteDesktopManager.Business.DataEntryPassportConnectionTypeDescriptor());
            descriptors.Add(new Daldevel.RemoteDesktopManager.Business.DataEntrySafeDepositConnectionTypeDescriptor());
            descriptors.Add(new Daldevel.RemoteDesktopManager.Business.DataEntrySecureNoteConnectionTypeDescriptor());
            descriptors.Add(new Daldevel.RemoteDesktopManager.Business.DataEntryWebConnectionTypeDescriptor());
            descriptors.Add(new Daldevel.RemoteDesktopManager.Business.DataEntrySoftwareConnectionTypeDescriptor());
            descriptors.Add(new Daldevel.RemoteDesktopManager.Business.DataEntryWalletConnectionTypeDescriptor());
            descriptors.Add(new Daldevel.RemoteDesktopManager.Business.DataEntryWifiConnectionTypeDescriptor());
        }
        /// <summary>
        /// Bank group. Every call passes the same URL for matching and creating. Templates given
        /// null locators carry no field hints for the user name, password or submit control.
        /// </summary>
        private static void RegisterBankTemplates() {
            AddTemplate ("Bank of America", "https://www.bankofamerica.com/", "https://www.bankofamerica.com/", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Bank, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.BankofAmericaLarge), "id=enter-online-id", null, "id=continueSignIn");
            AddTemplate ("Barclays", "https://www.barclays.com/", "https://www.barclays.com/", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Bank, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.BarclaysLarge), "id=form-login-username", null, string.Empty);
            AddTemplate ("Chase", "https://www.chase.com/", "https://www.chase.com/", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Bank, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.ChaseLarge), "id=userId-input", "id=password-input", string.Empty);
            AddTemplate ("CIBC", "https://www.cibc.com/", "https://www.cibc.com/", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Bank, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.CIBCLarge), "id=tbCardNo", "id=tbPass", "id=SignIn");
            AddTemplate ("Citigroup", "https://www.citigroup.com/", "https://www.citigroup.com/", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Bank, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.CitigroupLarge), "id=username", "id=password", "id=LoginPage.login.image");
            AddTemplate ("Goldman Sachs", "https://www.goldmansachs.com/", "https://www.goldmansachs.com/", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Bank, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.GoldmanSachsLarge), "id=txtUser", "id=txtPassword", null);
            AddTemplate ("HSBC", "https://www.hsbcsecurities.com/", "https://www.hsbcsecurities.com/", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Bank, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.HSBCLarge), null, null, null);
            AddTemplate ("ING", "https://www.ing-diba.de/", "https://www.ing-diba.de/", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Bank, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.INGLarge), "id=telebankingWebLoginUid", null, null);
            AddTemplate ("Metlife", "https://www.metlife.com/", "https://www.metlife.com/", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Bank, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.MetlifeLarge), null, null, null);
            AddTemplate ("Morgan Stanley", "https://www.morganstanley.com/", "https://www.morganstanley.com/", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Bank, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.MorganStanleyLarge), "id=txtUser", "id=txtPassword", "id=loginButtonSAL");
            AddTemplate ("Paypal", "https://www.paypal.com/", "https://www.paypal.com/", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Bank, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.PaypalLarge), "id=email", null, null);
            AddTemplate ("Royal Bank", "https://www.rbc.com/", "https://www.rbc.com/", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Bank, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.RoyalBankLarge), "id=cardNumber", "id=password", string.Empty);
            AddTemplate ("TD Bank", "https://www.tdcanadatrust.com/", "https://www.tdcanadatrust.com/", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Bank, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.TDBankLarge), "id=gatineau-id", "id=show-singlepasswd", "id=login-btn");
            AddTemplate ("Wells Fargo", "https://www.wellsfargo.com/", "https://www.wellsfargo.com/", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Bank, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.WellsFargoLarge), "id=userid", "id=password", "id=btnSignon");
        }
        /// <summary>
        /// Corporate group. As in the other groups, the icon is fetched by resource name at static
        /// construction time, once per template.
        /// </summary>
        private static void RegisterCorporateTemplates() {
            AddTemplate ("AdSense", "https://api.login.yahoo.com/", "https://api.login.yahoo.com/", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Corporate, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.AdsenseLarge), "id=login-username", "id=login-passwd", "id=login-signin");
            AddTemplate ("Dell", "https://www.dell.com/", "https://www.dell.com/", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Corporate, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.DellLarge), "id=Email_LOS", "id=Password", string.Empty);
            AddTemplate ("GoDaddy", "https://sso.godaddy.com/", "https://sso.godaddy.com/", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Corporate, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.GoDaddyLarge), "id=username", "id=password", "id=btnLogin");
            AddTemplate ("Google Apps", "https://www.google.com/a/cpanel/domain/dashboard", "https://www.google.com/a/cpanel/domain/dashboard", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Corporate, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.GoogleAppsLarge), null, null, null);
            AddTemplate ("LogMeIn", "https://secure.logmein.com/SecureSignIn.aspx", "https://secure.logmein.com/SecureSignIn.aspx", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Corporate, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.LogMeInLarge), "id=email", "id=password", "id=ctl00_ContentPlaceHolder1_LoginButton");
            AddTemplate ("MSDN", "https://login.live.com/login.srf", "https://login.live.com/login.srf", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Corporate, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.MSDNLarge), "id=login", "id=password", "id=psw_submit");
            AddTemplate ("Office 365", "https://login.microsoftonline.com/", "https://login.microsoftonline.com/", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Corporate, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.Office365Large), "id=login", "id=passwordText", "id=submitButton");
            AddTemplate ("Regnow", "https://secure.regnow.com/cgi-bin/merch/admin/index.cgi", "https://secure.regnow.com/cgi-bin/merch/admin/index.cgi", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Corporate, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.RegnowLarge), "id=regnow_user", "id=regnow_password", "id=submit");
            AddTemplate ("Salesforce", "https://login.salesforce.com/", "https://login.salesforce.com/", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Corporate, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.SalesforceLarge), "id=username", "id=password", "id=Login");
            AddTemplate ("Shareit", "https://www.shareit.com/logins/load.do?tating=1362678760662", "https://www.shareit.com/logins/load.do?tating=1362678760662", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Corporate, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.ShareitLarge), "name=username", "name=pd", "id=button_signin");
        }
        /// <summary>
        /// Email account group. Several templates share identical URLs and locators while keeping
        /// distinct names and icons.
        /// </summary>
        private static void RegisterEmailAccountTemplates() {
            AddTemplate ("AOL", "https://my.screenname.aol.com/_cqr/login/login.psp", "https://my.screenname.aol.com/_cqr/login/login.psp", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.EmailAccount, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.AolLarge), "id=loginId", "id=password", "id=loginButton");
            AddTemplate ("GMail", "https://api.login.yahoo.com/", "https://api.login.yahoo.com/", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.EmailAccount, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.GMailLarge), "id=login-username", "id=login-passwd", "id=login-signin");
            AddTemplate ("LiveMail", "https://login.live.com/login.srf", "https://login.live.com/login.srf", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.EmailAccount, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.LiveMailLarge), "id=login", "id=password", "id=psw_submit");
            AddTemplate ("Yahoo", "https://api.login.yahoo.com/", "https://api.login.yahoo.com/", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.EmailAccount, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.YahooLarge), "id=login-username", "id=login-passwd", "id=login-signin");
        }
        /// <summary>
        /// Media group. Some templates locate fields by "name=" instead of "id=", and a few pass
        /// string.Empty rather than null for the submit locator.
        /// </summary>
        private static void RegisterMediaTemplates() {
            AddTemplate ("Flickr", "https://api.login.yahoo.com/", "https://api.login.yahoo.com/", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Media, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.FlickrLarge), "id=login-username", "id=login-passwd", "id=login-signin");
            AddTemplate ("Daily Motion", "https://www.dailymotion.com/login/", "https://www.dailymotion.com/login/", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Media, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.DailyMotionLarge), "id=id_username", "id=id_password", "id=signin-form_submit");
            AddTemplate ("DropBox", "https://www.dropbox.com/login", "https://www.dropbox.com/login", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Media, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.DropBoxLarge), "id=login_email", "id=login_password", "id=sign-in");
            AddTemplate ("Evernote", "https://api.login.yahoo.com/", "https://api.login.yahoo.com/", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Media, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.EvernoteLarge), "id=login-username", "id=login-passwd", "id=login-signin");
            AddTemplate ("Itune", "https://authenticate.itunes.apple.com/WebObjects/MZFinance.woa/wa/authenticate", "https://authenticate.itunes.apple.com/WebObjects/MZFinance.woa/wa/authenticate", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Media, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.ItuneLarge), "id=fm1", "name=appleId", "id=signInSubmit-input");
            AddTemplate ("Last Fm", "https://api.login.yahoo.com/", "https://api.login.yahoo.com/", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Media, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.LastFmLarge), "id=login-username", "id=login-passwd", "id=login-signin");
            AddTemplate ("Netflix", "https://www.netflix.com/Login", "https://www.netflix.com/Login", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Media, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.NetflixLarge), "id=email", "id=password", "id=login-signin");
            AddTemplate ("Pandora", "https://www.pandora.com/?intl=us&lang=en", "https://www.pandora.com/?intl=us&lang=en", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Media, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.PandoraLarge), "id=login_username", "id=login_password", string.Empty);
            AddTemplate ("Picasa", "https://api.login.yahoo.com/", "https://api.login.yahoo.com/", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Media, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.PicasaLarge), "id=login-username", "id=login-passwd", "id=login-signin");
            AddTemplate ("Vimeo", "https://api.login.yahoo.com/", "https://api.login.yahoo.com/", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Media, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.VimeoLarge), "id=login-username", "id=login-passwd", string.Empty);
        }
        /// <summary>
        /// Misc group. This group holds the only template whose name starts with a lowercase
        /// letter, which the ordinal sort in the constructor moves to the end of the list.
        /// </summary>
        private static void RegisterMiscTemplates() {
            AddTemplate ("iCloud", "https://www.icloud.com/", "https://www.icloud.com/", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Misc, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.ICloudLarge), "id=username", "id=password", string.Empty);
            AddTemplate ("Blogger", "https://accounts.google.com/ServiceLogin?service=blogger", "https://accounts.google.com/ServiceLogin?service=blogger", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Misc, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.BloggerLarge), "id=inputEmail", "id=inputPassword", "id=next");
            AddTemplate ("Craigslist", "http://accounts.craigslist.org/login", "http://accounts.craigslist.org/login", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Misc, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.CraigslistLarge), "id=inputEmailHandle", "id=inputPassword", string.Empty);
            AddTemplate ("Digg", "http://digg.com/", "http://digg.com/", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Misc, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.DiggLarge), "id=login_username,login", "id=login-password_login", "id=login_submit");
            AddTemplate ("Facebook", "https://www.facebook.com/", "https://www.facebook.com/", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Misc, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.FacebookLarge), "id=email", "id=pass", "id=u_0_m");
            AddTemplate ("IMDB", "http://www.imdb.com/register/login?path==", "http://www.imdb.com/register/login?path==", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Misc, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.ImdbLarge), "name=email", "name=password", string.Empty);
            AddTemplate ("LinkedIn", "https://www.linkedin.com/uas/login", "https://www.linkedin.com/uas/login", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Misc, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.LinkedInLarge), "id=session_key-login", "id=session_password-login", "id=btn-primary");
            AddTemplate ("Live", "https://login.live.com/login.srf", "https://login.live.com/login.srf", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Misc, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.LiveLarge), "id=login", "id=password", "id=psw_submit");
            AddTemplate ("MySpace", "https://myspace.com/", "https://myspace.com/", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Misc, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.MySpaceLarge), "id=myspaceLoginEmail", "id=myspaceLoginPassword", null);
            AddTemplate ("Reddit", "https://ssl.reddit.com/login?dest=http%3A%2F%2Fwww.reddit.com%2F", "https://ssl.reddit.com/login?dest=http%3A%2F%2Fwww.reddit.com%2F", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Misc, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.RedditLarge), "id=user_login", "id=passwd_login", string.Empty);
            AddTemplate ("Skype", "https://login.skype.com/login?msn=0&session.lc=1036&intclid=PN-WIN7-057-0001", "https://login.skype.com/login?msn=0&session.lc=1036&intclid=PN-WIN7-057-0001", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Misc, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.SkypeLarge), "id=pname=username,id=username", "id=pname=password,id=password", "id=signIn");
            AddTemplate ("Steam", "https://store.steampowered.com/login/", "https://store.steampowered.com/login/", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Misc, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.SteamLarge), "id=input_username", "id=input_password", string.Empty);
            AddTemplate ("StumbleUpon", "https://login.yahoo.com/config/login?us_to_su=1&sp_z_done=1&.done=http://www.stumbleupon.com/auth/yahooauthcallback/", "https://login.yahoo.com/config/login?us_to_su=1&sp_z_done=1&.done=http://www.stumbleupon.com/auth/yahooauthcallback/", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Misc, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.StumbleUponLarge), null, null, null);
            AddTemplate ("Tumblr", "https://www.tumblr.com/login", "https://www.tumblr.com/login", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Misc, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.TumblrLarge), "id=email", "id=password", string.Empty);
            AddTemplate ("Twitter", "https://twitter.com/login?lang=en", "https://twitter.com/login?lang=en", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Misc, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.TwitterLarge), "id=signin-email", "id=signin-password", "id=tweet-box-home-timeline");
        }
        /// <summary>
        /// Shopping group. The template given null for all three locators gets no field hints.
        /// </summary>
        private static void RegisterShoppingTemplates() {
            AddTemplate ("Amazon", "https://www.amazon.com/ap/signin", "https://www.amazon.com/ap/signin", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Shopping, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.AmazonLarge), "id=ap_email", "id=ap_password", "id=signInSubmit");
            AddTemplate ("Apple", "https://login.apple.com/", "https://login.apple.com/", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Shopping, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.AppleLarge), null, null, null);
            AddTemplate ("Ebay", "https://signin.ebay.com/authenticate", "https://signin.ebay.com/authenticate", Daldevel.RemoteDesktopManager.DataEntryTemplateGroup.Shopping, Core.Graphics.Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.EbayLarge), "id=userid", "id=pass", "id=sgnSubmit");
        }
        /// <summary>
        /// Runs every group registration in turn. The call order does not decide the final template
        /// order, because the constructor sorts the whole list by name once these calls return.
        /// </summary>
        private static void RegisterTemplates() {
            RegisterBankTemplates();
            RegisterCorporateTemplates();
            RegisterEmailAccountTemplates();
            RegisterMediaTemplates();
            RegisterMiscTemplates();
            RegisterShoppingTemplates();
        }
    }
}
