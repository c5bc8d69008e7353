namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Template tool entry type.
    /// </summary>
    public class TemplateSessionToolConnectionTypeDescriptor : SessionToolConnectionTypeDescriptor
    {
        public override SessionToolConnectionType ConnectionType => SessionToolConnectionType.Template;

        public override string Name => "Template";
    }
}
