namespace Daldevel.RemoteDesktopManager.RDMOProxy
{
    /// <summary>
    /// What the online client asks of the data source or manager it serves: the service address and a sign-in.
    /// </summary>
    public interface ICloudDataSource
    {
        string Server { get; }

        void Login();

        void Logoff(bool reset);
    }
}
