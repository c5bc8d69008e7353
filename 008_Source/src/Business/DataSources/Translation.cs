namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The text of a message key, from the message resources (the key itself when it has none).
    /// </summary>
    public static class Translation
    {
        public static string Value(string key)
        {
            return Properties.MsgResources.ResourceManager.GetString(key, Properties.MsgResources.Culture) ?? key;
        }
    }
}
