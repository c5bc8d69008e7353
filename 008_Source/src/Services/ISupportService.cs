using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// Which entry types can be added and used on this platform.
    /// </summary>
    public interface ISupportService : IService
    {
        bool IsAddSupport(IConnectionTypeDescriptor descriptor);

        bool IsSubTypeSupported(string subType);

        bool IsSupported(IConnectionTypeDescriptor descriptor);
    }
}
