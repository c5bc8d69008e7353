namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>The kinds of activity-log entries.</summary>
    public enum ConnectionLogMessage
    {
        Connection,
        ConnectionOpened,
        Opened = ConnectionOpened,
        OpenConnection,
        Disconnection,
        ConnectionDeleted,
        VPNOpened,
        VPNClosed,
        MacroScriptToolExecution,
        ScriptToolExecution = MacroScriptToolExecution,
        LaunchMacroScriptTool,
        ExecuteMacroOrTool,
        LogUserAdded,
        LogUserEdited,
        LogUserDeleted,
        LogRoleAdded,
        LogRoleEdited,
        LogRoleDeleted,
        LogGroupAdded,
        LogGroupEdited,
        LogGroupDeleted,
        LogRepositoryAdded,
        LogRepositoryEdited,
        LogRepositoryDeleted
    }
}
