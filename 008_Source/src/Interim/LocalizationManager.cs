namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The members of LocalizationManager (LocalizationManager.Android.cs) that the built managers call. No translation
    /// source is loaded here, so an enum value's text is its name, as the full manager falls back to.
    /// </summary>
    public static class LocalizationManager
    {
        public static string GetEnumText<T>(T enumValue)
        {
            return enumValue.ToString();
        }
    }
}
