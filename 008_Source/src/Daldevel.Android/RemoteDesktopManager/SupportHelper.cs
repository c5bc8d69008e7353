/*
 * Decides which actions the app offers for an entry by looking up its kind in fixed tables of flag
 * values. GetDescriptors turns a Connection into the type descriptors that describe it. The
 * IsSupported and Support methods then read each descriptor's TypeValue, pick the table that
 * matches its runtime enum type, and test the stored flags for Edit, Open, Reveal or Use. Add-on
 * entries are narrowed further by comparing a subtype string against two GUID-style literals. Only
 * the static constructor fills the tables, before any member runs, so after that they act as
 * shared read-only state.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using System; 
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;

namespace RemoteDesktopManager 
{
    /// <summary>
    /// When a kind has no table entry, the lookup methods return false instead of throwing, so an
    /// unknown kind is treated as unsupported.
    /// </summary>
    public static class SupportHelper
    {
        /// <summary>
        /// Holds the flags for the generic non-session ConnectionType values. IsSupported and
        /// SupportEdit consult it when a descriptor's TypeValue is one of those ConnectionType
        /// values rather than a more specific enum.
        /// </summary>
        private static Dictionary<ConnectionType, DefaultAction> _sessionDictionary;
        /// <summary>
        /// Keyed by the result of GetAddOnConnectionType, so only add-on subtypes that method
        /// recognises can ever be found here.
        /// </summary>
        private static Dictionary<AddonConnectionType, SessionAction> _addonSessionDictionary;
        /// <summary>
        /// Holds the session kinds accepted by IsSessionType. Addon is routed to the add-on table
        /// before this one is reached.
        /// </summary>
        private static Dictionary<ConnectionType, SessionAction> _sessionDictionary2;
        /// <summary>
        /// Keyed by document kind. Open is stored separately from Edit, so a document can be
        /// openable without being editable.
        /// </summary>
        private static Dictionary<DocumentConnectionType, DocumentAction> _documentDictionary;
        private static Dictionary<DataEntryConnectionType, DataEntryAction> _dataEntryDictionary;
        /// <summary>
        /// Stores Edit and Use as separate bits. SupportView ignores this table, while
        /// SupportViewPassword tests the Use bit.
        /// </summary>
        private static Dictionary<CredentialResolverConnectionType, CredentialAction> _credentialResolverDictionary;
        private static Dictionary<ContactConnectionType, DefaultAction> _contactDictionary;
        private static Dictionary<GroupConnectionType, DefaultAction> _groupDictionary;

        /// <summary>
        /// Runs once, before the first use of any member. Each Create method writes only its own
        /// field, so the order of calls does not matter. Dictionary.Add throws on a repeated key,
        /// and inside a static constructor that surfaces as a TypeInitializationException that
        /// makes the whole class unusable.
        /// </summary>
        static SupportHelper()
        {
            CreateDataEntryDictionary();
            CreateDocumentDictionary();
            CreateSessionDictionary();
            CreateSessionDictionary2();
            CreateAddonSessionDictionary();
            CreateCredentialResolverDictionary();
            CreateContactDictionary();
            CreateGroupDictionary();
        }

        /// <summary>
        /// Compares the connection's subtype string, ignoring letter case, against the two add-on
        /// identifiers with their braces stripped. A subtype stored in that bare form in any case
        /// matches; anything else yields null. The method does not check ConnectionType itself, so
        /// callers test for Addon first, as GetDescriptors does.
        /// </summary>
        public static AddonConnectionType? GetAddOnConnectionType(Connection connection)
        {
            var type = connection.ConnectionSubType;

            // Trim removes only leading and trailing brace characters, so the literal is compared
            // in its hyphenated form without braces.
            if (type.ToUpper() == "{5E18A6C8-FF5D-49AD-A21A-F0C046A9A2F8}".Trim(new char[] { '{', '}' }).ToUpper())
            {
                return AddonConnectionType.Daldevel;
            }
            else if (type.ToUpper() == "{5C17F327-08E4-484F-A38D-CA29F69C99B2}".Trim(new char[] { '{', '}' }).ToUpper())
            {
                return AddonConnectionType.Leecherspot;
            }

            return null;
        }

        /// <summary>
        /// Descriptor counterpart used by the Support methods. It yields null for a null
        /// descriptor, for any TypeValue other than Addon, and for an unrecognised subtype, and
        /// every caller treats null as unsupported.
        /// </summary>
        private static AddonConnectionType? GetAddOnConnectionType(IConnectionTypeDescriptor descriptor)
        {
            if (descriptor == null) return null;

            if ((ConnectionType)descriptor.TypeValue == ConnectionType.Addon)
            {
                var subType = descriptor.SubType;

                if (subType.ToUpper() == "{5E18A6C8-FF5D-49AD-A21A-F0C046A9A2F8}".Trim(new char[] { '{', '}' }).ToUpper())
                {
                    return AddonConnectionType.Daldevel;
                }
                if (subType.ToUpper() == "{5C17F327-08E4-484F-A38D-CA29F69C99B2}".Trim(new char[] { '{', '}' }).ToUpper())
                {
                    return AddonConnectionType.Leecherspot;
                }
            }

            return null;
        }

        /// <summary>
        /// Finds the descriptors for a connection by asking the manager that matches its
        /// ConnectionType, filtered by the connection's own sub-kind field. The array it returns is
        /// what the array overloads of IsSupported and the Support methods take. Kinds handled by
        /// no branch, such as SessionLog or Tag, get an empty array, which those overloads report
        /// as unsupported.
        /// </summary>
        public static IConnectionTypeDescriptor[] GetDescriptors(Connection connection)
        {
            ConnectionType connectionType = connection.ConnectionType;

            if (connectionType == ConnectionType.Addon)
            {
                // An add-on with an unrecognised subtype returns an empty array at once instead of
                // reaching the session branch.
                var addonType = GetAddOnConnectionType(connection);
                if (addonType == null) return new IConnectionTypeDescriptor[0];
                // Only the first entry of each descriptor's ConnectionSubTypeValues is compared,
                // and the first match is returned alone. If nothing matches, control leaves the
                // loop and reaches the session branch below, because IsSessionType accepts Addon.
                foreach (var descriptor in ConnectionTypeManager.Descriptors.Where(x => x.ConnectionType == connection.ConnectionType).Cast<IConnectionTypeDescriptor>().ToArray())
                {
                    if (addonType == AddonConnectionType.Daldevel)
                    {
                        if (descriptor.ConnectionSubTypeValues[0].ToUpper() == "{5E18A6C8-FF5D-49AD-A21A-F0C046A9A2F8}".Trim(new char[] { '{', '}' }).ToUpper()) return descriptor.ToSingleArray();
                    }

                    if (addonType == AddonConnectionType.Leecherspot)
                    {
                        if (descriptor.ConnectionSubTypeValues[0].ToUpper() == "{5C17F327-08E4-484F-A38D-CA29F69C99B2}".Trim(new char[] { '{', '}' }).ToUpper()) return descriptor.ToSingleArray();
                    }
                }
            }

            // Checked before the specific kinds below. IsSessionType is false for each of them, so
            // this order hides none of those branches.
            if (IsSessionType(connectionType))
            {
                // Returns every descriptor registered under the same ConnectionType, so a session
                // kind can yield several.
                return ConnectionTypeManager.Descriptors.Where(x => x.ConnectionType == connection.ConnectionType).Cast<IConnectionTypeDescriptor>().ToArray();
            }
            if (connectionType == ConnectionType.DataEntry)
            {
                // A data entry lists its kinds, so this can return several descriptors, one for
                // each manager descriptor whose ConnectionType appears in that list.
                return DataEntryConnectionTypeManager.Descriptors.Where(
                    x => connection.DataEntry.ConnectionTypes.Any(info => info.DataEntryConnectionType == x.ConnectionType)).Cast<IConnectionTypeDescriptor>().ToArray();
            }
            // Each remaining kind narrows its manager's descriptors by a single field of the
            // connection's matching detail object, such as the credential type, group type,
            // contact type or document type.
            if (connectionType == ConnectionType.CredentialResolver)
            {
                return CredentialTypeManager.Descriptors.Where(x => x.ConnectionType == connection.Credentials.CredentialType).Cast<IConnectionTypeDescriptor>().ToArray();
            }
            if (connectionType == ConnectionType.Group)
            {
                return GroupConnectionTypeManager.Descriptors.Where(x => x.ConnectionType == connection.GroupDetails.GroupType).Cast<IConnectionTypeDescriptor>().ToArray();
            }
            if (connectionType == ConnectionType.Contact)
            {
                return ContactTypeManager.Descriptors.Where(x => x.ConnectionType == connection.MetaInformation.ContactType).Cast<IConnectionTypeDescriptor>().ToArray();
            }
            if (connectionType == ConnectionType.Document)
            {
                return DocumentTypeManager.Descriptors.Where(x => x.ConnectionType == connection.Document.DocumentType).Cast<IConnectionTypeDescriptor>().ToArray();
            }
            return new IConnectionTypeDescriptor[0];
        }

        /// <summary>
        /// Portable applications exclude the four vault and credential item types; every other
        /// combination is allowed.
        /// </summary>
        public static bool IsItemTypeSupported(ItemTypeEnum itemType, ApplicationDescriptor applicationDescriptor)
        {
            if (applicationDescriptor.ApplicationType == ApplicationType.Portable)
            {
                if (itemType == ItemTypeEnum.CredentialEntry || itemType == ItemTypeEnum.VaultAccount
                    || itemType == ItemTypeEnum.Vault || itemType == ItemTypeEnum.VaultFile)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Defines a session by exclusion: every ConnectionType except the seven listed here
        /// counts, including Addon. A newly added ConnectionType is therefore looked up in
        /// _sessionDictionary2, and it stays unsupported until an entry is added there.
        /// </summary>
        public static bool IsSessionType(ConnectionType type)
        {
            return type != ConnectionType.Group && type != ConnectionType.SessionLog
                && type != ConnectionType.Document && type != ConnectionType.DataEntry && type != ConnectionType.CredentialResolver
                && type != ConnectionType.Contact && type != ConnectionType.Tag;
        }


        /// <summary>
        /// Requires all descriptors to pass: one unsupported descriptor makes the whole set
        /// unsupported, and a null or empty array is unsupported.
        /// </summary>
        public static bool IsSupported(IConnectionTypeDescriptor[] descriptors)
        {
            if (descriptors == null) return false;
            if (descriptors.Length == 0) return false;
            foreach (var descriptor in descriptors)
            {
                if (!IsSupported(descriptor)) return false;
            }
            return true;
        }

        /// <summary>
        /// Chooses a table by the runtime enum type of TypeValue, and any stored value other than
        /// None counts as supported. For example, Echo maps to Open, so it is supported although
        /// SupportEdit returns false for it, while Request maps to None and is unsupported.
        /// </summary>
        public static bool IsSupported(IConnectionTypeDescriptor descriptor)
        {
            var type = descriptor.TypeValue;

            // A boxed value has exactly one runtime type, so the order of these type tests does
            // not change the result.
            if (type is CredentialResolverConnectionType)
            {
                var typedType = ((CredentialResolverConnectionType)type);
                if (_credentialResolverDictionary.ContainsKey(typedType))
                {
                    return _credentialResolverDictionary[typedType] != CredentialAction.None;
                }
                return false;
            }
            if (type is ConnectionType)
            {
                var typedType = ((ConnectionType)type);

                // Addon must be handled before IsSessionType, which also accepts it. Otherwise it
                // would be looked up in _sessionDictionary2, which has no Addon key, and would
                // always be reported unsupported.
                if (typedType == ConnectionType.Addon)
                {
                    var addonType = GetAddOnConnectionType(descriptor);
                    if (addonType == null) return false;
                    if (_addonSessionDictionary.ContainsKey(addonType.Value))
                    {
                        return _addonSessionDictionary[addonType.Value] != SessionAction.None;
                    }
                    return false;
                }

                if (IsSessionType(typedType))
                {
                    if (_sessionDictionary2.ContainsKey(typedType))
                    {
                        return _sessionDictionary2[typedType] != SessionAction.None;
                    }
                    return false;
                }
                else
                {
                    // Generic non-session ConnectionType values land here. SessionLog, Document
                    // and Tag have no key in _sessionDictionary, so they return false.
                    if (_sessionDictionary.ContainsKey(typedType))
                    {
                        return _sessionDictionary[typedType] != DefaultAction.None;
                    }
                    return false;
                }
            }

            if (type is DataEntryConnectionType)
            {
                var typedType = ((DataEntryConnectionType)type);
                if (_dataEntryDictionary.ContainsKey(typedType))
                {
                    return _dataEntryDictionary[typedType] != DataEntryAction.None;
                }
                return false;
            }
            if (type is GroupConnectionType)
            {
                var typedType = ((GroupConnectionType)type);
                // The && short-circuits, so the indexer runs only when the key exists; a missing
                // key is never read and cannot raise KeyNotFoundException.
                return _groupDictionary.ContainsKey(typedType) && _groupDictionary[typedType] != DefaultAction.None;
            }
            if (type is ContactConnectionType)
            {
                var typedType = ((ContactConnectionType)type);
                if (_contactDictionary.ContainsKey(typedType))
                {
                    return _contactDictionary[typedType] != DefaultAction.None;
                }
                return false;
            }
            if (type is DocumentConnectionType)
            {
                var typedType = ((DocumentConnectionType)type);
                if (_documentDictionary.ContainsKey(typedType))
                {
                    return _documentDictionary[typedType] != DocumentAction.None;
                }
                return false;
            }

            // A TypeValue of any other runtime type is unsupported.
            return false;
        }

        /// <summary>
        /// Requires all descriptors to pass, like the IsSupported array overload; a null or empty
        /// array fails.
        /// </summary>
        public static bool SupportEdit(IConnectionTypeDescriptor[] descriptors)
        {
            if (descriptors == null) return false;
            if (descriptors.Length == 0) return false;
            foreach (var descriptor in descriptors)
            {
                if (!SupportEdit(descriptor)) return false;
            }
            return true;
        }

        /// <summary>
        /// Uses the same dispatch as IsSupported but tests the Edit bit with HasFlag. Example: Link
        /// documents store Open (2), which has no bit 1, so editing is refused while SupportOpen
        /// still allows opening.
        /// </summary>
        public static bool SupportEdit(IConnectionTypeDescriptor descriptor)
        {
            if (descriptor == null) return false;
            var type = descriptor.TypeValue;

            if (type is CredentialResolverConnectionType)
            {
                var typedType = ((CredentialResolverConnectionType)type);
                return _credentialResolverDictionary.ContainsKey(typedType) && _credentialResolverDictionary[typedType].HasFlag(CredentialAction.Edit);
            }
            if (type is ConnectionType)
            {
                var typedType = ((ConnectionType)type);

                if (typedType == ConnectionType.Addon)
                {
                    var addonType = GetAddOnConnectionType(descriptor);
                    if (addonType == null) return false;
                    if (_addonSessionDictionary.ContainsKey(addonType.Value))
                    {
                        return _addonSessionDictionary[addonType.Value].HasFlag(SessionAction.Edit);
                    }
                    return false;
                }

                if (IsSessionType(typedType))
                {
                    if (_sessionDictionary2.ContainsKey(typedType))
                    {
                        return _sessionDictionary2[typedType].HasFlag(SessionAction.Edit);
                    }
                    return false;
                }
                else
                {
                    if (_sessionDictionary.ContainsKey(typedType))
                    {
                        return _sessionDictionary[typedType].HasFlag(DefaultAction.Edit);
                    }
                    return false;
                }
            }

            if (type is DataEntryConnectionType)
            {
                var typedType = ((DataEntryConnectionType)type);
                if (_dataEntryDictionary.ContainsKey(typedType))
                {
                    return _dataEntryDictionary[typedType].HasFlag(DataEntryAction.Edit);
                }
                return false;
            }
            if (type is GroupConnectionType)
            {
                var typedType = ((GroupConnectionType)type);
                if (_groupDictionary.ContainsKey(typedType))
                {
                    return _groupDictionary[typedType].HasFlag(DefaultAction.Edit);
                }
                return false;
            }
            if (type is ContactConnectionType)
            {
                var typedType = ((ContactConnectionType)type);
                if (_contactDictionary.ContainsKey(typedType))
                {
                    return _contactDictionary[typedType].HasFlag(DefaultAction.Edit);
                }
                return false;
            }
            if (type is DocumentConnectionType)
            {
                var typedType = ((DocumentConnectionType)type);
                if (_documentDictionary.ContainsKey(typedType))
                {
                    return _documentDictionary[typedType].HasFlag(DocumentAction.Edit);
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Unlike the edit and view overloads, this passes if any descriptor passes: the set can be
        /// opened as soon as one descriptor can.
        /// </summary>
        public static bool SupportOpen(IConnectionTypeDescriptor[] descriptors)
        {
            if (descriptors == null) return false;
            if (descriptors.Length == 0) return false;
            foreach (var descriptor in descriptors)
            {
                if (SupportOpen(descriptor)) return true;
            }
            return false;
        }

        /// <summary>
        /// Only add-on, session, document and data-entry kinds can be opened. Credential, group and
        /// contact types, and generic non-session ConnectionType values, fall through to the final
        /// false.
        /// </summary>
        public static bool SupportOpen(IConnectionTypeDescriptor descriptor)
        {
            if (descriptor == null) return false;
            var type = descriptor.TypeValue;

            if (type is ConnectionType)
            {
                var typedType = ((ConnectionType)type);

                if (typedType == ConnectionType.Addon)
                {
                    var addonType = GetAddOnConnectionType(descriptor);
                    if (addonType == null) return false;
                    if (_addonSessionDictionary.ContainsKey(addonType.Value))
                    {
                        return _addonSessionDictionary[addonType.Value].HasFlag(SessionAction.Open);
                    }
                    return false;
                }

                if (IsSessionType(typedType))
                {
                    if (_sessionDictionary2.ContainsKey(typedType))
                    {
                        return _sessionDictionary2[typedType].HasFlag(SessionAction.Open);
                    }
                    return false;
                }
            }
            else if (type is DocumentConnectionType)
            {
                var typedType = ((DocumentConnectionType)type);
                if (_documentDictionary.ContainsKey(typedType))
                {
                    return _documentDictionary[typedType].HasFlag(DocumentAction.Open);
                }
                return false;
            }
            else if (type is DataEntryConnectionType)
            {
                // Example: Text and Email store EditRevealOpen (7), which contains Open (4).
                // PhoneNumber stores EditReveal (3), which does not, so it cannot be opened.
                var typedType = ((DataEntryConnectionType)type);
                if (_dataEntryDictionary.ContainsKey(typedType))
                {
                    return _dataEntryDictionary[typedType].HasFlag(DataEntryAction.Open);
                }
                return false;
            }

            return false;
        }

        /// <summary>
        /// Requires all descriptors to pass; a null or empty array fails.
        /// </summary>
        public static bool SupportView(IConnectionTypeDescriptor[] descriptors)
        {
            if (descriptors == null) return false;
            if (descriptors.Length == 0) return false;
            foreach (var descriptor in descriptors)
            {
                if (!SupportView(descriptor)) return false;
            }
            return true;
        }

        /// <summary>
        /// Viewing follows editing, except that credential resolvers are never viewable even when
        /// their Edit bit is set.
        /// </summary>
        public static bool SupportView(IConnectionTypeDescriptor descriptor)
        {
            var type = descriptor.TypeValue;

            if (type is CredentialResolverConnectionType)
            {
                return false;
            }

            return SupportEdit(descriptor);
        }

        /// <summary>
        /// Passes if any descriptor allows revealing; a null or empty array fails.
        /// </summary>
        public static bool SupportViewPassword(IConnectionTypeDescriptor[] descriptors)
        {
            if (descriptors == null) return false;
            if (descriptors.Length == 0) return false;
            foreach (var descriptor in descriptors)
            {
                if (SupportViewPassword(descriptor)) return true;
            }
            return false;
        }

        /// <summary>
        /// Data entries need the Reveal bit: PhoneNumber (EditReveal, 3) passes and Password (Edit,
        /// 1) fails. Credential resolvers need Use, so a Use-only resolver qualifies even though it
        /// cannot be edited. Every other kind falls back to SupportEdit.
        /// </summary>
        public static bool SupportViewPassword(IConnectionTypeDescriptor descriptor)
        {
            var type = descriptor.TypeValue;

            if (type is DataEntryConnectionType)
            {
                var typedType = ((DataEntryConnectionType)type);
                if (_dataEntryDictionary.ContainsKey(typedType))
                {
                    return _dataEntryDictionary[typedType].HasFlag(DataEntryAction.Reveal);
                }
                return false;
            }
            if (type is CredentialResolverConnectionType)
            {
                var typedType = ((CredentialResolverConnectionType)type);
                if (_credentialResolverDictionary.ContainsKey(typedType))
                {
                    return _credentialResolverDictionary[typedType].HasFlag(CredentialAction.Use);
                }
                return false;
            }

            return SupportEdit(descriptor);
        }

#region DICTIONARY

        /// <summary>
        /// In these flag enums each composite member is the bitwise OR of single bits, for example
        /// EditUse = Edit | Use = 3. HasFlag on a stored composite therefore tests each bit on its
        /// own, and every single-bit member must stay a distinct power of two.
        /// </summary>
        [Flags]
        public enum CredentialAction
        {
            /// <summary>
            /// HasFlag(None) is true for every value, so callers test for None with a comparison
            /// instead of HasFlag.
            /// </summary>
            None = 0,
            Edit = 1,
            Use = 2,
            EditUse = 3
        }

        /// <summary>
        /// Three independent bits, Edit 1, Reveal 2 and Open 4, and each of the eight combinations
        /// has a name, from None (0) to EditRevealOpen (7).
        /// </summary>
        [Flags]
        public enum DataEntryAction
        {
            None = 0,
            Edit = 1,
            Reveal = 2,
            EditReveal = 3,
            Open = 4,
            EditOpen = 5,
            RevealOpen = 6,
            EditRevealOpen = 7

        }

        /// <summary>
        /// Holds only the Edit bit, so the kinds that use this enum have no open or reveal action
        /// in their tables.
        /// </summary>
        [Flags]
        public enum DefaultAction
        {
            None = 0,
            Edit = 1
        }

        [Flags]
        public enum DocumentAction
        {
            None = 0,
            Edit = 1,
            Open = 2,
            EditOpen = 3
        }

        /// <summary>
        /// Uses the same bit values as DocumentAction but is a separate type. HasFlag throws
        /// ArgumentException when given a member of a different enum, so each table must be tested
        /// with its own enum's members.
        /// </summary>
        [Flags]
        public enum SessionAction
        {
            None = 0,
            Edit = 1,
            Open = 2,
            EditOpen = 3,
        }

        /// <summary>
        /// Every contact kind is editable, so IsSupported, SupportEdit and SupportView agree for
        /// contacts.
        /// </summary>
        static void CreateContactDictionary()
        {
            _contactDictionary = new Dictionary<ContactConnectionType, DefaultAction>();
            _contactDictionary.Add(ContactConnectionType.Personal, DefaultAction.Edit);
            _contactDictionary.Add(ContactConnectionType.Business, DefaultAction.Edit);
            _contactDictionary.Add(ContactConnectionType.EmergencyContact, DefaultAction.Edit);
            _contactDictionary.Add(ContactConnectionType.ITContact, DefaultAction.Edit);
            _contactDictionary.Add(ContactConnectionType.SubContractor, DefaultAction.Edit);
            _contactDictionary.Add(ContactConnectionType.SellerContact, DefaultAction.Edit);
            _contactDictionary.Add(ContactConnectionType.OtherContact, DefaultAction.Edit);
        }

        /// <summary>
        /// Nineteen resolvers, all but two of them EditUse. One stores None, so it fails every
        /// check. Another stores Use only, so SupportViewPassword accepts it while SupportEdit
        /// rejects it.
        /// </summary>
        static void CreateCredentialResolverDictionary()
        {
            _credentialResolverDictionary = new Dictionary<CredentialResolverConnectionType, CredentialAction>();
            _credentialResolverDictionary.Add(CredentialResolverConnectionType.OnePasswordAccount, CredentialAction.EditUse);
            _credentialResolverDictionary.Add(CredentialResolverConnectionType.OnePasswordOffline, CredentialAction.EditUse);
            _credentialResolverDictionary.Add(CredentialResolverConnectionType.OnePasswordOnline, CredentialAction.EditUse);
            _credentialResolverDictionary.Add(CredentialResolverConnectionType.Dropbox, CredentialAction.EditUse);
            _credentialResolverDictionary.Add(CredentialResolverConnectionType.LastPass, CredentialAction.EditUse);
            _credentialResolverDictionary.Add(CredentialResolverConnectionType.Manual, CredentialAction.EditUse);
            _credentialResolverDictionary.Add(CredentialResolverConnectionType.Keeper, CredentialAction.EditUse);
            _credentialResolverDictionary.Add(CredentialResolverConnectionType.PasswordBox, CredentialAction.EditUse);
            _credentialResolverDictionary.Add(CredentialResolverConnectionType.SkypeContact, CredentialAction.EditUse);
            _credentialResolverDictionary.Add(CredentialResolverConnectionType.OnLogic, CredentialAction.EditUse);
            _credentialResolverDictionary.Add(CredentialResolverConnectionType.PremiumSoft, CredentialAction.EditUse);
            _credentialResolverDictionary.Add(CredentialResolverConnectionType.Secretive, CredentialAction.EditUse);
            _credentialResolverDictionary.Add(CredentialResolverConnectionType.DelineaSecretServer, CredentialAction.EditUse);

            _credentialResolverDictionary.Add(CredentialResolverConnectionType.KeePass, CredentialAction.EditUse);
            _credentialResolverDictionary.Add(CredentialResolverConnectionType.DaldevelPWMang, CredentialAction.None);            
            _credentialResolverDictionary.Add(CredentialResolverConnectionType.LogMeIn, CredentialAction.EditUse);
            _credentialResolverDictionary.Add(CredentialResolverConnectionType.SecretServerCloud, CredentialAction.EditUse);
            _credentialResolverDictionary.Add(CredentialResolverConnectionType.ArcanaPasswordManager, CredentialAction.Use);
            _credentialResolverDictionary.Add(CredentialResolverConnectionType.StickyPassword, CredentialAction.EditUse);
        }

        /// <summary>
        /// Every data-entry kind is editable. Only Text and Email can also be opened, and only
        /// those two plus PhoneNumber can reveal their value.
        /// </summary>
        static void CreateDataEntryDictionary()
        {
            _dataEntryDictionary = new Dictionary<DataEntryConnectionType, DataEntryAction>();
            _dataEntryDictionary.Add(DataEntryConnectionType.Password, DataEntryAction.Edit);
            _dataEntryDictionary.Add(DataEntryConnectionType.Certificate, DataEntryAction.Edit);
            _dataEntryDictionary.Add(DataEntryConnectionType.Text, DataEntryAction.EditRevealOpen);
            _dataEntryDictionary.Add(DataEntryConnectionType.Key, DataEntryAction.Edit);
            _dataEntryDictionary.Add(DataEntryConnectionType.PhoneNumber, DataEntryAction.EditReveal);
            _dataEntryDictionary.Add(DataEntryConnectionType.CreditCard, DataEntryAction.Edit);
            _dataEntryDictionary.Add(DataEntryConnectionType.Address, DataEntryAction.Edit);
            _dataEntryDictionary.Add(DataEntryConnectionType.SshKey, DataEntryAction.Edit);
            _dataEntryDictionary.Add(DataEntryConnectionType.File, DataEntryAction.Edit);
            _dataEntryDictionary.Add(DataEntryConnectionType.Email, DataEntryAction.EditRevealOpen);
            _dataEntryDictionary.Add(DataEntryConnectionType.Database, DataEntryAction.Edit);
            _dataEntryDictionary.Add(DataEntryConnectionType.DriverLicense, DataEntryAction.Edit);
            _dataEntryDictionary.Add(DataEntryConnectionType.Passport, DataEntryAction.Edit);
        }

        /// <summary>
        /// All twelve group kinds are editable, so every group descriptor passes IsSupported,
        /// SupportEdit and SupportView.
        /// </summary>
        static void CreateGroupDictionary()
        {
            _groupDictionary = new Dictionary<GroupConnectionType, DefaultAction>();
            _groupDictionary.Add(GroupConnectionType.StandardFolder, DefaultAction.Edit);
            _groupDictionary.Add(GroupConnectionType.Keepass, DefaultAction.Edit);
            _groupDictionary.Add(GroupConnectionType.LastPass, DefaultAction.Edit);
            _groupDictionary.Add(GroupConnectionType.Dropbox, DefaultAction.Edit);
            _groupDictionary.Add(GroupConnectionType.OnePassword, DefaultAction.Edit);
            _groupDictionary.Add(GroupConnectionType.RdmOffline, DefaultAction.Edit);
            _groupDictionary.Add(GroupConnectionType.RDCloudConnect, DefaultAction.Edit);
            _groupDictionary.Add(GroupConnectionType.Parallels, DefaultAction.Edit);
            _groupDictionary.Add(GroupConnectionType.Azure, DefaultAction.Edit);
            _groupDictionary.Add(GroupConnectionType.UnmanagedGroup, DefaultAction.Edit);
            _groupDictionary.Add(GroupConnectionType.Rdp, DefaultAction.Edit);
            _groupDictionary.Add(GroupConnectionType.Active, DefaultAction.Edit);
        }

        /// <summary>
        /// Most document kinds are EditOpen. Link, Attachment and External are Open only, so
        /// SupportEdit rejects them, and SupportView, which defers to SupportEdit, does too.
        /// </summary>
        static void CreateDocumentDictionary()
        {
            _documentDictionary = new Dictionary<DocumentConnectionType, DocumentAction>();
            _documentDictionary.Add(DocumentConnectionType.Bmp, DocumentAction.EditOpen);
            _documentDictionary.Add(DocumentConnectionType.Jpg, DocumentAction.EditOpen);
            _documentDictionary.Add(DocumentConnectionType.Png, DocumentAction.EditOpen);
            _documentDictionary.Add(DocumentConnectionType.Word, DocumentAction.EditOpen);
            _documentDictionary.Add(DocumentConnectionType.Excel, DocumentAction.EditOpen);
            _documentDictionary.Add(DocumentConnectionType.PowerPoint, DocumentAction.EditOpen);
            _documentDictionary.Add(DocumentConnectionType.Pdf, DocumentAction.EditOpen);
            _documentDictionary.Add(DocumentConnectionType.OneNote, DocumentAction.EditOpen);
            _documentDictionary.Add(DocumentConnectionType.Rtf, DocumentAction.EditOpen);
            _documentDictionary.Add(DocumentConnectionType.TextOneLine, DocumentAction.EditOpen);
            _documentDictionary.Add(DocumentConnectionType.Html, DocumentAction.EditOpen);
            _documentDictionary.Add(DocumentConnectionType.Csv, DocumentAction.EditOpen);
            _documentDictionary.Add(DocumentConnectionType.TextMultiline, DocumentAction.EditOpen);
            _documentDictionary.Add(DocumentConnectionType.Tiff, DocumentAction.EditOpen);
            _documentDictionary.Add(DocumentConnectionType.Disk, DocumentAction.EditOpen);
            _documentDictionary.Add(DocumentConnectionType.Link, DocumentAction.Open);
            _documentDictionary.Add(DocumentConnectionType.Internet, DocumentAction.EditOpen);
            _documentDictionary.Add(DocumentConnectionType.Attachment, DocumentAction.Open);
            _documentDictionary.Add(DocumentConnectionType.External, DocumentAction.Open);
        }

        /// <summary>
        /// Covers four non-session ConnectionType values: Contact, CredentialResolver, DataEntry
        /// and Group. SessionLog, Document and Tag are absent, so a descriptor carrying one of them
        /// as a generic ConnectionType is unsupported.
        /// </summary>
        static void CreateSessionDictionary()
        {
            _sessionDictionary = new Dictionary<ConnectionType, DefaultAction>();
            _sessionDictionary.Add(ConnectionType.Contact, DefaultAction.Edit);
            _sessionDictionary.Add(ConnectionType.CredentialResolver, DefaultAction.Edit);
            _sessionDictionary.Add(ConnectionType.DataEntry, DefaultAction.Edit);
            _sessionDictionary.Add(ConnectionType.Group, DefaultAction.Edit);
        }

        /// <summary>
        /// Most session kinds are EditOpen. Three are Edit only and cannot be opened, two are Open
        /// only and cannot be edited or viewed, and two store None, which IsSupported rejects. A
        /// session kind missing from this table behaves the same as None.
        /// </summary>
        static void CreateSessionDictionary2()
        {
            _sessionDictionary2 = new Dictionary<ConnectionType, SessionAction>();
            _sessionDictionary2.Add(ConnectionType.Ard, SessionAction.EditOpen);
            _sessionDictionary2.Add(ConnectionType.Rd, SessionAction.EditOpen);
            _sessionDictionary2.Add(ConnectionType.Citrix, SessionAction.EditOpen);
            _sessionDictionary2.Add(ConnectionType.Hyperv, SessionAction.EditOpen);
            _sessionDictionary2.Add(ConnectionType.Am, SessionAction.EditOpen);
            _sessionDictionary2.Add(ConnectionType.SecureShell, SessionAction.EditOpen);
            _sessionDictionary2.Add(ConnectionType.Icd, SessionAction.EditOpen);
            _sessionDictionary2.Add(ConnectionType.Rdv, SessionAction.EditOpen);
            _sessionDictionary2.Add(ConnectionType.WebBrowser, SessionAction.EditOpen);
            _sessionDictionary2.Add(ConnectionType.InternalTerminal, SessionAction.EditOpen);
            _sessionDictionary2.Add(ConnectionType.ExternalTerminal, SessionAction.EditOpen);
            _sessionDictionary2.Add(ConnectionType.Custom, SessionAction.EditOpen);
            _sessionDictionary2.Add(ConnectionType.LogMeIn, SessionAction.EditOpen);
            _sessionDictionary2.Add(ConnectionType.Rws, SessionAction.EditOpen);
            _sessionDictionary2.Add(ConnectionType.Spice, SessionAction.EditOpen);
            _sessionDictionary2.Add(ConnectionType.VmRc, SessionAction.EditOpen);
            _sessionDictionary2.Add(ConnectionType.Iremote, SessionAction.EditOpen);
            _sessionDictionary2.Add(ConnectionType.Telnet, SessionAction.EditOpen);
            _sessionDictionary2.Add(ConnectionType.Vmware, SessionAction.EditOpen);
            _sessionDictionary2.Add(ConnectionType.Parallels, SessionAction.EditOpen);
            _sessionDictionary2.Add(ConnectionType.Vnc, SessionAction.EditOpen);
            _sessionDictionary2.Add(ConnectionType.FtpStfp, SessionAction.EditOpen);
            _sessionDictionary2.Add(ConnectionType.AWS, SessionAction.EditOpen);
            _sessionDictionary2.Add(ConnectionType.Raw, SessionAction.Edit);
            _sessionDictionary2.Add(ConnectionType.OnelabIms, SessionAction.Edit);
            _sessionDictionary2.Add(ConnectionType.WebSite, SessionAction.EditOpen);
            _sessionDictionary2.Add(ConnectionType.SqlServer, SessionAction.Edit);
            _sessionDictionary2.Add(ConnectionType.AzureRemoteDesktop, SessionAction.Open);
            _sessionDictionary2.Add(ConnectionType.Echo, SessionAction.Open);
            _sessionDictionary2.Add(ConnectionType.MetaFrame, SessionAction.None);
            _sessionDictionary2.Add(ConnectionType.Request, SessionAction.None);
        }

        /// <summary>
        /// The first add-on subtype can be edited but not opened; the second allows both.
        /// </summary>
        static void CreateAddonSessionDictionary()
        {
            _addonSessionDictionary = new Dictionary<AddonConnectionType, SessionAction>();
            _addonSessionDictionary.Add(AddonConnectionType.Leecherspot, SessionAction.Edit);
            _addonSessionDictionary.Add(AddonConnectionType.Daldevel, SessionAction.EditOpen);
        }
#endregion DICTIONARY
    }
}
