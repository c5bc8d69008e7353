namespace Daldevel.RemoteDesktopManager.Properties
{
    public static partial class Resources
    {
        /// <summary>
        /// The labels of a certificate's information text.
        /// </summary>
        public static class CertificatesProperties
        {
            public static string Label_Certificate_Name_Display_Name_0 => "Name: {0}";

            public static string Lablel_Certificate_Name_Display_Name_0 => "Issuer name: {0}";

            public static string Lablel_Certificate_Expires_On_0 => "Expires on: {0}";

            public static string Lablel_Issued_by => "Issued by";

            public static string Label_Subject => "Subject:";

            public static string Lablel_Issuer => "Issuer:";

            public static string Lablel_Miscellaneous => "Miscellaneous";

            public static string Label_Version => "Version:";

            public static string Label_Valid_From_Now_0_To_1 => "Valid from: {0}";

            public static string label_until_2 => "Valid until: {0}";

            public static string Label_Thumbprint => "Thumbprint:";

            public static string Lablel_Serial_Number => "Serial number:";

            public static string Lablel_Signature_algorithm => "Public key algorithm:";

            public static string Label_Public_Key_Value => "Public key:";

            public static string Label_Raw_Data => "Raw data length:";

            public static string Lablel_Certificate_Text => "Certificate:";
        }
    }
}
