using Daldevel.RemoteDesktopManager.Business.Options;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The members of OptionManager (RemoteDesktopManager/Android/Managers/OptionManager.cs) that the entry manager calls: the options in memory.
    /// </summary>
    public static class OptionManager
    {
        public enum IsDevelopmentComputerOverrideValue
        {
            None,
            True,
            False
        }

        private static Option options;

        public static Option Options
        {
            get { return options ?? (options = new Option()); }
            set { options = value; }
        }

        public static OptionExtension OptionExtension { get; } = new OptionExtension();

        public static void SaveOptions(bool forceSave = false)
        {
        }

        public static void SaveOptionExtension()
        {
        }

        public static IsDevelopmentComputerOverrideValue IsDevelopmentComputerOverride
        {
            get { return IsDevelopmentComputerOverrideValue.None; }
        }

        /// <summary>
        /// The options are kept in memory here; loading them applies their language.
        /// </summary>
        public static void LoadOptions()
        {
            LocalizationManager.CurrentLanguage = Options.CurrentLanguage;
        }
    }
}
