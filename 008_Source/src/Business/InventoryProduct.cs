namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A product installed on the machine.
    /// </summary>
    public class InventoryProduct
    {
        public string Vendor { get; set; }

        public string Name { get; set; }

        public string Version { get; set; }

        public System.DateTime InstallDate { get; set; }

        public string HelpLink { get; set; }

        public string HelpTelephone { get; set; }

        public string InstallLocation { get; set; }

        public string LocalPackage { get; set; }

        public string RegCompany { get; set; }

        public string RegOwner { get; set; }

        public string SKUNumber { get; set; }

        public string URLInfoAbout { get; set; }

        public string URLUpdateInfo { get; set; }
    }
}
