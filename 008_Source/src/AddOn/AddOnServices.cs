namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// The application's services as the add-ons reach them.
    /// </summary>
    public static class AddOnServices
    {
        public static IAddOnServices7 Instance { get; private set; }

        public static void Init(IAddOnServices7 services)
        {
            Instance = services;
        }
    }
}
