namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// An application tool registered by an add-on, and whether it came from an add-on file.
    /// </summary>
    public class ApplicationToolAddOn
    {
        public ApplicationToolAddOn(IApplicationToolAddOn applicationToolAddOn)
        {
            AddOn = applicationToolAddOn;
        }

        public IApplicationToolAddOn AddOn { get; private set; }

        public bool IsAddOn { get; set; }
    }
}
