namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A ready-made web login: the site's address, its group and icon, and the names of its login form fields.
    /// </summary>
    public class DataEntryTemplate
    {
        public DataEntryTemplate(string name, string urlMatch, string urlCreate, DataEntryTemplateGroup group, Core.Graphics.IImage icon)
        {
            Name = name;
            Urls = new[] { urlCreate, urlMatch };
            Group = group;
            Icon = icon;
        }

        public string Name { get; private set; }

        /// <summary>
        /// The address to open first, then the address the site is recognised by.
        /// </summary>
        public string[] Urls { get; private set; }

        public DataEntryTemplateGroup Group { get; private set; }

        public Core.Graphics.IImage Icon { get; private set; }

        public string HtmlUserNameOrID { get; set; }

        public string HtmlPasswordNameOrID { get; set; }

        public string HtmlSubmitNameOrID { get; set; }
    }
}
