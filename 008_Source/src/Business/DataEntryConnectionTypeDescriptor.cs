namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes one kind of data entry and the values of it that can be copied to the clipboard.
    /// </summary>
    public abstract class DataEntryConnectionTypeDescriptor : BaseConnectionTypeDescriptor
    {
        public abstract DataEntryConnectionType ConnectionType { get; }

        public override object TypeValue
        {
            get { return ConnectionType; }
        }

        public override string SubType
        {
            get { return string.Empty; }
        }

        public virtual ConnectionCustomAction[] ClipboardCustomActions
        {
            get { return new ConnectionCustomAction[0]; }
        }

        /// <summary>
        /// The information entry's address, user name and (protected) password as rows of an HTML export.
        /// </summary>
        public virtual string ExportToHtml(Connection connection, HtmlExportParameters parameters)
        {
            var rows = new System.Text.StringBuilder();
            Managers.HtmlExportManager.WriteLabelRow("username", Properties.UIResources.lblUserName, connection.DataEntry.UserName, rows);

            if (parameters.IncludeConnectionPassword)
            {
                Managers.HtmlExportManager.WriteLabelRow("password", Properties.UIResources.lblPassword, Managers.HtmlExportManager.GetProtectedBlock(connection.DataEntry.Password, parameters), rows, false);
            }

            var div = new System.Text.StringBuilder();
            Managers.HtmlExportManager.WriteItemContent(rows, "default", null, div);
            return div.ToString();
        }

        /// <summary>
        /// The style of this type's icon in an HTML export.
        /// </summary>
        public virtual string GetHtmlStyle(HtmlExportMode mode)
        {
            return Managers.HtmlExportManager.GetDefaultHtmlStyle(null, ConnectionType.ToString() + SubType, mode);
        }
    }
}
