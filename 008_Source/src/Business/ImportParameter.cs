namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// How an import treats duplicates and entries it may not add, and whether it saves what it imports.
    /// </summary>
    public class ImportParameter
    {
        public DuplicateAction DuplicationAction { get; set; } = DuplicateAction.Prompt;

        public MissingRightsAction MissingRightsAction { get; set; } = MissingRightsAction.Prompt;

        public bool AutomaticallySaveToDataSource { get; set; } = true;
    }
}
