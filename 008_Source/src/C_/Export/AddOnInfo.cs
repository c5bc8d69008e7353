/*
 * Holds the catalog record for one add-on (identity, authorship, links, version details and
 * images) in a form that XmlSerializer can read and write and that bound views can observe through
 * INotifyPropertyChanged. Each setter backed by a field stores the value and then calls
 * NotifyPropertyChanged with the property's name, which raises PropertyChanged only when a handler
 * is attached. The constructor gives the string fields empty values, and most of those match a
 * DefaultValue attribute, so XmlSerializer leaves unchanged values out of the XML. Images are
 * stored and serialized as byte arrays. They are decoded lazily into IImage objects that are kept
 * for later reads. Runtime-only state and derived text are left out of the XML, either through
 * XmlIgnore or because the property is read-only.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Xml.Serialization;
using Core.Graphics;

namespace RemoteDesktopManager.AddOn
{
    public class AddOnInfo : INotifyPropertyChanged
    {
        #region Members

        private Guid addOnID;
        private string applicationTag;
        private string author;
        private string authorEmail;
        private bool autoInstall;
        private string binairiesUrl;
        private string changeHistory;
        private string description;
        private string fileName;
        /// <summary>
        /// Caches for the decoded images, filled on the first read of ImageLarge and ImageSmall
        /// from the matching byte arrays; only the byte arrays are serialized.
        /// </summary>
        private IImage imageLarge;
        private byte[] imageLargeBytes;
        private string imageLargeUrl;
        private IImage imageSmall;
        private byte[] imageSmallBytes;
        private string imageSmallUrl;
        private bool isEnterpriseOnly;
        private string languageID;
        private string lastVersion;
        private DateTime lastVersionDate;
        private string lastVersionDescription;
        private string name;
        private Guid ownerID;
        private string sourcesUrl;
        private string supportUrl;
        private AddOnType type;
        private AddOnVersionStatus versionStatus;
        private string webSiteUrl;

        #endregion

        #region Enums

        /// <summary>
        /// Install state of the add-on, held only by the XmlIgnore'd Status property, so it never
        /// reaches the XML.
        /// </summary>
        public enum AddOnStatus
        {
            Unknown = 0,
            Available = 1,
            Installed = 2,
            Outdated = 3,
            Uninstalled = 4
        }

        /// <summary>
        /// Kind of add-on held by Type. XmlSerializer writes enum member names rather than their
        /// numbers, so renaming a member changes the XML, and documents that still use the old name
        /// can no longer be read.
        /// </summary>
        public enum AddOnType
        {
            Unknown = 0,

            SessionAddOn = 1,

            VpnAddOn = 2,

            ImportAddOn = 3,

            SessionToolAddOn = 4,

            ApplicationToolAddOn = 5,

            DatasourceAddOn = 6,

            DataEntryAddOn = 7,

            CustomAddOn = 8,

            LanguageAddOn = 9
        }

        /// <summary>
        /// A fresh instance holds Default (0), because the constructor never assigns versionStatus.
        /// </summary>
        public enum AddOnVersionStatus
        {
            Default = 0,
            New = 1,
            Updated = 2
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Seeds all sixteen string fields with String.Empty, so a new object never returns null
        /// from those getters and most values match their DefaultValue of "". Fields are assigned
        /// directly, so construction raises no PropertyChanged.
        /// </summary>
        public AddOnInfo()
        {
            this.binairiesUrl = String.Empty;
            this.author = String.Empty;
            // Matches the DefaultValue(true) on AutoInstall, so only a false value gets written to
            // the XML.
            this.autoInstall = true;
            this.isEnterpriseOnly = false;
            this.applicationTag = String.Empty;
            this.authorEmail = String.Empty;
            this.supportUrl = String.Empty;
            this.description = String.Empty;
            this.fileName = String.Empty;
            this.lastVersion = String.Empty;
            this.lastVersionDescription = String.Empty;
            this.changeHistory = String.Empty;
            this.languageID = String.Empty;
            // Goes through the auto-property, which raises no notification. The property is
            // XmlIgnore'd, so its value is not read from XML.
            this.InstalledVersion = String.Empty;
            this.name = String.Empty;
            this.sourcesUrl = String.Empty;
            this.webSiteUrl = String.Empty;
            this.imageLargeUrl = String.Empty;
            this.imageSmallUrl = String.Empty;
        }

        #endregion

        /// <summary>
        /// Raised by NotifyPropertyChanged after every backed setter, even when the new value
        /// equals the old one.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region Properties

        public Guid AddOnID
        {
            get { return this.addOnID; }
            set
            {
                this.addOnID = value;
                this.NotifyPropertyChanged("AddOnID");
            }
        }

        /// <summary>
        /// DefaultValue only steers XmlSerializer, which leaves a value out of the XML when it
        /// equals the default. The empty starting value itself comes from the constructor.
        /// </summary>
        [DefaultValue("")]
        public string ApplicationTag
        {
            get { return this.applicationTag; }
            set
            {
                this.applicationTag = value;
                this.NotifyPropertyChanged("ApplicationTag");
            }
        }

        [DefaultValue("")]
        public string Author
        {
            get { return this.author; }
            set
            {
                this.author = value;
                this.NotifyPropertyChanged("Author");
            }
        }

        [DefaultValue("")]
        public string AuthorEmail
        {
            get { return this.authorEmail; }
            set
            {
                this.authorEmail = value;
                this.NotifyPropertyChanged("AuthorEmail");
            }
        }

        [DefaultValue(true)]
        public bool AutoInstall
        {
            get { return this.autoInstall; }
            set
            {
                this.autoInstall = value;
                this.NotifyPropertyChanged("AutoInstall");
            }
        }

        [DefaultValue("")]
        public string BinairiesUrl
        {
            get { return this.binairiesUrl; }
            set
            {
                this.binairiesUrl = value;
                this.NotifyPropertyChanged("BinairiesUrl");
            }
        }

        [DefaultValue("")]
        public string Description
        {
            get { return this.description; }
            set
            {
                this.description = value;
                this.NotifyPropertyChanged("Description");
            }
        }

        [DefaultValue("")]
        public string ChangeHistory
        {
            get { return this.changeHistory; }
            set
            {
                this.changeHistory = value;
                this.NotifyPropertyChanged("ChangeHistory");
            }
        }

        [DefaultValue("")]
        public string FileName
        {
            get { return this.fileName; }
            set
            {
                this.fileName = value;
                this.NotifyPropertyChanged("FileName");
            }
        }

        /// <summary>
        /// Wraps the serialized bytes in a MemoryStream and decodes them with
        /// BitmapWrapperUtils.FromStream. Null bytes return null without any decode attempt.
        /// </summary>
        private static IImage GetImage(byte[] bytes)
        {
            if (bytes == null)
                return null;

            return BitmapWrapperUtils.FromStream(new MemoryStream(bytes));
        }

        [XmlIgnore]
        public IImage ImageLarge
        {
            get
            {
				// Decodes once and reuses the result. While the bytes are null, GetImage returns
				// null, so the cache stays empty and this check runs again on the next read.
				if (this.imageLarge == null) {
					this.imageLarge = GetImage(this.ImageLargeBytes);
				}
				return this.imageLarge;
            }
        }

        /// <summary>
        /// The serialized form of the large image; XmlSerializer writes a byte array as base64
        /// text.
        /// </summary>
        public byte[] ImageLargeBytes
        {
            get { return this.imageLargeBytes; }
			set { 
				this.imageLargeBytes = value; 
				// ImageLarge is derived from these bytes, so its listeners are notified along with
				// the listeners of the bytes.
				this.NotifyPropertyChanged("ImageLargeBytes");
				this.NotifyPropertyChanged("ImageLarge");
			}
        }

        [DefaultValue("")]
        public string ImageLargeUrl
        {
            get { return this.imageLargeUrl; }
            set
            {
                this.imageLargeUrl = value;
                this.NotifyPropertyChanged("ImageLargeUrl");
            }
        }

        [XmlIgnore]
        public IImage ImageSmall
        {
            get
            {
				if (this.imageSmall == null) {
					// Same lazy pattern as ImageLarge: decoded on first read, retried on later
					// reads while ImageSmallBytes is null.
					this.imageSmall = GetImage(this.ImageSmallBytes);
				}
				return this.imageSmall;
            }
        }

        public byte[] ImageSmallBytes
        {
            get { return this.imageSmallBytes; }
			set { 
				this.imageSmallBytes = value; 
				this.NotifyPropertyChanged("ImageSmallBytes");
				this.NotifyPropertyChanged("ImageSmall");
			}
        }

        [DefaultValue("")]
        public string ImageSmallUrl
        {
            get { return this.imageSmallUrl; }
            set
            {
                this.imageSmallUrl = value;
                this.NotifyPropertyChanged("ImageSmallUrl");
            }
        }

        /// <summary>
        /// Not serialized, and as an auto-property its changes are not announced to PropertyChanged
        /// listeners.
        /// </summary>
        [XmlIgnore]
        public string InstalledVersion { get; set; }

        [DefaultValue(false)]
        public bool IsEnterpriseOnly
        {
            get { return this.isEnterpriseOnly; }
            set
            {
                this.isEnterpriseOnly = value;
                this.NotifyPropertyChanged("IsEnterpriseOnly");
            }
        }

        /// <summary>
        /// XmlSerializer omits this element only when the value equals "EN". The constructor's
        /// empty string differs, so it is written out.
        /// </summary>
        [DefaultValue("EN")]
        public string LanguageID
        {
            get { return this.languageID; }
            set
            {
                this.languageID = value;
                this.NotifyPropertyChanged("LanguageID");
            }
        }

        [DefaultValue("")]
        public string LastVersion
        {
            get { return this.lastVersion; }
            set
            {
                this.lastVersion = value;
                this.NotifyPropertyChanged("LastVersion");
            }
        }

        /// <summary>
        /// Has no DefaultValue, so it is always serialized. If it is never set, it keeps
        /// DateTime.MinValue.
        /// </summary>
        public DateTime LastVersionDate
        {
            set
            {
                this.lastVersionDate = value;
                this.NotifyPropertyChanged("LastVersionDate");
            }
            get { return this.lastVersionDate; }
        }

        [XmlIgnore]
        public string LastVersionDateStr
        {
            // Uses the current culture's short date pattern, so the text varies by locale. An
            // unset date prints the first day of year 1 in that pattern.
            get { return this.lastVersionDate.ToShortDateString(); }
        }

        [DefaultValue("")]
        public string LastVersionDescription
        {
            get { return this.lastVersionDescription; }
            set
            {
                this.lastVersionDescription = value;
                this.NotifyPropertyChanged("LastVersionDescription");
            }
        }

        [DefaultValue("")]
        public string Name
        {
            get { return this.name; }
			set {
				this.name = value;
				this.NotifyPropertyChanged("Name");
			}
        }

        /// <summary>
        /// Not serialized, so an instance read from XML holds Guid.Empty here.
        /// </summary>
        [XmlIgnore]
        public Guid OwnerID
        {
            get { return this.ownerID; }
			set
			{
				this.ownerID = value;
				this.NotifyPropertyChanged("OwnerID");
			}
        }

        [DefaultValue("")]
        public string SourcesUrl
        {
            get { return this.sourcesUrl; }
            set
            {
                this.sourcesUrl = value;
                this.NotifyPropertyChanged("SourcesUrl");
            }
        }

        /// <summary>
        /// Runtime-only install state. It starts as Unknown (0) and raises no notification.
        /// </summary>
        [XmlIgnore]
        public AddOnStatus Status { get; set; }

        /// <summary>
        /// Read-only, so XmlSerializer skips it without needing XmlIgnore.
        /// </summary>
        public String StatusDescription
        {
            get
            {
                return "";
            }
        }

        [DefaultValue("")]
        public string SupportUrl
        {
            get { return this.supportUrl; }
            set
            {
                this.supportUrl = value;
                this.NotifyPropertyChanged("SupportUrl");
            }
        }

        public String TrackPageView
        {
            // Trims both ends of Name, turns each space into an underscore and appends .html; for
            // example, " PDF Viewer " becomes "PDF_Viewer.html" and an empty name becomes ".html".
            // Only spaces are replaced. A null Name throws NullReferenceException here.
            get { return Name.Trim().Replace(" ", "_") + ".html"; }
        }

        public AddOnType Type
        {
            get { return this.type; }
			set
			{
				this.type = value;
				this.NotifyPropertyChanged("Type");
			}
        }

        public String TypeDescription
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// Has no DefaultValue, so it is always written, including the Default value.
        /// </summary>
        public AddOnVersionStatus VersionStatus
        {
            get { return this.versionStatus; }
            set { this.versionStatus = value;
                this.NotifyPropertyChanged("VersionStatus");
            }
        }
        #endregion

		/// <summary>
		/// Shared by every setter, and protected so that subclasses can announce their own
		/// properties. The null check skips raising the event when nobody has subscribed.
		/// </summary>
		protected void NotifyPropertyChanged(string property) {
			if (this.PropertyChanged != null) {
				this.PropertyChanged(this, new PropertyChangedEventArgs(property));
			}
		}
	}
}
