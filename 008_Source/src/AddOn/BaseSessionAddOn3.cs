using System;

namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// The base of an add-on that adds an entry type: its identity, images, capabilities and host parameter.
    /// </summary>
    public abstract class BaseSessionAddOn3 : ISessionAddOn
    {
        public abstract Guid AddOnID { get; }

        public abstract string Name { get; }

        public abstract string AddOnDescription { get; }

        public virtual string AddOnVersion
        {
            get { return GetType().Assembly.GetName().Version.ToString(); }
        }

        public virtual SessionAddOnConnectionCategory ConnectionCategory
        {
            get { return SessionAddOnConnectionCategory.General; }
        }

        public virtual Core.Graphics.IImage LargeImage
        {
            get { return null; }
        }

        public virtual Core.Graphics.IImage SmallImage
        {
            get { return null; }
        }

        public virtual bool SupportCredentials
        {
            get { return false; }
        }

        public virtual bool SupportCredentialRepository
        {
            get { return false; }
        }

        public virtual ISessionEditorUserControl CreateEditor()
        {
            return null;
        }

        /// <summary>
        /// The host held in the add-on's parameters.
        /// </summary>
        public virtual string GetHost(string parameters)
        {
            return string.Empty;
        }

        /// <summary>
        /// The parameters with the host set; unchanged when the add-on holds no host.
        /// </summary>
        public virtual string SetHost(string parameters, string host)
        {
            return parameters;
        }

        /// <summary>
        /// The words the entry type is found by.
        /// </summary>
        public virtual string[] Keywords
        {
            get { return new string[0]; }
        }

        public virtual bool SupportEmbedded
        {
            get { return false; }
        }

        public virtual bool SupportExternal
        {
            get { return true; }
        }

        public virtual bool SupportPreConnect
        {
            get { return false; }
        }

        /// <summary>
        /// The processes of the add-on's program that are running.
        /// </summary>
        public virtual System.Diagnostics.Process[] GetOpenedConnections()
        {
            return new System.Diagnostics.Process[0];
        }
    }
}
