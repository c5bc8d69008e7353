using Core.Graphics;
using Business = Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IImageService : IService
    {
        ImageList LargeImageList { get; }

        int RunningImageIndex { get; }

        ImageList SmallImageList { get; }

        IImage GetDefaultLargeImage(ConnectionType connectionType, string connectionSubType);

        IImage GetDefaultLargeImage(ContactConnectionType connectionType, string connectionSubType);

        IImage GetDefaultLargeImage(DataEntryConnectionType connectionType, string connectionSubType);

        IImage GetDefaultLargeImage(DocumentConnectionType connectionType, string connectionSubType);

        IImage GetDefaultLargeImage(GroupConnectionType connectionType, string connectionSubType);

        IImage GetDefaultLargeImage(CredentialResolverConnectionType connectionType, string connectionSubType);

        IImage GetDefaultLargeImage(SessionToolConnectionType connectionType, string connectionSubType);

        IImage GetDefaultLargeImage(Business.VPNApplication connectionType, string connectionSubType);

        IImage GetDefaultSmallImage(ConnectionType connectionType, string connectionSubType);

        IImage GetDefaultSmallImage(ContactConnectionType connectionType, string connectionSubType);

        IImage GetDefaultSmallImage(DataEntryConnectionType connectionType, string connectionSubType);

        IImage GetDefaultSmallImage(DocumentConnectionType connectionType, string connectionSubType);

        IImage GetDefaultSmallImage(GroupConnectionType connectionType, string connectionSubType);

        IImage GetDefaultSmallImage(CredentialResolverConnectionType connectionType, string connectionSubType);

        IImage GetDefaultSmallImage(SessionToolConnectionType connectionType, string connectionSubType);

        IImage GetDefaultSmallImage(Business.VPNApplication connectionType, string connectionSubType);

        IImage GetFavicon(string website, IImage defaultImage, int timeout = 2000);

        IImage GetImage(string fileName, int defaultWidth);

        IImage GetImageByConnectionID(string connectionID);

        int GetImageIndex(Business.Connection connection, bool selected = false);

        IImage GetLargeImage(Business.Connection connection);

        IImage GetLargeImage(int index);

        IImage GetSmallImage(Business.Connection connection);

        IImage GetSmallImage(int index);
    }
}
