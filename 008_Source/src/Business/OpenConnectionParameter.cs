namespace Daldevel.RemoteDesktopManager.Business
{
    public class OpenConnectionParameter
    {
        public OpenConnectionParameter()
        {
        }

        public OpenConnectionParameter(OpenConnectionMode mode)
        {
            Mode = mode;
        }

        public OpenConnectionMode Mode { get; set; }

        public Connection Jump { get; set; }

        public bool WarnOnMultipleOpen { get; set; }

        public OpenConnectionParameter Clone()
        {
            return (OpenConnectionParameter)MemberwiseClone();
        }
    }
}
