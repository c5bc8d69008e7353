namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A macro, script or tool entry type.
    /// </summary>
    public abstract class SessionToolConnectionTypeDescriptor : BaseConnectionTypeDescriptor
    {
        public abstract SessionToolConnectionType ConnectionType { get; }

        public override object TypeValue => ConnectionType;

        public virtual MacroScriptToolVisibility DefaultVisibility => MacroScriptToolVisibility.Visible;

        public virtual bool IsQuickScriptSupported => false;

        /// <summary>
        /// The runner that executes the tool here; none for the tools that need a Windows host.
        /// </summary>
        public virtual BaseSessionToolRunner CreateRunner()
        {
            return null;
        }
    }
}
