/*
 * SQL Server customer source that always reports itself unsupported and adds no behaviour.
 */
namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class SQLServerCustomerSubDatSource : CustomerSubDataSource
    {
        public SQLServerCustomerSubDatSource()
        {

        }

        public override bool IsSupported
        {
            get { return false; }
        }


    }
}
