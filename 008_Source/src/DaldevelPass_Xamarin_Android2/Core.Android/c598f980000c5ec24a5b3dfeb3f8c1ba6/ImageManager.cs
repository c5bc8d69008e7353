/*
 * Resolves icons for connections, credentials, documents, groups, data entries, contacts and VPN
 * entries, either as direct images or as integer indexes into a shared icon cache.
 * LoadConnectionImages rebuilds that cache and assigns each image an index under an upper-cased
 * string key. The key combines a type prefix, the type name and an optional "\subtype", or uses a
 * connection's ImageMD5. The GetImageIndex overloads build the same keys to find an index, and
 * GetSmallImage(int) and GetLargeImage(int) turn an index back into an image. The GetDefault*Image
 * overloads instead ask a type-descriptor service for an image and fall back to a bundled resource
 * when no descriptor matches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml.XPath;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using global::Services.Android.Managers;

namespace Daldevel.RemoteDesktopManager.Managers
{
	public static class ImageManager
	{
		/// <summary>
		/// These four indexes hold only after LoadConnectionImages has run, because its first four
		/// Add calls register "Group", "ConnectedState", "Session_AddOn" and "GroupRoot" in that
		/// order at positions 0 to 3.
		/// </summary>
		public const int GROUP_IMAGE_INDEX = 0;
		public const int RUNNING_IMAGE_INDEX = 1;
		/// <summary>
		/// Every lookup that misses returns this index, so an unknown key shows the entry added
		/// under "Session_AddOn" rather than failing.
		/// </summary>
		public const int NOT_FOUND_IMAGE_INDEX = 2;
		public const int GROUP_ROOT_IMAGE_INDEX = 3;
		private const string GROUP = "_Group";
		private const string GROUP_ROOT = "_GroupRoot";
		private const string RUNNING = "_Running";
		private const string NOT_FOUND = "_NotFound";

		private const string DATAENTRY = "DataEntry_";
		private const string GROUP_IMAGE = "Group_";
		private const string CREDENTIALRESOLVER = "CredentialResolver_";
		private const string SESSIONTOOL = "SessionTool_";
		private const string APPLICATIONTOOL = "ApplicationTool_";
		private const string DOCUMENT_IMAGE = "Doc_";

		/// <summary>
		/// Maps an upper-cased image key to a position in both sm_smallImageCache and
		/// sm_largeImageCache. Add and AddIfNotExist append to both lists together, so one index is
		/// valid in either list.
		/// </summary>
		private static readonly Dictionary<string, int> sm_imageCache = new Dictionary<string, int>();

		/// <summary>
		/// Positional store behind GetLargeImage(int) and GetSmallImage(int). LoadConnectionImages
		/// copies these lists into the ImageLists in order, so list positions equal cache indexes.
		/// </summary>
		private static readonly List<IImage> sm_largeImageCache = new List<IImage>();
		private static readonly List<IImage> sm_smallImageCache = new List<IImage>();

		private static readonly IBaseConnectionTypeService<ConnectionType, ConnectionTypeDescriptor> sm_connectionTypeManager;
		private static readonly IBaseConnectionTypeService<ContactConnectionType, ContactTypeDescriptor> sm_ContactTypeService;
		private static readonly IBaseConnectionTypeService<DataEntryConnectionType, DataEntryConnectionTypeDescriptor> sm_dataEntryTypeManager;
		/// <summary>
		/// Keyed by the full favicon URL. It also stores the fallback image after a failed fetch,
		/// so a failing site is contacted only once per process.
		/// </summary>
		private static readonly Dictionary<string, IImage> sm_favIconCache;
		private static readonly IBaseConnectionTypeService<GroupConnectionType, GroupConnectionTypeDescriptor> sm_groupTypeManager;

		/// <summary>
		/// Set once in the static constructor. The ConnectionType.Group overloads return these
		/// shared instances instead of creating a new image on each call.
		/// </summary>
		private static IImage sm_groupLarge;
		private static IImage sm_groupSmall;
		/// <summary>
		/// Bound image lists whose Images collections mirror the two cache lists. Only Clear,
		/// LoadConnectionImages and AddIfNotExist change their contents.
		/// </summary>
		private static ImageList sm_largeImageList;
		private static ImageList sm_smallImageList;

		/// <summary>
		/// Resolves the four descriptor services from the service container and loads the group
		/// images once. It leaves the index cache empty, so index lookups miss until
		/// LoadConnectionImages runs.
		/// </summary>
		static ImageManager()
		{
			sm_connectionTypeManager = RemoteDesktopManager.ServiceContainer.Resolve<IBaseConnectionTypeService<ConnectionType, ConnectionTypeDescriptor>>();
			sm_ContactTypeService = RemoteDesktopManager.ServiceContainer.Resolve<IBaseConnectionTypeService<ContactConnectionType, ContactTypeDescriptor>>();
			sm_dataEntryTypeManager = RemoteDesktopManager.ServiceContainer.Resolve<IBaseConnectionTypeService<DataEntryConnectionType, DataEntryConnectionTypeDescriptor>>();
			sm_favIconCache = new Dictionary<string, IImage>();
			
			sm_groupTypeManager = RemoteDesktopManager.ServiceContainer.Resolve<IBaseConnectionTypeService<GroupConnectionType, GroupConnectionTypeDescriptor>>();

			GroupSmall = Image.ImageNamed(Properties.Resources.GroupSmall);
			GroupLarge = Image.ImageNamed(Properties.Resources.GroupLarge);
			
            LargeImageList = new ImageList();
			SmallImageList = new ImageList();
		}

		public static IImage Application48x48
		{
			get { return ApplicationManager.Descriptor.Application48x48; }
		}

		public static IImage ApplicationLarge
		{
			get { return ApplicationManager.Descriptor.ApplicationLarge; }
		}

		public static IImage ApplicationSmall
		{
			get { return ApplicationManager.Descriptor.ApplicationSmall; }
		}

		public static IImage GroupLarge
		{
			get { return sm_groupLarge; }
			private set { sm_groupLarge = value; }
		}

		public static IImage GroupSmall
		{
			get { return sm_groupSmall; }
			private set { sm_groupSmall = value; }
		}

		public static IImage Header
		{
			get { return ApplicationManager.Descriptor.Header; }
		}

		public static ImageList LargeImageList
		{
			get { return sm_largeImageList; }
			private set { sm_largeImageList = value; }
		}

		public static ImageList SmallImageList
		{
			get { return sm_smallImageList; }
			private set { sm_smallImageList = value; }
		}

		/// <summary>
		/// Add-on icons are registered only under the plain ConnectionType key "AddOn\subtype". For
		/// example, subtype "Foo" gives "AddOn\Foo", which is looked up as "ADDON\FOO". A null or
		/// empty subtype skips the lookup and returns NOT_FOUND_IMAGE_INDEX.
		/// </summary>
		public static int GetAddOnImageIndex(string connectionSubType)
		{
			if (String.IsNullOrEmpty(connectionSubType))
			    return NOT_FOUND_IMAGE_INDEX;

            string strKey = ConnectionType.AddOn.ToString() + "\\" + connectionSubType;
			strKey = strKey.ToUpper();
			if (sm_imageCache.ContainsKey(strKey))
			    return sm_imageCache[strKey];

        	return NOT_FOUND_IMAGE_INDEX;
		}

		/// <summary>
		/// Each GetDefault*Image overload follows the same pattern: it asks its descriptor service
		/// for the type and subtype pair, and if no descriptor matches, it returns a bundled
		/// resource image for that family.
		/// </summary>
		public static IImage GetDefaultLargeImage(DataEntryConnectionType connectionType, string connectionSubType)
		{
            DataEntryConnectionTypeDescriptor descriptor = sm_dataEntryTypeManager.Find(connectionType, connectionSubType);
			if (descriptor == null)
				return Image.ImageNamed(Properties.Resources.DataEntryAccountLarge);

			return descriptor.GetLargeImage(connectionSubType);
		}

		/// <summary>
		/// Group is answered first from the cached GroupLarge. AddOn and TemplateGroup each get
		/// their own fallback resource, and every other unmatched type gets the generic session
		/// image.
		/// </summary>
		public static IImage GetDefaultLargeImage(ConnectionType connectionType, string connectionSubType)
		{
			if (connectionType == ConnectionType.Group)
				return GroupLarge;

            ConnectionTypeDescriptor descriptor = sm_connectionTypeManager.Find(connectionType, connectionSubType);
			if (descriptor == null)
			{
				if (connectionType == ConnectionType.AddOn)
					return Image.ImageNamed(Properties.Resources.SessionAddOnLarge);
				if (connectionType == ConnectionType.TemplateGroup)
					return Image.ImageNamed(Properties.Resources.TemplateGroupLarge);
				return Image.ImageNamed(Properties.Resources.SessionLarge);
			}
			return descriptor.GetLargeImage(connectionSubType);
		}

		public static IImage GetDefaultLargeImage(SessionToolConnectionType connectionType, string connectionSubType)
		{
			SessionToolConnectionTypeDescriptor descriptor = SessionToolTypeManager.Find(connectionType, connectionSubType);
			if (descriptor == null)
				return Image.ImageNamed(Properties.Resources.SessionToolLarge);

			return descriptor.GetLargeImage(connectionSubType);
		}

		public static IImage GetDefaultLargeImage(DocumentConnectionType connectionType, string connectionSubType)
		{
			DocumentTypeDescriptor descriptor = DocumentTypeManager.Find(connectionType, connectionSubType);
			if (descriptor == null)
				return Image.ImageNamed(Properties.Resources.DocumentDefaultLarge);

			return descriptor.GetLargeImage(connectionSubType);
		}

		/// <summary>
		/// Any caller that routes an ApplicationTool connection here gets a
		/// PlatformNotSupportedException. GetLargeImage(Connection) does this for ApplicationTool
		/// connections that have no custom image.
		/// </summary>
		public static IImage GetDefaultLargeImage(ApplicationToolConnectionType connectionType, string connectionSubType)
		{
            throw new PlatformNotSupportedException();
		}

		/// <summary>
		/// A data entry gets a type-specific image only when it has exactly one connection type.
		/// Zero or several types both fall back to the generic account image. The descriptor's
		/// DefaultLargeImage is used rather than a per-subtype image.
		/// </summary>
		public static IImage GetDefaultLargeImage(DataEntryConnection dataEntryConnection)
		{
			if (dataEntryConnection == null || dataEntryConnection.ConnectionTypes.Count == 0 || dataEntryConnection.ConnectionTypes.Count > 1)
				return Image.ImageNamed(Properties.Resources.DataEntryAccountLarge);

            DataEntryConnectionTypeDescriptor descriptor = sm_dataEntryTypeManager.Find(dataEntryConnection.ConnectionTypes[0].DataEntryConnectionType, dataEntryConnection.ConnectionTypes[0].SubConnectionType);
			if (descriptor == null)
				return Image.ImageNamed(Properties.Resources.DataEntryAccountLarge);

			return descriptor.DefaultLargeImage;
		}

		public static IImage GetDefaultLargeImage(ContactConnectionType connectionType, string connectionSubType)
		{
            ContactTypeDescriptor descriptor = sm_ContactTypeService.Find(connectionType, connectionSubType);
			if (descriptor == null)
				return Image.ImageNamed(Properties.Resources.ContactDefaultLarge);

			return descriptor.GetLargeImage(connectionSubType);
		}

		public static IImage GetDefaultLargeImage(CredentialResolverConnectionType connectionType, string connectionSubType)
		{
            CredentialResolverConnectionTypeDescriptor descriptor = CredentialTypeManager.Find(connectionType, connectionSubType);
			if (descriptor == null)
				return Image.ImageNamed(Properties.Resources.CredentialDefaultLarge);

			return descriptor.GetLargeImage(connectionSubType);
		}

		public static IImage GetDefaultLargeImage(GroupConnectionType connectionType, string connectionSubType)
		{
            GroupConnectionTypeDescriptor descriptor = sm_groupTypeManager.Find(connectionType, connectionSubType);
			if (descriptor == null)
				return Image.ImageNamed(Properties.Resources.GroupLarge);

			return descriptor.GetLargeImage(connectionSubType);
		}

		/// <summary>
		/// VPN descriptors expose fixed LargeImage and SmallImage properties, so the subtype only
		/// helps select the descriptor and does not choose a per-subtype image.
		/// </summary>
		public static IImage GetDefaultLargeImage(VPNApplication connectionType, string connectionSubType)
		{
		    var descriptor = Kernel.VPNService.Find(connectionType, connectionSubType);
            
            if (descriptor == null)
                return Image.ImageNamed(Properties.Resources.VPNCustomLarge);

            return descriptor.LargeImage;
		}

		public static IImage GetDefaultSmallImage(VPNApplication connectionType, string connectionSubType)
		{
		    var descriptor = Kernel.VPNService.Find(connectionType, connectionSubType);

		    if (descriptor == null)
		        return Image.ImageNamed(Properties.Resources.VPNCustomSmall);

		    return descriptor.SmallImage;
		}

		public static IImage GetDefaultSmallImage(ContactConnectionType connectionType, string connectionSubType)
		{
            ContactTypeDescriptor descriptor = sm_ContactTypeService.Find(connectionType, connectionSubType);
			if (descriptor == null)
				return Image.ImageNamed(Properties.Resources.ContactDefaultSmall);

			return descriptor.GetSmallImage(connectionSubType);
		}
	    
		public static IImage GetDefaultSmallImage(GroupConnectionType connectionType, string connectionSubType)
		{
            GroupConnectionTypeDescriptor descriptor = sm_groupTypeManager.Find(connectionType, connectionSubType);
			if (descriptor == null)
				return Image.ImageNamed(Properties.Resources.GroupSmall);

			return descriptor.GetSmallImage(connectionSubType);
		}

		public static IImage GetDefaultSmallImage(DataEntryConnectionType connectionType, string connectionSubType)
		{
			DataEntryConnectionTypeDescriptor descriptor = sm_dataEntryTypeManager.Find(connectionType, connectionSubType);
			if (descriptor == null)
				return Image.ImageNamed(Properties.Resources.DataEntryAccountSmall);

			return descriptor.GetSmallImage(connectionSubType);
		}

		/// <summary>
		/// Same single-type rule as the large DataEntryConnection overload: zero or several
		/// connection types return the generic small account image.
		/// </summary>
		public static IImage GetDefaultSmallImage(DataEntryConnection dataEntryConnection)
		{
            if (dataEntryConnection == null || dataEntryConnection.ConnectionTypes.Count == 0 || dataEntryConnection.ConnectionTypes.Count > 1)
				return Image.ImageNamed(Properties.Resources.DataEntryAccountSmall);

			var descriptor = sm_dataEntryTypeManager.Find(dataEntryConnection.ConnectionTypes[0].DataEntryConnectionType, dataEntryConnection.ConnectionTypes[0].SubConnectionType);
			if (descriptor == null)
				return Image.ImageNamed(Properties.Resources.DataEntryAccountSmall);

			return descriptor.DefaultSmallImage;
		}

		/// <summary>
		/// The AddOn fallback is checked before the general null-descriptor branch, so an unmatched
		/// AddOn gets the add-on image rather than the session image.
		/// </summary>
		public static IImage GetDefaultSmallImage(ConnectionType connectionType, string connectionSubType)
		{
			if (connectionType == ConnectionType.Group)
				return GroupSmall;

            ConnectionTypeDescriptor descriptor = sm_connectionTypeManager.Find(connectionType, connectionSubType);
			if (descriptor == null && connectionType == ConnectionType.AddOn)
				return Image.ImageNamed(Properties.Resources.SessionAddOnSmall);

			if (descriptor == null)
			{
				if (connectionType == ConnectionType.TemplateGroup)
					return Image.ImageNamed(Properties.Resources.TemplateGroupSmall);
				return Image.ImageNamed(Properties.Resources.SessionSmall);
			}
			return descriptor.GetSmallImage(connectionSubType);
		}

		public static IImage GetDefaultSmallImage(SessionToolConnectionType connectionType, string connectionSubType)
		{
			SessionToolConnectionTypeDescriptor descriptor = SessionToolTypeManager.Find(connectionType, connectionSubType);
			if (descriptor == null)
				return Image.ImageNamed(Properties.Resources.SessionToolSmall);

			return descriptor.GetSmallImage(connectionSubType);
		}

		public static IImage GetDefaultSmallImage(DocumentConnectionType connectionType, string connectionSubType)
		{
			DocumentTypeDescriptor descriptor = DocumentTypeManager.Find(connectionType, connectionSubType);
			if (descriptor == null)
				return Image.ImageNamed(Properties.Resources.DocumentDefaultSmall);

			return descriptor.GetSmallImage(connectionSubType);
		}

		public static IImage GetDefaultSmallImage(ApplicationToolConnectionType connectionType, string connectionSubType)
		{
			throw new PlatformNotSupportedException();
		}

		public static IImage GetDefaultSmallImage(CredentialResolverConnectionType connectionType, string connectionSubType)
		{
            CredentialResolverConnectionTypeDescriptor descriptor = CredentialTypeManager.Find(connectionType, connectionSubType);
			if (descriptor == null)
				return Image.ImageNamed(Properties.Resources.CredentialDefaultSmall);

			return descriptor.GetSmallImage(connectionSubType);
		}

		/// <summary>
		/// This literal check catches only the bare scheme prefix. Any other malformed address
		/// throws inside the try block and returns defaultImage through the catch.
		/// </summary>
		public static IImage GetFavicon(String website, IImage defaultImage, int timeout = 2000)
		{
			string faviconWebsite = String.Empty;
			if (website == "http://")
				return defaultImage;

			try
			{
				// Replacing Path keeps the scheme, host and port of the site and points at
				// "favicon.ico" on it. The resulting string is the cache key, and it is checked
				// before any network request is made.
				UriBuilder builder = new UriBuilder(website);
				builder.Path = "favicon.ico";
				Uri iconUri = builder.Uri;
				faviconWebsite = iconUri.ToString();

				IImage favIcon = null;
				if (sm_favIconCache.TryGetValue(faviconWebsite, out favIcon))
					return favIcon;

				WebRequest request = WebRequest.Create(faviconWebsite);
                // WebRequest.Timeout is in milliseconds, so the default of 2000 waits up to two
                // seconds for a response.
                request.Timeout = timeout;
                using (Stream stream = request.GetResponse().GetResponseStream())
				{
					if (stream == null)
					{
						// A missing response stream is cached as defaultImage so later calls
						// return at once without a request.
						sm_favIconCache.Add(faviconWebsite, defaultImage);
						return defaultImage;
					}

					favIcon = BitmapWrapperUtils.FromStream(stream);
					sm_favIconCache.Add(faviconWebsite, favIcon);

					return favIcon;
				}
			}
			catch (Exception ex)
			{
                LogManager.LogDebug(ex);

				// faviconWebsite is still empty when the URI could not be built, so in that case
				// nothing is cached and the next call tries again.
				if (!String.IsNullOrEmpty(faviconWebsite))
					sm_favIconCache.Add(faviconWebsite, defaultImage);
				return defaultImage;
			}
		}
        
		/// <summary>
		/// Returns null for a missing file or an unsupported extension, exactly as GetImageInternal
		/// does.
		/// </summary>
		public static IImage GetImage(string fileName, int defaultWidth)
		{
			IImage image = GetImageInternal(fileName, defaultWidth);
			if (image != null)
			    return image;
			
			return null;
		}

		/// <summary>
		/// An ID that matches no connection gets the generic small session image instead of null.
		/// </summary>
		public static IImage GetImageByConnectionID(string connectionID)
		{
			Connection connection = ConnectionManager.FindConnection(connectionID);
            if (connection != null)
                return GetSmallImage(connection);
			return Image.ImageNamed(Properties.Resources.SessionSmall);
		}

		/// <summary>
		/// Returns -1 for null. A connection with an embedded image uses its ImageMD5 as the key,
		/// which matches how LoadConnectionImages registered it. When custom images are disabled,
		/// the plain "AddOn" key is used instead. Every other connection builds a key from its
		/// type-specific details. Contact and any other type without a case fall to the generic
		/// ConnectionType key.
		/// </summary>
		public static int GetImageIndex(Connection connection)
		{
			if (connection == null)
				return -1;
			
			if (connection.HasImage)
			{
                if (OptionManager.Options.DisableCustomImages)
                    return GetImageIndex(ConnectionType.AddOn, null);

                return GetImageIndexByMD5(connection.ImageMD5);
			}

			switch (connection.ConnectionType)
			{
				case ConnectionType.Group:
					return GetImageIndex(connection.GroupDetails.GroupType, connection.GroupDetails.ConnectionSubType);
				case ConnectionType.Tools:
					return GetImageIndex(connection.Tools.ConnectionType, connection.Tools.ConnectionSubType);
				case ConnectionType.ApplicationTool:
					return GetImageIndex(connection.Tools.ApplicationToolConnectionType, connection.Tools.ConnectionSubType);
				case ConnectionType.DataEntry:
					return GetImageIndex(connection.DataEntry.CommonConnectionType(), connection.DataEntry.CommonConnectionSubType());
				case ConnectionType.Credential:
					return GetImageIndex(connection.Credentials.CredentialType, connection.ConnectionSubType);
				case ConnectionType.Document:
					return GetImageIndex(connection.Document.DocumentType, connection.ConnectionSubType);
                case ConnectionType.AddOn:
                    return GetAddOnImageIndex(connection.ConnectionSubType);
				default:
					return GetImageIndex(connection.ConnectionType, connection.ConnectionSubType);
			}
		}

		/// <summary>
		/// The key is prefix + enum name + optional "\subtype". For example, SESSIONTOOL with
		/// subtype "X" gives "SessionTool_&lt;type&gt;\X". It must match the imageName built for
		/// the same family in LoadConnectionImages and AddSubConnectionImages, or the lookup
		/// misses.
		/// </summary>
		public static int GetImageIndex(SessionToolConnectionType connectionType, string connectionSubType)
		{
			string strKey = SESSIONTOOL + connectionType;
			if (!String.IsNullOrEmpty(connectionSubType))
				strKey += "\\" + connectionSubType;

			return GetImageIndexByMD5(strKey);
		}

		public static int GetImageIndex(ApplicationToolConnectionType connectionType, string connectionSubType)
		{
			string strKey = APPLICATIONTOOL + connectionType;
			if (!String.IsNullOrEmpty(connectionSubType))
				strKey += "\\" + connectionSubType;

			return GetImageIndexByMD5(strKey);
		}

		/// <summary>
		/// On a miss for the specific credential key, this retries with the generic "Credential"
		/// key. If that key is absent too, the result is still NOT_FOUND_IMAGE_INDEX.
		/// </summary>
		public static int GetImageIndex(CredentialResolverConnectionType connectionType, string connectionSubType)
		{
			string strKey = CREDENTIALRESOLVER + connectionType;
			if (!String.IsNullOrEmpty(connectionSubType))
				strKey += "\\" + connectionSubType;

			int imageIndex = GetImageIndexByMD5(strKey);
			if (imageIndex == NOT_FOUND_IMAGE_INDEX)
				return GetImageIndexByMD5(ConnectionType.Credential.ToString());

			return imageIndex;
		}

		/// <summary>
		/// Same two-step lookup as credentials: the specific "Doc_" key is tried first, then the
		/// generic "Document" key.
		/// </summary>
		public static int GetImageIndex(DocumentConnectionType connectionType, string connectionSubType)
		{
			string strKey = DOCUMENT_IMAGE + connectionType;
			if (!String.IsNullOrEmpty(connectionSubType))
				strKey += "\\" + connectionSubType;

			int imageIndex = GetImageIndexByMD5(strKey);
			if (imageIndex == NOT_FOUND_IMAGE_INDEX)
				return GetImageIndexByMD5(ConnectionType.Document.ToString());

			return imageIndex;
		}

		/// <summary>
		/// The specific "Group_" key is tried first, then the generic "Group" key. That generic key
		/// is registered first by LoadConnectionImages at GROUP_IMAGE_INDEX.
		/// </summary>
		public static int GetImageIndex(GroupConnectionType connectionType, string connectionSubType)
		{
			string strKey = GROUP_IMAGE + connectionType;
			if (!String.IsNullOrEmpty(connectionSubType))
				strKey += "\\" + connectionSubType;

			int imageIndex = GetImageIndexByMD5(strKey);
			if (imageIndex == NOT_FOUND_IMAGE_INDEX)
				return GetImageIndexByMD5(ConnectionType.Group.ToString());

			return imageIndex;
		}

		/// <summary>
		/// The specific "DataEntry_" key is tried first, then the generic "DataEntry" key.
		/// </summary>
		public static int GetImageIndex(DataEntryConnectionType connectionType, string connectionSubType)
		{
			string strKey = DATAENTRY + connectionType;
			if (!String.IsNullOrEmpty(connectionSubType))
				strKey += "\\" + connectionSubType;

			int imageIndex = GetImageIndexByMD5(strKey);
			if (imageIndex == NOT_FOUND_IMAGE_INDEX)
				return GetImageIndexByMD5(ConnectionType.DataEntry.ToString());

			return imageIndex;
		}

		/// <summary>
		/// No prefix is used here, because LoadConnectionImages registers plain ConnectionType
		/// descriptors under their bare enum name.
		/// </summary>
		public static int GetImageIndex(ConnectionType connectionType, string connectionSubType)
		{
			string strKey = connectionType.ToString();
			if (!String.IsNullOrEmpty(connectionSubType))
				strKey += "\\" + connectionSubType;

			return GetImageIndexByMD5(strKey);
		}

		/// <summary>
		/// Resolution order: a named custom image from CustomImageManager wins. A connection with
		/// no embedded bytes gets the default for its type. Otherwise the embedded bytes are
		/// decoded through the bitmap factory. A named image that fails to load falls through to
		/// the later steps instead of returning null.
		/// </summary>
		public static IImage GetLargeImage(Connection connection)
		{
			if (connection == null)
				return null;

			if (!String.IsNullOrEmpty(connection.ImageName))
			{
				IImage image = CustomImageManager.LoadCustomLargeImage(connection.ImageName);
				if (image != null)
					return image;
			}


			if (connection.Image == null || connection.Image.Length == 0)
			{
				switch (connection.ConnectionType)
				{
					case ConnectionType.Credential:
						return GetDefaultLargeImage(connection.Credentials.CredentialType, connection.Credentials.ConnectionSubType);
					case ConnectionType.Contact:
						return GetDefaultLargeImage(connection.MetaInformation.ContactType, connection.MetaInformation.ConnectionSubType);
					case ConnectionType.Tools:
						return GetDefaultLargeImage(connection.Tools.ConnectionType, connection.Tools.ConnectionSubType);
					case ConnectionType.Group:
						return GetDefaultLargeImage(connection.GroupDetails.GroupType, connection.GroupDetails.ConnectionSubType);
					case ConnectionType.DataEntry:
						return GetDefaultLargeImage(connection.DataEntry);
					case ConnectionType.ApplicationTool:
						return GetDefaultLargeImage(connection.Tools.ApplicationToolConnectionType, connection.ConnectionSubType);
					case ConnectionType.Document:
						return GetDefaultLargeImage(connection.Document.DocumentType, connection.ConnectionSubType);
					default:
						return GetDefaultLargeImage(connection.ConnectionType, connection.ConnectionSubType);
				}
			}

			// A new MemoryStream wraps the stored byte array on each call, so decoding does not
			// touch the connection's data.
			var factory = ServiceContainer.Resolve<IBitmapWrapperFactory>();
			var image2 = factory.Create(new MemoryStream(connection.Image));
            if (image2.Width > 32 || image2.Height > 32)
				return factory.Create(new MemoryStream(connection.Image));
		    return image2;
	    }

		/// <summary>
		/// Indexes come from the GetImageIndex overloads. A negative index, such as -1 for a null
		/// connection, or any index at or past the cache size returns null instead of throwing.
		/// </summary>
		public static IImage GetLargeImage(int index)
		{
			if (index < 0 || sm_largeImageCache.Count <= index)
				return null;

			return sm_largeImageCache[index];
		}

		public static IImage GetSmallImage(int index)
		{
			if (index < 0 || sm_smallImageCache.Count <= index)
				return null;

			return sm_smallImageCache[index];
		}

		/// <summary>
		/// Same resolution order as GetLargeImage(Connection), using the small custom image and the
		/// GetDefaultSmallImage overloads.
		/// </summary>
		public static IImage GetSmallImage(Connection connection)
		{
			if (connection == null)
				return null;

			if (!String.IsNullOrEmpty(connection.ImageName))
			{
				IImage image = CustomImageManager.LoadCustomSmallImage(connection.ImageName);
				if (image != null)
					return image;
			}

			if (connection.Image == null || connection.Image.Length == 0)
			{
				switch (connection.ConnectionType)
				{
					case ConnectionType.Credential:
						return GetDefaultSmallImage(connection.Credentials.CredentialType, connection.Credentials.ConnectionSubType);
					case ConnectionType.Contact:
						return GetDefaultSmallImage(connection.MetaInformation.ContactType, connection.MetaInformation.ConnectionSubType);
					case ConnectionType.Group:
						return GetDefaultSmallImage(connection.GroupDetails.GroupType, connection.GroupDetails.ConnectionSubType);
					case ConnectionType.Tools:
						return GetDefaultSmallImage(connection.Tools.ConnectionType, connection.Tools.ConnectionSubType);
					case ConnectionType.DataEntry:
						return GetDefaultSmallImage(connection.DataEntry);
					case ConnectionType.ApplicationTool:
						return GetDefaultSmallImage(connection.Tools.ApplicationToolConnectionType, connection.ConnectionSubType);
					case ConnectionType.Document:
						return GetDefaultSmallImage(connection.Document.DocumentType, connection.ConnectionSubType);
					default:
						return GetDefaultSmallImage(connection.ConnectionType, connection.ConnectionSubType);
				}
			}

			var factory = ServiceContainer.Resolve<IBitmapWrapperFactory>();
			var image2 = factory.Create(new MemoryStream(connection.Image));
            if (image2.Width != 16 || image2.Height != 16)
                return factory.Create(new MemoryStream(connection.Image));
		    
		    return image2;
	    }

		/// <summary>
		/// Looks up the image under id and returns its position in the same collection. A null
		/// collection or a missing image returns -1.
		/// </summary>
		public static int GetSmallImageIndex(ImageCollection imageList, int id)
		{
			if (imageList == null)
				return -1;

			IImage image = imageList[id];
			if (image == null)
				return -1;

			return imageList.IndexOf(image);
		}

		/// <summary>
		/// == on interface-typed operands compares references, so this is true only when a
		/// descriptor returns the very same image instance, not an equal copy.
		/// </summary>
		public static bool IsDefaultLargeImage(IImage image, string connectionSubType, IConnectionTypeDescriptor[] descriptors)
		{
			foreach (IConnectionTypeDescriptor descriptorItem in descriptors)
			{
				if (descriptorItem.GetLargeImage(connectionSubType) == image)
					return true;
			}

			return false;
		}

		/// <summary>
		/// The comparison is by name, with "_Large" appended when it is missing. For example, "Rdp"
		/// is compared as "Rdp_Large". The match is case-sensitive, and descriptors that return no
		/// image are skipped.
		/// </summary>
		public static bool IsDefaultLargeImageByName(string imageName, string connectionSubType, IConnectionTypeDescriptor[] descriptors)
		{
			if (String.IsNullOrEmpty(imageName))
				return false;

            string imageNameEx = imageName.EndsWith("_Large") ? imageName : imageName + "_Large";
			foreach (IConnectionTypeDescriptor descriptorItem in descriptors)
			{
				var largeImage = descriptorItem.GetLargeImage(connectionSubType);
                if (largeImage != null)
                {
                    if (largeImage.Name == imageNameEx)
                        return true;
                }
			}

			return false;
		}

		/// <summary>
		/// This checks descriptors from Kernel.ConnectionTypeService rather than
		/// sm_connectionTypeManager, again by reference equality.
		/// </summary>
		public static bool IsDefaultSmallImage(IImage image, string connectionSubType)
		{
			foreach (ConnectionTypeDescriptor impl in Kernel.ConnectionTypeService.Descriptors)
			{
				if (impl.GetSmallImage(connectionSubType) == image)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Rebuilds the cache from scratch. Clear must run first so that the four fixed Add calls
		/// below land at indexes 0 to 3, which the public index constants rely on.
		/// </summary>
		public static void LoadConnectionImages(Connection[] connections)
		{
			Clear();

			Add(GroupSmall, GroupLarge, "Group");
			Add(Image.ImageNamed(Properties.Resources.ConnectedStateSmall), Image.ImageNamed(Properties.Resources.ConnectedStateLarge), "ConnectedState");
			Add(Image.ImageNamed(Properties.Resources.SessionAddOnSmall), Image.ImageNamed(Properties.Resources.SessionAddOnLarge), "Session_AddOn");
			Add(Image.ImageNamed(Properties.Resources.GroupRootSmall), Image.ImageNamed(Properties.Resources.GroupRootLarge), "GroupRoot");


			// Each descriptor family registers its base image under its key and then one entry per
			// subtype. Because Add ignores duplicate keys, the first registration of a key wins.
			foreach (ConnectionTypeDescriptor connectionTypeImpl in sm_connectionTypeManager.Descriptors)
			{
				string imageName = connectionTypeImpl.ConnectionType.ToString();
				Add(connectionTypeImpl.GetSmallImage(null), connectionTypeImpl.GetLargeImage(null), imageName);
				AddSubConnectionImages(imageName, connectionTypeImpl, connectionTypeImpl.ConnectionSubTypeValues);
			}

			foreach (SessionToolConnectionTypeDescriptor connectionTypeImpl in SessionToolTypeManager.Descriptors)
			{
				string imageName = SESSIONTOOL + connectionTypeImpl.ConnectionType;
				Add(connectionTypeImpl.GetSmallImage(null), connectionTypeImpl.GetLargeImage(null), imageName);
				AddSubConnectionImages(imageName, connectionTypeImpl, connectionTypeImpl.ConnectionSubTypeValues);
			}

			foreach (CredentialResolverConnectionTypeDescriptor connectionTypeImpl in CredentialTypeManager.Descriptors)
			{
				string imageName = CREDENTIALRESOLVER + connectionTypeImpl.ConnectionType;
				Add(connectionTypeImpl.GetSmallImage(null), connectionTypeImpl.GetLargeImage(null), imageName);
				AddSubConnectionImages(imageName, connectionTypeImpl, connectionTypeImpl.ConnectionSubTypeValues);
			}

			foreach (DataEntryConnectionTypeDescriptor connectionTypeImpl in sm_dataEntryTypeManager.Descriptors)
			{
				string imageName = DATAENTRY + connectionTypeImpl.ConnectionType;
				Add(connectionTypeImpl.GetSmallImage(null), connectionTypeImpl.GetLargeImage(null), imageName);
				AddSubConnectionImages(imageName, connectionTypeImpl, connectionTypeImpl.ConnectionSubTypeValues);
			}

			foreach (GroupConnectionTypeDescriptor connectionTypeImpl in sm_groupTypeManager.Descriptors)
			{
				string imageName = GROUP_IMAGE + connectionTypeImpl.ConnectionType;
				Add(connectionTypeImpl.GetSmallImage(null), connectionTypeImpl.GetLargeImage(null), imageName);
				AddSubConnectionImages(imageName, connectionTypeImpl, connectionTypeImpl.ConnectionSubTypeValues);
			}

			foreach (DocumentTypeDescriptor connectionTypeImpl in DocumentTypeManager.Descriptors)
			{
				string imageName = DOCUMENT_IMAGE + connectionTypeImpl.ConnectionType;
				Add(connectionTypeImpl.GetSmallImage(null), connectionTypeImpl.GetLargeImage(null), imageName);
				AddSubConnectionImages(imageName, connectionTypeImpl, connectionTypeImpl.ConnectionSubTypeValues);
			}

			if (connections != null)
			{
                List<Connection> connectionList = new List<Connection>();
				// Only the top-level connections and their direct children are collected. Deeper
				// descendants get no custom image entry here.
				foreach (Connection connection in connections)
				{
					connectionList.Add(connection);
					foreach (Connection child in connection.Children)
						connectionList.Add(child);
				}

				foreach (Connection item in connectionList)
				{
                    // The option is read on each item, but when it is set the loop breaks at the
                    // first item, so no custom images are registered.
                    if (OptionManager.Options.DisableCustomImages)
                        break;
                    
                    if (!item.HasImage && String.IsNullOrEmpty(item.ImageName))
						continue;

					if (item.HasImage)
					{
						// One decoded embedded image serves as both the small and the large entry,
						// keyed by the connection's ImageMD5. That is the same key
						// GetImageIndex(Connection) uses.
						using (MemoryStream iconStream = new MemoryStream(item.Image))
						{
							var iconBitmapWrapper = RemoteDesktopManager.ServiceContainer.Resolve<IBitmapWrapperFactory>().Create(iconStream);
							Add(iconBitmapWrapper, iconBitmapWrapper, item.ImageMD5);
						}
						continue;
					}

					// A named image that is not embedded is loaded in both sizes but is still
					// keyed by ImageMD5.
					if (!String.IsNullOrEmpty(item.ImageName))
					{
						var smallBitmap = CustomImageManager.LoadCustomSmallImage(item.ImageName);
						var largeBitmap = CustomImageManager.LoadCustomLargeImage(item.ImageName);
						Add(smallBitmap, largeBitmap, item.ImageMD5);
					}
				}
			}

			// The ImageLists are filled only once, at the end, in cache order, so each list
			// position equals the index stored in sm_imageCache.
			SmallImageList.Images.AddRange(sm_smallImageCache.ToArray());
			LargeImageList.Images.AddRange(sm_largeImageCache.ToArray());
		}

		/// <summary>
		/// Adds custom images for more connections without clearing the cache, so existing indexes
		/// stay valid. Uses the same one-level flattening and option check as LoadConnectionImages.
		/// </summary>
		public static void LoadConnectionImagesAddHoc(Connection[] connections)
		{
			if (connections != null)
			{
                List<Connection> connectionList = new List<Connection>();
				foreach (Connection connection in connections)
				{
					connectionList.Add(connection);
					foreach (Connection child in connection.Children)
						connectionList.Add(child);
				}

				foreach (Connection item in connectionList)
				{
                    if (OptionManager.Options.DisableCustomImages)
                        return;
                    
					if (!item.HasImage && String.IsNullOrEmpty(item.ImageName))
						continue;

					if (item.HasImage)
					{
						var iconBitmapWrapper = RemoteDesktopManager.ServiceContainer.Resolve<IBitmapWrapperFactory>().Create(new MemoryStream(item.Image));
						AddIfNotExist(iconBitmapWrapper, iconBitmapWrapper, item.ImageMD5);
						continue;
					}

					if (!String.IsNullOrEmpty(item.ImageName))
					{
						var smallBitmap = CustomImageManager.LoadCustomSmallImage(item.ImageName);
						var largeBitmap = CustomImageManager.LoadCustomLargeImage(item.ImageName);
						AddIfNotExist(smallBitmap, largeBitmap, item.ImageMD5);
					}
				}
			}
		}

		/// <summary>
		/// Unlike Add, this also appends to the bound ImageLists at once. That keeps list positions
		/// aligned with the cache after LoadConnectionImages has already copied its contents.
		/// </summary>
		private static void AddIfNotExist(IImage small, IImage large, String imageName)
		{
			imageName = imageName.ToUpper();
			if (sm_imageCache.ContainsKey(imageName))
				return;

			sm_smallImageCache.Add(small);
			sm_largeImageCache.Add(large);
			sm_imageCache.Add(imageName, sm_smallImageCache.Count - 1);

			SmallImageList.Images.Add(small);
			LargeImageList.Images.Add(large);
		}

		/// <summary>
		/// Keys are upper-cased so lookups ignore case. For example, "Session_AddOn" is stored as
		/// "SESSION_ADDON". A repeated key is ignored, and the new entry's index is the small-cache
		/// count after the append, which equals the large-cache position as well.
		/// </summary>
		private static void Add(IImage small, IImage large, String imageName)
		{
			imageName = imageName.ToUpper();
			if (sm_imageCache.ContainsKey(imageName))
				return;

			sm_smallImageCache.Add(small);
			sm_largeImageCache.Add(large);
			sm_imageCache.Add(imageName, sm_smallImageCache.Count - 1);
		}

		/// <summary>
		/// Both the bound lists and all three caches are emptied, so no stale index can point past
		/// the new contents.
		/// </summary>
		private static void Clear()
		{
			LargeImageList.Images.Clear();
			SmallImageList.Images.Clear();

			sm_smallImageCache.Clear();
			sm_largeImageCache.Clear();
			sm_imageCache.Clear();
		}

		/// <summary>
		/// Variables in the path are expanded before the existence check. The extension is
		/// lower-cased, so ".PNG" matches ".png". GIF files and any extension not listed below
		/// return null, and only BMP, JPEG and PNG are decoded.
		/// </summary>
		private static IImage GetImageInternal(string fileName, int defaultWidth)
		{
			fileName = VariableManager.ExpandVariables(fileName);

			if (!File.Exists(fileName))
				return null;

            string ext = StringUtils.NullToEmpty(Path.GetExtension(fileName)).ToLower();
			switch (ext)
			{
                case ".gif": { return null; } 
                case ".bmp":
				case ".jpg":
				case ".png":
					{
						using (FileStream fileStream = new FileStream(fileName, FileMode.Open))
						{
							IImage img = BitmapWrapperUtils.FromStream(fileStream);
							return img;
						}
					}
			}

			return null;
		}

		/// <summary>
		/// Despite its name, this accepts any key: MD5 strings as well as type keys. The key is
		/// upper-cased to match how Add stored it.
		/// </summary>
		private static int GetImageIndexByMD5(String imageName)
		{
			imageName = imageName.ToUpper();
			if (!sm_imageCache.ContainsKey(imageName))
			    return NOT_FOUND_IMAGE_INDEX;
			
			return sm_imageCache[imageName];
		}

		/// <summary>
		/// For each subtype, the base key is extended with "\subtype". For example, "DataEntry_X"
		/// with subtype "Y" gives "DataEntry_X\Y". The GetImageIndex overloads build keys in this
		/// same format.
		/// </summary>
		private static void AddSubConnectionImages(string imageName, IConnectionTypeDescriptor impl, IEnumerable<string> subConnectionTypeValues)
		{
			foreach (string subConnectionType in subConnectionTypeValues)
			{
				string tmpImageName = imageName + "\\" + subConnectionType;
				Add(impl.GetSmallImage(subConnectionType), impl.GetLargeImage(subConnectionType), tmpImageName);
			}
		}
    }
}
