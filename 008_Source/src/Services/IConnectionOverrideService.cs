using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The overrides of entry settings kept for the user (in the data source) and for this machine.
    /// </summary>
    public interface IConnectionOverrideService : IService
    {
        bool ConnectionLocalOverrideEnabled { get; }

        bool ConnectionUserOverrideEnabled { get; }

        string ConnectionUserOverridesSaverString { get; set; }

        void AddConnectionOverride(Connection connection, BaseConnectionOverride connectionOverride, OverrideMode overrideMode);

        void ApplyOverride(Connection connection, OverrideMode mode, bool applyCredentials = true);

        void EditConnectionOverride(Connection currentConnection, OverrideMode overrideMode);

        BaseConnectionOverride GetConnectionOverride(Connection connection, OverrideMode mode);

        ConnectionSettingOverrideMode GetOverrideMode(Connection connection);

        bool HasCredentialsOverride(Connection connection, OverrideMode mode = OverrideMode.Combine);

        bool HasOverride(Connection connection, OverrideMode mode = OverrideMode.Combine);
    }
}
