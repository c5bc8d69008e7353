using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class SaveAccountInfoEntity
    {
    }
}
