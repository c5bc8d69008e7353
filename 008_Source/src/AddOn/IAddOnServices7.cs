namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// What the application offers its add-ons (messages, logs, settings, installation paths, new entries).
    /// </summary>
    public interface IAddOnServices7
    {
        string ApplicationVersion { get; }

        string GetInstallationPath(string applicationName);

        string GetGlobalAddOnSettings(System.Guid addOnID);

        bool SaveGlobalAddOnSettings(System.Guid addOnID, string data);

        string Encrypt(string value, string addOnID);

        string Decrypt(string encryptedValue, string addOnID);
    }
}
