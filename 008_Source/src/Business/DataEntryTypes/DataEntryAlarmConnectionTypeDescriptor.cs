namespace Daldevel.RemoteDesktopManager.Business
{
    public class DataEntryAlarmConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        public override DataEntryConnectionType ConnectionType
        {
            get { return DataEntryConnectionType.AlarmCode; }
        }

        public override string Name
        {
            get { return "Alarm Code"; }
        }
    }
}
