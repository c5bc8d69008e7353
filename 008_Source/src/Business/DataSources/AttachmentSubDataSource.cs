namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class AttachmentSubDataSource : SubDataSource
    {
        public AttachmentSubDataSource(BaseConnectionDataSource parent) : base(parent)
        {
        }
    }
}
