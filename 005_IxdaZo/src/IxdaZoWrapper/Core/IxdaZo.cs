/*
 * Static, process-wide, settable paths for SSH and SSL certificate known-hosts files.
 */
using System;
namespace IxdaZo
{


	public static class IxdaZo
	{

        public static String SshKnownHostsPath { get; set; }

        public static String SslCertificateKnownHostsPath { get; set; }





	}
}
