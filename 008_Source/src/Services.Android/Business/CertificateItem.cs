using System;

namespace Services.Android
{
    /// <summary>
    /// A certificate installed by the application: its PKCS#12 data and the encrypted password that opens it.
    /// </summary>
    [Serializable]
    public class CertificateItem
    {
        public byte[] CertificateData { get; set; }

        public string EncryptedPassword { get; set; }
    }
}
