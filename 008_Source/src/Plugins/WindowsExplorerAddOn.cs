/*
 * Describes the Windows Explorer session add-on by overriding BaseSessionAddOn3 properties: its
 * identity, name and description, images taken from the resource catalog, and flags that enable
 * credentials, a credential repository and embedded mode.
 */
using System;
using A = Android;
using System.Runtime.InteropServices;
using Core;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Properties;
using RemoteDesktopManager.AddOn;
using Image = Core.Graphics.Image;

namespace Daldevel.RemoteDesktopManager.Business
{
	public class WindowsExplorerAddOn : BaseSessionAddOn3
	{
		/// <summary>
		/// AddOnID parses its own copy of this GUID, so the two must be kept identical.
		/// </summary>
		public const string ADDON_ID = "{2B657353-30DC-411a-891D-8874E457F35F}";

		public WindowsExplorerAddOn()
		{
		}

		public override string AddOnDescription => "Launch Windows Explorer with Remote Desktop Manager.";

		public override Guid AddOnID => new Guid("{2B657353-30DC-411a-891D-8874E457F35F}");

		/// <summary>
		/// Each read of this property, and of SmallImage, calls Image.ImageNamed again, since
		/// nothing here caches the result.
		/// </summary>
		public override Core.Graphics.IImage LargeImage => Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.SessionExplorerLarge);

		public override string Name => "Windows Explorer";

		public override Core.Graphics.IImage SmallImage => Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.SessionExplorerSmall);
		public override bool SupportCredentialRepository => true;
		public override bool SupportCredentials => true;
		public override bool SupportEmbedded => true;
	}
}
