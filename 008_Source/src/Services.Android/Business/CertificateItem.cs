using System;

namespace Services.Android
{
    /// <summary>
    /// A certificate installed by the application.
    /// </summary>
    [Serializable]
    public class CertificateItem
    {
    }
}
