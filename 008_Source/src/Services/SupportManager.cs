/*
 * Answers whether the application supports a given item type, connection-type descriptor or
 * subtype, for use by callers that decide what to show or allow. Support levels are held in lazily
 * built static dictionaries: one maps enum values from several connection-type enums to a
 * SupportType flag set, one maps add-on IDs to a boolean, and one maps subtype strings to a
 * boolean. IsAddSupport and IsSupported share one lookup path: known type value first, then the
 * add-on table for the "AddOn" connection type, then a flag test. IsItemTypeSupported instead
 * combines the application type with the registration edition.
 */
using Daldevel.RemoteDesktopManager.Business;
using System;
using System.Collections.Generic;
using System.Linq;
using global::RemoteDesktopManager.AddOn;
using global::RemoteDesktopManager.AddOn.AmmyyAdminAddOn;
using global::RemoteDesktopManager.AddOn.AzureStorageExplorerAddOn;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// Static only: every member is static, and the tables are built on first read and kept for the
    /// life of the process.
    /// </summary>
    public class SupportManager
    {
        /// <summary>
        /// Bit flags, so Full (0x3) is Add (0x1) combined with Edit (0x2); a value with only Edit
        /// would pass IsSupported but fail IsAddSupport.
        /// </summary>
        [Flags]
        private enum SupportType
        {
            None = 0x0,
            Add = 0x1,
            Edit = 0x2,
            Full = 0x3
        }

        /// <summary>
        /// Keyed by the add-on ID as a string; the value says whether that add-on is supported.
        /// </summary>
        private static Dictionary<string, bool> s_addOnsSupport = null;

        private static Dictionary<string, bool> AddOnsSupport
        {
            get
            {
                // Built on the first read only; later reads return the same dictionary.
                if (SupportManager.s_addOnsSupport == null)
                {
                    SupportManager.s_addOnsSupport = new Dictionary<string, bool>();
                    // Requires that Descriptors holds an add-on descriptor whose SessionAddOn is
                    // an AzureStorageExplorerAddOn when this first runs, since the FirstOrDefault
                    // result is cast and dereferenced directly.
                    SupportManager.s_addOnsSupport.Add(((AddOnConnectionTypeDescriptor)Kernel.ConnectionTypeService.Descriptors.FirstOrDefault(c => c is AddOnConnectionTypeDescriptor && ((AddOnConnectionTypeDescriptor)c).SessionAddOn is AzureStorageExplorerAddOn)).SessionAddOn.AddOnID.ToString(), true);
                    // Same lookup for the AmmyyAdminAddOn descriptor; both IDs must differ,
                    // because Dictionary.Add rejects a duplicate key.
                    SupportManager.s_addOnsSupport.Add(((AddOnConnectionTypeDescriptor)Kernel.ConnectionTypeService.Descriptors.FirstOrDefault(c => c is AddOnConnectionTypeDescriptor && ((AddOnConnectionTypeDescriptor)c).SessionAddOn is AmmyyAdminAddOn)).SessionAddOn.AddOnID.ToString(), true);
                }
                return s_addOnsSupport;
            }
        }


        /// <summary>
        /// Keys are boxed enum values from several different enum types; boxed enums compare by
        /// both type and value, so ConnectionType and ContactConnectionType members with the same
        /// number stay separate keys.
        /// </summary>
        private static Dictionary<object, SupportType> s_supportInfo;

        private static Dictionary<object, SupportType> SupportInfo
        {
            get
            {
                // Filled once on first access; each Add would throw if the same enum value were
                // listed twice.
                if (s_supportInfo == null)
                {
                    s_supportInfo = new Dictionary<object, SupportType>();

                    // Entries set to None are still listed, so IsSupported returns false for them
                    // through the flag test, the same result as for a type missing from the table.
                    s_supportInfo.Add(ConnectionType.Panel, SupportType.None);
                    s_supportInfo.Add(ConnectionType.MetaPanel, SupportType.Full);
                    s_supportInfo.Add(ConnectionType.MonitorComputer, SupportType.Full);
                    s_supportInfo.Add(ConnectionType.Template, SupportType.None);
                    s_supportInfo.Add(ConnectionType.HyperVHost, SupportType.Full);
                    s_supportInfo.Add(ConnectionType.HyperVServer, SupportType.Full);
                    s_supportInfo.Add(ConnectionType.HyperVServerSocket, SupportType.Full);
                    s_supportInfo.Add(ConnectionType.VirtualConsole, SupportType.Full);
                    s_supportInfo.Add(ConnectionType.AzureRM, SupportType.Full);
                    s_supportInfo.Add(ConnectionType.AmazonEC2, SupportType.Full);
                    s_supportInfo.Add(ConnectionType.AmazonEC2Instance, SupportType.Full);
                    s_supportInfo.Add(ConnectionType.AmazonEC2Enum, SupportType.Full);
                    s_supportInfo.Add(ConnectionType.AmazonS3Storage, SupportType.Full);
                    s_supportInfo.Add(ConnectionType.AmazonS3StorageView, SupportType.Full);
                    s_supportInfo.Add(ConnectionType.Dropbox, SupportType.Full);
                    s_supportInfo.Add(ConnectionType.Azure, SupportType.Full);
                    s_supportInfo.Add(ConnectionType.WebHTML, SupportType.Full);
                    s_supportInfo.Add(ConnectionType.WebDuo, SupportType.Full);
                    s_supportInfo.Add(ConnectionType.UltraVNCWebHTML, SupportType.Full);
                    s_supportInfo.Add(ConnectionType.TigerVNCWebViewer, SupportType.Full);
                    s_supportInfo.Add(ConnectionType.NoMachineWebViewer, SupportType.Full);
                    s_supportInfo.Add(ConnectionType.CiscoEvWebViewer, SupportType.Full);
                    s_supportInfo.Add(ConnectionType.HttpWebViewer, SupportType.Full);
                    s_supportInfo.Add(ConnectionType.HttpsWebViewer, SupportType.Full);
                    s_supportInfo.Add(ConnectionType.HPRGBWebViewer, SupportType.Full);
                    s_supportInfo.Add(ConnectionType.BACnetWebViewer, SupportType.Full);
                    s_supportInfo.Add(ConnectionType.PRTG, SupportType.Full);
                    s_supportInfo.Add(ConnectionType.ArubaWebViewer, SupportType.Full);
                    s_supportInfo.Add(ConnectionType.PolycomWebViewer, SupportType.Full);
                    s_supportInfo.Add(ConnectionType.GrandstreamWebViewer, SupportType.Full);

                    // Contact connection types, all marked Full.
                    s_supportInfo.Add(ContactConnectionType.None, SupportType.Full);
                    s_supportInfo.Add(ContactConnectionType.OnPremise, SupportType.Full);
                    s_supportInfo.Add(ContactConnectionType.Online, SupportType.Full);
                    s_supportInfo.Add(ContactConnectionType.OnPremiseAD, SupportType.Full);
                    s_supportInfo.Add(ContactConnectionType.OnPremiseAzureAD, SupportType.Full);
                    s_supportInfo.Add(ContactConnectionType.OnPremiseLDAP, SupportType.Full);
                    s_supportInfo.Add(ContactConnectionType.OfficeGraph365, SupportType.Full);

                    //Credential Entry

                    s_supportInfo.Add(CredentialResolverConnectionType.AmazonSecretsManagerCredentialResolver, SupportType.Full);
                    // Credential resolver types; all are Full except DaldevelCredentialResolver.
                    s_supportInfo.Add(CredentialResolverConnectionType.CacheVaultCredentialResolver, SupportType.Full);
                    s_supportInfo.Add(CredentialResolverConnectionType.CredentialRepositoryCredentialResolver, SupportType.Full);
                    s_supportInfo.Add(CredentialResolverConnectionType.CyberArkClientCredentialResolver, SupportType.Full);
                    s_supportInfo.Add(CredentialResolverConnectionType.CyberArkPasswordSDKCredentialResolver, SupportType.Full);
                    s_supportInfo.Add(CredentialResolverConnectionType.DaldevelCredentialResolver, SupportType.None);
                    s_supportInfo.Add(CredentialResolverConnectionType.DaldevelServerCredentialResolver, SupportType.Full);
                    s_supportInfo.Add(CredentialResolverConnectionType.DaldevelExchangeCredentialResolver, SupportType.Full);
                    s_supportInfo.Add(CredentialResolverConnectionType.HashiCorpVaultCredentialResolver, SupportType.Full);
                    s_supportInfo.Add(CredentialResolverConnectionType.DelineaSecretServerCredentialResolver, SupportType.Full);
                    s_supportInfo.Add(CredentialResolverConnectionType.KeePassCredentialResolver, SupportType.Full);
                    s_supportInfo.Add(CredentialResolverConnectionType.ZohoVaultCredentialResolver, SupportType.Full);
                    s_supportInfo.Add(CredentialResolverConnectionType.LastPassCredentialResolver, SupportType.Full);
                    s_supportInfo.Add(CredentialResolverConnectionType.StickyPasswordCredentialResolver, SupportType.Full);
                    s_supportInfo.Add(CredentialResolverConnectionType.PasswordBoxCredentialResolver, SupportType.Full);
                    s_supportInfo.Add(CredentialResolverConnectionType.TeamPassCredentialResolver, SupportType.Full);
                    s_supportInfo.Add(CredentialResolverConnectionType.ThycoticSecretServerCredentialResolver, SupportType.Full);

                    // Data entry types, all Full, so each passes both IsAddSupport and
                    // IsSupported.
                    s_supportInfo.Add(DataEntryConnectionType.PowerShellCodeEntry, SupportType.Full);
                    s_supportInfo.Add(DataEntryConnectionType.SshExecCodeEntry, SupportType.Full);
                    s_supportInfo.Add(DataEntryConnectionType.SqlCodeEntry, SupportType.Full);
                    s_supportInfo.Add(DataEntryConnectionType.WebBrowserPanel, SupportType.Full);
                    s_supportInfo.Add(DataEntryConnectionType.Web, SupportType.Full);
                    s_supportInfo.Add(DataEntryConnectionType.BankInformation, SupportType.Full);
                    s_supportInfo.Add(DataEntryConnectionType.CreditCard, SupportType.Full);
                    s_supportInfo.Add(DataEntryConnectionType.EmailAccount, SupportType.Full);
                    s_supportInfo.Add(DataEntryConnectionType.SoftwareLicense, SupportType.Full);
                    s_supportInfo.Add(DataEntryConnectionType.SecureNote, SupportType.Full);
                    s_supportInfo.Add(DataEntryConnectionType.WifiKey, SupportType.Full);
                    s_supportInfo.Add(DataEntryConnectionType.AlarmCode, SupportType.Full);
                    s_supportInfo.Add(DataEntryConnectionType.Passport, SupportType.Full);

                    // Group connection types, all Full.
                    s_supportInfo.Add(GroupConnectionType.Jump, SupportType.Full);
                    s_supportInfo.Add(GroupConnectionType.Bounce, SupportType.Full);
                    s_supportInfo.Add(GroupConnectionType.Distribute, SupportType.Full);
                    s_supportInfo.Add(GroupConnectionType.Repeat, SupportType.Full);
                    s_supportInfo.Add(GroupConnectionType.Batch, SupportType.Full);
                    s_supportInfo.Add(GroupConnectionType.Wait, SupportType.Full);
                    s_supportInfo.Add(GroupConnectionType.Folder, SupportType.Full);
                    s_supportInfo.Add(GroupConnectionType.Company, SupportType.Full);
                    s_supportInfo.Add(GroupConnectionType.Customer, SupportType.Full);
                    s_supportInfo.Add(GroupConnectionType.Database, SupportType.Full);
                    s_supportInfo.Add(GroupConnectionType.Domain, SupportType.Full);
                    s_supportInfo.Add(GroupConnectionType.Server, SupportType.Full);

                    // Document types; WordPadDocument, SnippetDocument and MarkdownDocument are
                    // None, the rest Full.
                    s_supportInfo.Add(DocumentConnectionType.CredentialReport, SupportType.Full);

                    s_supportInfo.Add(DocumentConnectionType.WordDocument, SupportType.Full);
                    s_supportInfo.Add(DocumentConnectionType.ExcelDocument, SupportType.Full);
                    s_supportInfo.Add(DocumentConnectionType.PowerPointDocument, SupportType.Full);
                    s_supportInfo.Add(DocumentConnectionType.WebDocument, SupportType.Full);
                    s_supportInfo.Add(DocumentConnectionType.HtmlDocument, SupportType.Full);
                    s_supportInfo.Add(DocumentConnectionType.Plaintext, SupportType.Full);
                    s_supportInfo.Add(DocumentConnectionType.PDF, SupportType.Full);
                    s_supportInfo.Add(DocumentConnectionType.Rtf, SupportType.Full);
                    s_supportInfo.Add(DocumentConnectionType.ImageDocument, SupportType.Full);
                    s_supportInfo.Add(DocumentConnectionType.WordPadDocument, SupportType.None);
                    s_supportInfo.Add(DocumentConnectionType.EventLog, SupportType.Full);
                    s_supportInfo.Add(DocumentConnectionType.XmlDocument, SupportType.Full);
                    s_supportInfo.Add(DocumentConnectionType.PdfFile, SupportType.Full);
                    s_supportInfo.Add(DocumentConnectionType.OneNote, SupportType.Full);
                    s_supportInfo.Add(DocumentConnectionType.AudioDocument, SupportType.Full);
                    s_supportInfo.Add(DocumentConnectionType.SnippetDocument, SupportType.None);
                    s_supportInfo.Add(DocumentConnectionType.MarkdownDocument, SupportType.None);
                    s_supportInfo.Add(DocumentConnectionType.VideoDocument, SupportType.Full);

                    // Add-on connection types addressed through their own enum rather than through
                    // the AddOnsSupport table.
                    s_supportInfo.Add(AddonConnectionType.DaldevelICP, SupportType.Full);
                    s_supportInfo.Add(AddonConnectionType.SchedulingErrorLogTask, SupportType.Full);

                    // These two go through the SupportInfo property rather than the field; the
                    // field is already non-null at this point, so the property returns the same
                    // dictionary without re-entering this block.
                    SupportInfo.Add(ConnectionType.HUAWEIWebViewer, SupportType.None);
                    SupportInfo.Add(SyncConnectionType.SqlServer, SupportType.None);
                }
                return s_supportInfo;
            }
        }

        /// <summary>
        /// Maps subtype strings to a support flag; created empty on first access.
        /// </summary>
        private static Dictionary<string, bool> s_subTypeSupport;

        private static Dictionary<string, bool> SubTypeSupport
        {
            get
            {
                if (s_subTypeSupport == null)
                {
                    s_subTypeSupport = new Dictionary<string, bool>();
                }

                return s_subTypeSupport;
            }
        }

        /// <summary>
        /// Returns true only for an Enterprise edition registration; on any other edition every
        /// item type gives false.
        /// </summary>
        public static bool IsItemTypeSupported(ItemTypeEnum itemType, ApplicationDescriptor applicationDescriptor)
        {
            // Cross-platform applications are limited to the types listed below, with credential
            // entries exempt from that limit.
            if (applicationDescriptor.ApplicationType == ApplicationType.CrossPlateform && itemType != ItemTypeEnum.CredentialEntry)
            {
                // For example, SystemTools on a cross-platform Enterprise install breaks out of
                // the switch and then returns true from the edition check, while an unlisted item
                // type returns false at once whatever the edition.
                switch (itemType)
                {
                    case ItemTypeEnum.SystemTools:
                    case ItemTypeEnum.LocalSystem:
                    case ItemTypeEnum.ProtocolTab:
                    case ItemTypeEnum.EventLogsEnumerator:
                    case ItemTypeEnum.WebBrowser:
                    case ItemTypeEnum.Document:
                    case ItemTypeEnum.HttpActions:
                    case ItemTypeEnum.NetmonTraffic:
                        break;
                    default:
                        return false;
                }
            }
            // Reached by every non-cross-platform application, by credential entries, and by the
            // cross-platform types listed above.
            if (Kernel.RegistrationService.IsEnterpriseEdition)
                return true;
            return false;
        }

        /// <summary>
        /// Returns true when the descriptor's type value carries the Add flag, or, for the "AddOn"
        /// connection type, when its subtype is marked true in AddOnsSupport.
        /// </summary>
        public static bool IsAddSupport(IConnectionTypeDescriptor descriptor)
        {
            // The add-on check below is reached only when SupportInfo contains the descriptor's
            // TypeValue; any type value missing from the table gives false.
            if (SupportInfo.ContainsKey(descriptor.TypeValue))
            {
                // The add-on case is recognised by the enum member's name text rather than by
                // comparing values.
                if (descriptor.TypeValue is ConnectionType && descriptor.TypeValue.ToString() == "AddOn")
                {
                    // The subtype is lowercased before lookup, so it matches only if the stored
                    // add-on ID string is lowercase too; a null SubType would throw here.
                    string key = descriptor.SubType.ToLower();
                    if (AddOnsSupport.ContainsKey(key))
                    {
                        return AddOnsSupport[key];
                    }
                    return false;
                }
                // Masks the Add bit: Full (0x3 & 0x1 = 0x1) gives true, None (0x0) gives false.
                return (SupportInfo[descriptor.TypeValue] & SupportType.Add) == SupportType.Add;
            }
            return false;
        }

        /// <summary>
        /// Returns the stored flag for a known subtype and false for any subtype not in the table;
        /// a null subtype makes ContainsKey throw.
        /// </summary>
        public static bool IsSubTypeSupported(string subType)
        {
            if (SubTypeSupport.ContainsKey(subType))
            {
                return SubTypeSupport[subType];
            }
            return false;
        }

        /// <summary>
        /// Same lookup path as IsAddSupport, but any flag other than None counts as supported
        /// rather than only Add.
        /// </summary>
        public static bool IsSupported(IConnectionTypeDescriptor descriptor)
        {
            if (SupportInfo.ContainsKey(descriptor.TypeValue))
            {
                // Add-on descriptors are judged by the AddOnsSupport entry for their lowercased
                // subtype, not by the SupportInfo flag.
                if (descriptor.TypeValue is ConnectionType && descriptor.TypeValue.ToString() == "AddOn")
                {
                    string key = descriptor.SubType.ToLower();
                    if (AddOnsSupport.ContainsKey(key))
                    {
                        return AddOnsSupport[key];
                    }
                    return false;
                }
                // For example, a DocumentConnectionType.WordPadDocument descriptor is in the table
                // with None, so this gives false, while DocumentConnectionType.PDF with Full gives
                // true.
                return SupportInfo[descriptor.TypeValue] != SupportType.None;
            }
            return false;
        }

        /// <summary>
        /// Passes through RegistrationManager's IsFreeEdition with no caching or extra logic.
        /// </summary>
        public static bool IsFreeEdition
        {
            get { return RemoteDesktopManager.Managers.RegistrationManager.IsFreeEdition; }
        }
    }
}
