using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IBaseConnectionTypeService<T, D> : IBaseConnectionTypeService where D : IConnectionTypeDescriptor
    {
        new D[] Descriptors { get; }

        D Find(T type, string subType);
    }
}
