namespace Daldevel.RemoteDesktopManager.Localizations
{
    /// <summary>
    /// A control whose text has no translation: its name and the text it shows by default.
    /// </summary>
    public class TranslationErrorItem
    {
        public TranslationErrorItem(string controlName, string defaultText)
        {
            ControlName = controlName;
            DefaultText = defaultText;
        }

        public string ControlName { get; set; }

        public string DefaultText { get; private set; }
    }
}
