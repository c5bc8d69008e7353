/*
 * Provides connection images and image lists through IImageService by calling the static
 * ImageManager through the Manager alias. Default images come from a large family and a small
 * family of overloads, with one overload per connection-type parameter in each. The compiler picks
 * the matching manager overload from the static type of the first argument. Per-connection lookups
 * work by Connection, by int index or by connection id string. RunningImageIndex is the only
 * member not backed by the manager.
 */
using Business = Daldevel.RemoteDesktopManager.Business;
using Manager = Daldevel.RemoteDesktopManager.Managers;
using Core.Graphics;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class ImageService : IImageService
    {
        public ImageService()
        {
        }

        /// <summary>
        /// The list is read from ImageManager on each access, and large and small come from
        /// separate manager properties.
        /// </summary>
        public ImageList LargeImageList
        {
            get
            {
                return Manager.ImageManager.LargeImageList;
            }
        }

        /// <summary>
        /// Returns the constant 1 rather than a value from ImageManager, so it does not change when
        /// the image lists change.
        /// </summary>
        public int RunningImageIndex
        {
            get
            {
                return 1;
            }
        }

        public string ServiceName { get { return "ImageService"; } }

        public ImageList SmallImageList
        {
            get
            {
                return Manager.ImageManager.SmallImageList;
            }
        }

        /// <summary>
        /// The overloads below all follow this pattern: a type value and a subtype string go to the
        /// manager overload with the same parameter types. For example, passing a
        /// GroupConnectionType instead of a ConnectionType selects the GroupConnectionType overload
        /// at compile time.
        /// </summary>
        public IImage GetDefaultLargeImage(ConnectionType connectionType, string connectionSubType)
        {
            return Manager.ImageManager.GetDefaultLargeImage(connectionType, connectionSubType);
        }

        public IImage GetDefaultLargeImage(ContactConnectionType connectionType, string connectionSubType)
        {
            return Manager.ImageManager.GetDefaultLargeImage(connectionType, connectionSubType);
        }

        public IImage GetDefaultLargeImage(DataEntryConnectionType connectionType, string connectionSubType)
        {
            return Manager.ImageManager.GetDefaultLargeImage(connectionType, connectionSubType);
        }

        public IImage GetDefaultLargeImage(DocumentConnectionType connectionType, string connectionSubType)
        {
            return Manager.ImageManager.GetDefaultLargeImage(connectionType, connectionSubType);
        }

        public IImage GetDefaultLargeImage(GroupConnectionType connectionType, string connectionSubType)
        {
            return Manager.ImageManager.GetDefaultLargeImage(connectionType, connectionSubType);
        }

        public IImage GetDefaultLargeImage(CredentialResolverConnectionType connectionType, string connectionSubType)
        {
            return Manager.ImageManager.GetDefaultLargeImage(connectionType, connectionSubType);
        }

        public IImage GetDefaultLargeImage(SessionToolConnectionType connectionType, string connectionSubType)
        {
            return Manager.ImageManager.GetDefaultLargeImage(connectionType, connectionSubType);
        }

        /// <summary>
        /// VPNApplication is taken from the Business namespace, unlike the other type parameters,
        /// but it is dispatched to the manager in the same way.
        /// </summary>
        public IImage GetDefaultLargeImage(Business.VPNApplication connectionType, string connectionSubType)
        {
            return Manager.ImageManager.GetDefaultLargeImage(connectionType, connectionSubType);
        }

        public IImage GetDefaultSmallImage(ConnectionType connectionType, string connectionSubType)
        {
            return Manager.ImageManager.GetDefaultSmallImage(connectionType, connectionSubType);
        }

        public IImage GetDefaultSmallImage(ContactConnectionType connectionType, string connectionSubType)
        {
            return Manager.ImageManager.GetDefaultSmallImage(connectionType, connectionSubType);
        }

        public IImage GetDefaultSmallImage(DataEntryConnectionType connectionType, string connectionSubType)
        {
            return Manager.ImageManager.GetDefaultSmallImage(connectionType, connectionSubType);
        }

        public IImage GetDefaultSmallImage(DocumentConnectionType connectionType, string connectionSubType)
        {
            return Manager.ImageManager.GetDefaultSmallImage(connectionType, connectionSubType);
        }

        public IImage GetDefaultSmallImage(GroupConnectionType connectionType, string connectionSubType)
        {
            return Manager.ImageManager.GetDefaultSmallImage(connectionType, connectionSubType);
        }

        public IImage GetDefaultSmallImage(CredentialResolverConnectionType connectionType, string connectionSubType)
        {
            return Manager.ImageManager.GetDefaultSmallImage(connectionType, connectionSubType);
        }

        public IImage GetDefaultSmallImage(SessionToolConnectionType connectionType, string connectionSubType)
        {
            return Manager.ImageManager.GetDefaultSmallImage(connectionType, connectionSubType);
        }

        public IImage GetDefaultSmallImage(Business.VPNApplication connectionType, string connectionSubType)
        {
            return Manager.ImageManager.GetDefaultSmallImage(connectionType, connectionSubType);
        }

        /// <summary>
        /// The website, the fallback image and the timeout (2000 when omitted) are forwarded
        /// unchanged.
        /// </summary>
        public IImage GetFavicon(string website, IImage defaultImage, int timeout = 2000)
        {
            return Manager.ImageManager.GetFavicon(website, defaultImage, timeout);
        }

        /// <summary>
        /// The file name and defaultWidth are both handed to the manager as given.
        /// </summary>
        public IImage GetImage(string fileName, int defaultWidth)
        {
            return Manager.ImageManager.GetImage(fileName, defaultWidth);
        }

        /// <summary>
        /// This lookup uses a connection id string rather than a Connection object.
        /// </summary>
        public IImage GetImageByConnectionID(string connectionID)
        {
            return Manager.ImageManager.GetImageByConnectionID(connectionID);
        }

        public int GetImageIndex(Business.Connection connection, bool selected = false)
        {
            return Manager.ImageManager.GetImageIndex(connection);
        }

        public IImage GetLargeImage(Business.Connection connection)
        {
            return Manager.ImageManager.GetLargeImage(connection);
        }

        /// <summary>
        /// The index overloads take an int position in the image lists, while the Connection
        /// overloads leave it to the manager to resolve the image from the connection itself.
        /// </summary>
        public IImage GetLargeImage(int index)
        {
            return Manager.ImageManager.GetLargeImage(index);
        }

        public IImage GetSmallImage(Business.Connection connection)
        {
            return Manager.ImageManager.GetSmallImage(connection);
        }

        public IImage GetSmallImage(int index)
        {
            return Manager.ImageManager.GetSmallImage(index);
        }
    }
}
