namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The names of the template files.
    /// </summary>
    public static partial class TemplateManager
    {
        private const string Sep = "_";

        private const string Cltx = ".rdm";

        private const string Cmtp = "MyPersonalCredentials.rdm";

        private const string Cytm = "MyPersonalPrivateKey.rdm";
    }
}
