/*
 * Describes a text/note session add-on by overriding BaseSessionAddOn3 properties. It also
 * supplies a static check that tells whether a connection record belongs to this add-on, by
 * matching its subtype against the add-on GUID.
 */
using System;
using A = Android;
using System.Runtime.InteropServices;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Properties;
using RemoteDesktopManager.AddOn;
using Image = Core.Graphics.Image;

namespace Daldevel.RemoteDesktopManager.Business
{
	public class TextAddOn : BaseSessionAddOn3
	{
		/// <summary>
		/// The same GUID text is parsed separately by AddOnID and IsAddOn, so a change here must be
		/// repeated in both.
		/// </summary>
		public const string ADDON_ID = "{A848EF08-3433-439e-BEE3-D63FE6D69456}";

		public TextAddOn()
		{
		}

		public override string AddOnDescription => "Launch your note or text session with Remote Desktop Manager.";
		public override Guid AddOnID => new Guid("{A848EF08-3433-439e-BEE3-D63FE6D69456}");
		public override SessionAddOnConnectionCategory ConnectionCategory => SessionAddOnConnectionCategory.OtherTool;
		public override string Name => "Text/Note";
		public override bool SupportEmbedded => true;

		public static bool IsAddOn(Connection connection)
		{
			// A null connection, a type other than BuiltInAddOn, or an empty subtype returns false
			// before the subtype's ToUpper could run on null.
			if (connection == null || connection.ConnectionType != ConnectionType.BuiltInAddOn || String.IsNullOrEmpty(connection.ConnectionSubType)) return false;
			// Guid.ToString() gives the hyphenated form without braces, so only a brace-free
			// subtype matches, in any letter case.
			return connection.ConnectionSubType.ToUpper() == (new Guid("{A848EF08-3433-439e-BEE3-D63FE6D69456}")).ToString().ToUpper();
		}

		public override ISessionEditorUserControl CreateEditor()
		{
			// No editor exists for this add-on, so callers of CreateEditor get an exception.
			throw new PlatformNotSupportedException();
		}
	}
}
