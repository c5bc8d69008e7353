namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// A part of a data source's work (security, attachments, logs, states...), done for its parent.
    /// </summary>
    public abstract class SubDataSource
    {
        protected SubDataSource()
        {
        }

        protected SubDataSource(BaseConnectionDataSource parent)
        {
            Parent = parent;
        }

        public BaseConnectionDataSource Parent { get; set; }

        public virtual bool IsSupported => false;
    }
}
