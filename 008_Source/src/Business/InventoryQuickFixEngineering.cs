namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A hot fix installed on the machine.
    /// </summary>
    public class InventoryQuickFixEngineering
    {
        public string HotFixID { get; set; }

        public string Caption { get; set; }

        public string Description { get; set; }

        public System.DateTime InstallDate { get; set; }

        public string InstalledOn { get; set; }

        public string FixComments { get; set; }

        public string FixStatus { get; set; }

        public string Name { get; set; }

        public string ServicePackInEffect { get; set; }
    }
}
