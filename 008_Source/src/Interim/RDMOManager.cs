namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The member of RDMOManager (Talrevel_software/COT_CDO/COT.Android/RDMOManager.cs) that the database data source calls:
    /// sending a database schema to support, which goes to the online service; here nothing is sent.
    /// </summary>
    public static class RDMOManager
    {
        public static bool SendSchemaMessage(string xml, string body = null, object window = null)
        {
            return false;
        }

        public static void ShowSaveResultError(Business.Entities.SaveResult result, string details)
        {
            switch (result)
            {
                case Business.Entities.SaveResult.Error:
                    Kernel.UIService.ShowErrorMessage(Properties.MsgResources.UnableToSaveEntry + System.Environment.NewLine + details);
                    break;
                case Business.Entities.SaveResult.AccessDenied:
                    Kernel.UIService.ShowWarningMessage(Properties.MsgResources.UnableToSaveAccessDenied);
                    break;
            }
        }
    }
}
