namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The VBScript tool entry type.
    /// </summary>
    public class VBScriptSessionToolConnectionTypeDescriptor : SessionToolConnectionTypeDescriptor
    {
        public override SessionToolConnectionType ConnectionType => SessionToolConnectionType.VBScript;

        public override string Name => "VBScript";
    }
}
