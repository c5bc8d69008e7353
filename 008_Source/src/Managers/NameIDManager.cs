namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The name id of an entry kind: the key of its display name, made of the kind's family, type and sub-type.
    /// </summary>
    public static class NameIDManager
    {
        public static string GetNameID(CredentialResolverConnectionType connectionType, string connectionSubType)
        {
            return "Credential_NameID" + connectionType + connectionSubType;
        }

        public static string GetNameID(GroupConnectionType connectionType, string connectionSubType)
        {
            return "Group_NameID" + connectionType + connectionSubType;
        }

        public static string GetNameID(DataEntryConnectionType connectionType, string connectionSubType)
        {
            return "DataEntry_NameID" + connectionType + connectionSubType;
        }

        public static string GetNameID(ConnectionType connectionType, string connectionSubType)
        {
            return "Connection_NameID" + connectionType + connectionSubType;
        }

        public static string GetNameID(DocumentConnectionType connectionType, string connectionSubType)
        {
            return "Document_NameID" + connectionType + connectionSubType;
        }

        public static string GetNameID(SyncConnectionType connectionType, string connectionSubType)
        {
            return "Sync_NameID" + connectionType + connectionSubType;
        }
    }
}
