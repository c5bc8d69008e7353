/*
 * Gives the legacy shared-password configuration its XML form, under the
 * SharedPasswordSecurityProviderConfiguration root. It holds only a passphrase stamp, which
 * SharedPasswordSecurityProviderLegacy.Validate decrypts to check a passphrase.
 */
using System.Xml.Serialization;
using Daldevel.Utils;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
	[XmlRoot("SharedPasswordSecurityProviderConfiguration")]
	public class SharedPasswordSecurityProviderConfigurationLegacy
	{
		private string passphraseStamp;

		[XmlElement("PassphraseStamp")]
		public string PassphraseStamp { get { return passphraseStamp; } set { passphraseStamp = value; } }

		public SharedPasswordSecurityProviderConfigurationLegacy()
		{
		}

		public SharedPasswordSecurityProviderConfigurationLegacy(string passphraseStamp)
		{
			this.PassphraseStamp = passphraseStamp;
		}
	}
}
