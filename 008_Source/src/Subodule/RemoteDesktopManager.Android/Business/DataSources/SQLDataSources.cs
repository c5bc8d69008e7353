
/*
 * Reports SQL Server state tracking as supported, including marking closed runnings, and reaches
 * its owning connection through a typed view of Parent.
 */
namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class SQLServerStateSubDataSource : DatabaseStateSubDataSource
    {
        public SQLServerStateSubDataSource() : base()
        {

        }

        public override bool IsSupported
        {
            get
            {
                return true;
            }
        }

        public override bool IsSupportedMarkAsClosedRunnings
        {
            get
            {
                return true;
            }
        }


        /// <summary>
        /// The `as` cast yields null when Parent is not an SQLServerConnectionDataSource, so
        /// callers get null rather than an exception.
        /// </summary>
        protected SQLServerConnectionDataSource DataSource => Parent as SQLServerConnectionDataSource;
    }
}
