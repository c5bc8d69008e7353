namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes one type of entry: its type value (an entry-type enum member) and sub-type.
    /// </summary>
    public interface IConnectionTypeDescriptor
    {
        object TypeValue { get; }

        string SubType { get; }

        string[] ConnectionSubTypeValues { get; }

        bool IsOfType(object type, string subType);

        string TypeID { get; }

        bool IsSupported { get; }

        InstallationPathInfo[] InstallationPathInfos { get; }

        Core.Graphics.IImage DefaultLargeImage { get; }

        Core.Graphics.IImage DefaultSmallImage { get; }

        Core.Graphics.IImage GetLargeImage(string connectionSubType);

        Core.Graphics.IImage GetSmallImage(string connectionSubType);
    }
}
