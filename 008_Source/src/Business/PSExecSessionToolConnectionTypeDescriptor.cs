namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The PsExec tool entry type.
    /// </summary>
    public class PSExecSessionToolConnectionTypeDescriptor : SessionToolConnectionTypeDescriptor
    {
        public override SessionToolConnectionType ConnectionType => SessionToolConnectionType.PSExec;

        public override string Name => "PsExec";
    }
}
