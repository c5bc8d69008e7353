using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class SortableBindingList<T> : BindingList<T>
    {
    }
}
