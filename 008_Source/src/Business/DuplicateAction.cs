namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What an import does with an entry whose ID the data source already holds.
    /// </summary>
    public enum DuplicateAction
    {
        Prompt,
        Skip,
        SkipAll,
        Overwrite,
        OverwriteAll,
        Duplicate,
        DuplicateAll,
        Cancel
    }
}
