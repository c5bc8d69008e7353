/*
 * Terminal session contract: set the host, port, user, SecureString password and address-family
 * hint. Connect then reports success as a Boolean, and Send writes command text.
 */
using System;
using System.Security;

namespace IxdaZo
{
    public interface IDaldevelTerminal
    {
        String Host { get; set; }

        NetworkFamilyHint InternetProtocol { get; set; }

        SecureString Password { get; set; }

        Int32 Port { get; set; }

        String User { get; set; }

        Boolean Connect();

        void Disconnect();

        void Send(String command);
    }
}
