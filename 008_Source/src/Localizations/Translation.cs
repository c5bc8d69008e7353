namespace Daldevel.RemoteDesktopManager.Localizations
{
    /// <summary>
    /// The translation source of the application.
    /// </summary>
    public static class Translation
    {
        public static LocalizationSource Value => LocalizationSource.Default ?? Managers.LocalizationManager.Source;
    }
}
