namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What an import does with an entry the user may not add to its folder: ask, or skip it without asking.
    /// </summary>
    public enum MissingRightsAction
    {
        Prompt,
        ImportWithoutError
    }
}
