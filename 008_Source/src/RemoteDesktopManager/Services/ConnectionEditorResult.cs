/*
 * Carries one Edited flag back from a connection editor, and that flag starts false.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class ConnectionEditorResult : IConnectionEditorResult
    {
        public ConnectionEditorResult()
        {

        }

        public bool Edited
        {
            get;set;
        }

        
    }
}
