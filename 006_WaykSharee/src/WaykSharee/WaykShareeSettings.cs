namespace WaykSharee
{
    public class WaykShareeSettings
    {
        public string Hostname { get; set; }

        public int QualityMode { get; set; }

        public string DenAddress { get; set; }

        public bool UseWaykDen { get; set; }

        public string Language { get; set; }

        public int AuthType { get; set; }

        public string Password { get; set; }

        public string Answer { get; set; }

        public string FriendlyName { get; set; }

        public string FriendlyText { get; set; }
    }
}
