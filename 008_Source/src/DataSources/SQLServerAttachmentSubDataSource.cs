/*
 * SQL Server attachment source that always reports itself supported, private attachments included,
 * and reaches its parent through a typed cast.
 */
namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class SQLServerAttachmentSubDataSource : DatabaseAttachmentSubDataSource
    {
        public SQLServerAttachmentSubDataSource()
        {

        }

        public override bool IsPrivateAttachmentSupported { get { return true; } }

        public override bool IsSupported
        {
            get { return true; }
        }

        protected SQLServerConnectionDataSource DataSource
        {
            // Null when Parent is another type.
            get { return Parent as SQLServerConnectionDataSource; }
        }
    }
}
