using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The entry type an add-on adds: type AddOn, with the add-on's id as sub-type.
    /// </summary>
    public class AddOnConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public AddOnConnectionTypeDescriptor(ISessionAddOn sessionAddOn)
        {
            SessionAddOn = sessionAddOn;
        }

        public ISessionAddOn SessionAddOn { get; }

        public override ConnectionType ConnectionType => ConnectionType.AddOn;

        public override string SubType => SessionAddOn.AddOnID.ToString();

        public override string Name => SessionAddOn.Name;

        public override Core.Graphics.IImage DefaultSmallImage => SessionAddOn.SmallImage ?? base.DefaultSmallImage;
    }
}
