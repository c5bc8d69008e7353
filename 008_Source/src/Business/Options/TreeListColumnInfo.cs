using System;

namespace Daldevel.RemoteDesktopManager.Business.Options
{
    /// <summary>
    /// A column of the entry tree list, kept in the options.
    /// </summary>
    [Serializable]
    public class TreeListColumnInfo
    {
    }
}
