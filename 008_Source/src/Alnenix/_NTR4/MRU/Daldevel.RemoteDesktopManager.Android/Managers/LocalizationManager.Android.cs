/*
 * Supplies localized strings, culture objects and language lists for the app. The nested Resources
 * class returns each message either from the compiled resource classes (direct mode, on by
 * default) or by key through the shared Source. Source is an ApplicationLocalizationSource that
 * decodes two literal-prefixed code forms itself and passes every other key to the base lookup.
 * Initialize makes Source the default and registers the resource managers it searches, while the
 * static constructor builds LanguageInfos from language subfolders. Setting CurrentLanguage stores
 * the option, turns it into a culture through CreateCultureInfo and applies that culture to the
 * calling thread.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Localizations;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Services.Managers.SystemManager;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
	public static class LocalizationManager
	{
		/// <summary>
		/// Each property reads DirectMode on every call and caches nothing, so flipping the flag at
		/// runtime changes where all later reads come from.
		/// </summary>
		public static class Resources
		{
			/// <summary>
			/// Backing field for DirectMode; it is static, so one value is shared by every caller
			/// and thread.
			/// </summary>
			private static bool mDirectMode;

			static Resources()
			{
				// Direct mode is the starting state, so GetResourceString is not reached until
				// some caller sets DirectMode to false.
				DirectMode = true;
			}

			public static bool DirectMode
			{
				get { return mDirectMode; }
				set { mDirectMode = value; }
			}

			/// <summary>
			/// Looks a message up by key through Source. The ForceOverride source is consulted only
			/// when one is set and the machine is a development computer. An empty override result
			/// returns the real translation wrapped in its key. A non-empty override result is not
			/// returned; control falls through to the normal lookup at the end.
			/// </summary>
			private static string GetResourceString(string name)
			{
				if (LocalizationManager.Source.ForceOverride != null)
				{
					if (SystemManager.IsDevelopmentComputer)
					{
						string value = LocalizationManager.Source.ForceOverride.GetString(name);

						if (String.IsNullOrEmpty(value))
						{
							string realValue = LocalizationManager.Source.GetTranslation(name);

							// For key "PingForVPN" with real text "Ping [Value]", the result is
							// "[PingForVPN]Ping {0}[PingForVPN]", with the value tag turned into a
							// format slot.
							value = string.Format(
								"[{0}]{1}[{0}]",
								name,
								realValue.Replace("[Value]", "{0}"));

							return value;
						}
					}
				}

				// Normal path, also taken when no override exists or the machine is not a
				// development computer.
				return LocalizationManager.Source.GetTranslation(name);
			}

			/// <summary>
			/// Every property below has the same shape: outside direct mode it asks
			/// GetResourceString for a key that usually matches the property name, otherwise it
			/// returns the generated resource member.
			/// </summary>
			public static string NewVersionAvailableGetInformation
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("NewVersionAvailableGetInformation");
					}

					return MsgResources.NewVersionAvailableGetInformation;
				}
			}

			/// <summary>
			/// This one and the other lbl and FrmSelectRDPDrives properties read from UIResources
			/// in direct mode, not from MsgResources.
			/// </summary>
			public static string lblDownloadingXKbOfYKb
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("lblDownloadingXKbOfYKb");
					}

					return UIResources.lblDownloadingXKbOfYKb;
				}
			}

			public static string UnableToFindTheDownloadedSetup
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("UnableToFindTheDownloadedSetup");
					}

					return MsgResources.UnableToFindTheDownloadedSetup;
				}
			}

			public static string UnableToFindThePath
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("UnableToFindThePath");
					}

					return MsgResources.UnableToFindThePath;
				}
			}

			public static string UnableToUpdateOtherInstanceRunning
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("UnableToUpdateOtherInstanceRunning");
					}

					return MsgResources.UnableToUpdateOtherInstanceRunning;
				}
			}

			public static string NewVersionAvailable
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("NewVersionAvailable");
					}

					return MsgResources.NewVersionAvailable;
				}
			}

			public static string VersionIsUpToDate
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("VersionIsUpToDate");
					}

					return MsgResources.VersionIsUpToDate;
				}
			}

			public static string VersionIsUpToDateMoreDownload
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("VersionIsUpToDateMoreDownload");
					}

					return MsgResources.VersionIsUpToDateMoreDownload;
				}
			}

			/// <summary>
			/// Installation path labels and application names come from BusinessResources in direct
			/// mode.
			/// </summary>
			public static string CiscoVPNInstallationPathLabel
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("CiscoVPNInstallationPathLabel");
					}

					return BusinessResources.CiscoVPNInstallationPathLabel;
				}
			}

			public static string CitrixInstallationPathApplicationName
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("CitrixInstallationPathApplicationName");
					}

					return BusinessResources.CitrixInstallationPathApplicationName;
				}
			}

			public static string CitrixInstallationPathLabel
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("CitrixInstallationPathLabel");
					}

					return BusinessResources.CitrixInstallationPathLabel;
				}
			}

			public static string ClosingCiscoVPNConnection
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("ClosingCiscoVPNConnection");
					}

					return MsgResources.ClosingCiscoVPNConnection;
				}
			}

			public static string ClosingSonicWallVPNConnection
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("ClosingSonicWallVPNConnection");
					}

					return MsgResources.ClosingSonicWallVPNConnection;
				}
			}

			public static string ClosingVPNConnection
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("ClosingVPNConnection");
					}

					return MsgResources.ClosingVPNConnection;
				}
			}

			public static string DoYouWantToQuit
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("DoYouWantToQuit");
					}

					return MsgResources.DoYouWantToQuit;
				}
			}

			/// <summary>
			/// The key carries a prefix that the direct-mode member lacks, so the key string and
			/// the resource member name must be changed separately.
			/// </summary>
			public static string FreInstallationPath_UnableToFindTheApplication
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("FreInstallationPath_UnableToFindTheApplication");
					}

					return MsgResources.UnableToFindTheApplication;
				}
			}

			/// <summary>
			/// Outside direct mode this reads the same key as the property above and returns the
			/// same text; only direct mode returns the WithDefault message.
			/// </summary>
			public static string FreInstallationPath_UnableToFindTheApplicationWithDefault
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("FreInstallationPath_UnableToFindTheApplication");
					}

					return MsgResources.UnableToFindTheApplicationWithDefault;
				}
			}

			public static string FrmSelectRDPDrives_DevicesThatIPlugInLater
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("FrmSelectRDPDrives_DevicesThatIPlugInLater");
					}

					return UIResources.FrmSelectRDPDrives_DevicesThatIPlugInLater;
				}
			}

			public static string FrmSelectRDPDrives_DiskDrives
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("FrmSelectRDPDrives_DiskDrives");
					}

					return UIResources.FrmSelectRDPDrives_DiskDrives;
				}
			}

			public static string FrmSelectRDPDrives_PlugAndPlayDevices
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("FrmSelectRDPDrives_PlugAndPlayDevices");
					}

					return UIResources.FrmSelectRDPDrives_PlugAndPlayDevices;
				}
			}

			public static string HpRGSInstallationPathLabel
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("HpRGSInstallationPathLabel");
					}

					return BusinessResources.HpRGSInstallationPathLabel;
				}
			}

			public static string InstallationPathApplicationsGroup
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("InstallationPathApplicationsGroup");
					}

					return BusinessResources.InstallationPathApplicationsGroup;
				}
			}

			public static string MstscInstallationPathLabel
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("MstscInstallationPathLabel");
					}

					return BusinessResources.MstscInstallationPathLabel;
				}
			}

			public static string OpeningCiscoVPNConnection
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("OpeningCiscoVPNConnection");
					}

					return MsgResources.OpeningCiscoVPNConnection;
				}
			}

			public static string OpeningSonicWallVPNConnection
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("OpeningSonicWallVPNConnection");
					}

					return MsgResources.OpeningSonicWallVPNConnection;
				}
			}

			public static string OpeningVPNConnection
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("OpeningVPNConnection");
					}

					return MsgResources.OpeningVPNConnection;
				}
			}

			public static string PingForVPN
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("PingForVPN");
					}

					return MsgResources.PingForVPN;
				}
			}

			public static string RealVNCInstallationPathLabel
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("RealVNCInstallationPathLabel");
					}

					return BusinessResources.RealVNCInstallationPathLabel;
				}
			}

			public static string RealVNCPlusInstallationPathLabel
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("RealVNCPlusInstallationPathLabel");
					}

					return BusinessResources.RealVNCPlusInstallationPathLabel;
				}
			}
            
			public static string SonicWallVPNInstallationPathLabel
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("SonicWallVPNInstallationPathLabel");
					}

					return BusinessResources.SonicWallVPNInstallationPathLabel;
				}
			}

			public static string TightVNCInstallationPathLabel
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("TightVNCInstallationPathLabel");
					}

					return BusinessResources.TightVNCInstallationPathLabel;
				}
			}

			public static string UltraVNCInstallationPathLabel
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("UltraVNCInstallationPathLabel");
					}

					return BusinessResources.UltraVNCInstallationPathLabel;
				}
			}

			public static string UnableToConnectCiscoVPN
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("UnableToConnectCiscoVPN");
					}

					return MsgResources.UnableToConnectCiscoVPN;
				}
			}

			public static string UnableToConnectCiscoVPNProfileNotSpecified
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("UnableToConnectCiscoVPNProfileNotSpecified");
					}

					return MsgResources.UnableToConnectCiscoVPNProfileNotSpecified;
				}
			}

			public static string UnableToConnectCiscoVPNWithArguments
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("UnableToConnectCiscoVPNWithArguments");
					}

					return MsgResources.UnableToConnectCiscoVPNWithArguments;
				}
			}

			public static string UnableToConnectSonicWallVPN
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("UnableToConnectSonicWallVPN");
					}
					return MsgResources.UnableToConnectSonicWallVPN;
				}
			}

			/// <summary>
			/// Key and member name match here as well, so renaming either one needs both the key
			/// string and the property updated.
			/// </summary>
			public static string UnableToConnectSonicWallVPNMissingProfileParameter
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("UnableToConnectSonicWallVPNMissingProfileParameter");
					}
					return MsgResources.UnableToConnectSonicWallVPNMissingProfileParameter;
				}
			}

			public static string UnableToConnectVPNWithParameter
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("UnableToConnectVPNWithParameter");
					}
					return MsgResources.UnableToConnectVPNWithParameter;
				}
			}

			public static string UnableToDisconnectCiscoVPN
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("UnableToDisconnectCiscoVPN");
					}
					return MsgResources.UnableToDisconnectCiscoVPN;
				}
			}

			public static string UnableToDisconnectSonicWallVPN
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("UnableToDisconnectSonicWallVPN");
					}
					return MsgResources.UnableToDisconnectSonicWallVPN;
				}
			}

			public static string UnableToDisconnectVPNWithRasdial
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("UnableToDisconnectVPNWithRasdial");
					}
					return MsgResources.UnableToDisconnectVPNWithRasdial;
				}
			}

			/// <summary>
			/// Same key-or-member pattern; the key string must stay equal to the resource entry
			/// name for key lookups to find it.
			/// </summary>
			public static string UnableToOpenCommunicationSessionContinue
			{
				get
				{
					if (!DirectMode)
					{
 						return GetResourceString("UnableToOpenCommunicationSessionContinue");
					}
					return MsgResources.UnableToOpenCommunicationSessionContinue;
				}
			}

			public static string UnableToOpenVPNContinue
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("UnableToOpenVPNContinue");
					}
					return MsgResources.UnableToOpenVPNContinue;
				}
			}

			public static string lblApplicationIsReady
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("lblApplicationIsReady");
					}
					return UIResources.lblApplicationIsReady;
				}
			}

			public static string lblPleaseDontSpecifyExecutableName
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("lblPleaseDontSpecifyExecutableName");
					}
					return UIResources.lblPleaseDontSpecifyExecutableName;
				}
			}

			public static string lblUnableToFindApplication
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("lblUnableToFindApplication");
					}
					return UIResources.lblUnableToFindApplication;
				}
			}

			/// <summary>
			/// Last of the message properties; new ones should copy this shape and pick the
			/// resource class that owns the entry.
			/// </summary>
			public static string lblUnableToFindApplicationWithDefaultConfiguration
			{
				get
				{
					if (!DirectMode)
					{
						return GetResourceString("lblUnableToFindApplicationWithDefaultConfiguration");
					}
					return UIResources.lblUnableToFindApplicationWithDefaultConfiguration;
				}
			}
		}

		//--------------------------------------------------------------------------------------------------------

		public class ApplicationLocalizationSource : LocalizationSource
		{
			public ApplicationLocalizationSource()
			{
			}

			/// <summary>
			/// Writes one silent error listing untranslated controls, and does so only on
			/// development computers with a non-empty array. Duplicates are removed, then each
			/// control name is swapped for its fallback code when one exists. Duplicates are
			/// removed again because that swap can make separate items equal.
			/// </summary>
			public static void ShowAndroidTranslationErrors(AndroidTranslationErrorItem[] translationErrorItems)
			{
				if (LocalizationSource.IsDevelopmentComputer)
				{
					if (!ArrayUtils.IsNullOrEmpty(translationErrorItems))
					{
						// Distinct relies on the item type's own equality to decide which entries
						// are the same.
						translationErrorItems = translationErrorItems.Distinct().ToArray();

						// The lambda assigns ControlName on each item in place, so the second
						// Distinct compares the remapped names.
						translationErrorItems.ForEach(p => { 
							var code = LocalizationSource.GetFallbackCode(p.ControlName); 
							
							if (!string.IsNullOrEmpty(code)) 
							{ 
								p.ControlName = code; 
							} 
						});

						translationErrorItems= translationErrorItems.Distinct().ToArray();

						StringBuilder builder = new StringBuilder();

						// The first group lists items whose name differs from their default text.
						foreach (var translationErrorItem in translationErrorItems)
						{
							if (translationErrorItem.ControlName != translationErrorItem.DefaultText)
							{
								// With a null Parent, a line reads like Name="btnOk" Type="Button"
								// Page="NONE".
								var code = string.Format("Name=\"{0}\" Type=\"{1}\" Page=\"{2}\"", translationErrorItem.ControlName, translationErrorItem.ControlType, translationErrorItem.Parent ?? "NONE");

								builder.AppendLine(code);
							}
						}

						// The second group holds items whose name equals their default text. It
						// comes after a single separator, which is written only when at least one
						// such item exists.
						var defaultCodeAdded = false;

						foreach (var translationErrorItem in translationErrorItems)
						{
							if (translationErrorItem.ControlName == translationErrorItem.DefaultText)
							{
								var code = string.Format("Name=\"{0}\" Type=\"{1}\" Page=\"{2}\"", translationErrorItem.ControlName, translationErrorItem.ControlType, translationErrorItem.Parent ?? "NONE");

								if (!defaultCodeAdded)
								{
									builder.AppendLine("\n===========================================\n");

									defaultCodeAdded = true;
								}

								builder.AppendLine(code);
							}
						}

						// The whole report goes out as one log entry rather than one entry per
						// item.
						Kernel.LogService.LogSilentError(builder.ToString());
					}
				}
			}

			/// <summary>
			/// A null code gives null. A code starting with "iOSPositive" or "AndroidNeutral" is
			/// not looked up: the text after the prefix is returned with its escape tokens decoded.
			/// Any other code goes to the base lookup with the given culture.
			/// </summary>
			public override string GetTranslationWithNull(string code, System.Globalization.CultureInfo cultureInfo)
			{
				if (code == null)
				{
					return null;
				}

				if (code.StartsWith("iOSPositive"))
				{
					return FormatiOSTranslation(code, "iOSPositive");
				}

				// For "AndroidNeutral OK__DoubleSpace__Go" the result is "OK  Go".
				if (code.StartsWith("AndroidNeutral") || code.StartsWith("iOSPositive"))
				{
					return FormatiOSTranslation(code, "AndroidNeutral");
				}

				return base.GetTranslationWithNull(code, cultureInfo);
			}

			/// <summary>
			/// Exposes the inherited CanTranslateControl check so the static IsTranslateControl can
			/// reach it through mSource.
			/// </summary>
			public bool IsCanTranslateControl(IControlWrapper control)
			{
				return CanTranslateControl(control);
			}

			/// <summary>
			/// Trims the prefix from the start, then trims surrounding whitespace, then replaces
			/// the literal escape tokens. For example, "Save__DoubleUnderscore__As" becomes
			/// "Save_As" and "__TrippleSpace__" becomes three spaces.
			/// </summary>
			private string FormatiOSTranslation(string text, string removeString)
			{
				text = text.TrimStart(removeString).Trim();
				text = text.Replace("__DoubleUnderscore__", "_");
				text = text.Replace("__DoubleSpace__", "  ");
				text = text.Replace("__TrippleSpace__", "   ");

				return text;
			}
		}

		//--------------------------------------------------------------------------------------------------------

		public class LanguageInfo
		{
			/// <summary>
			/// Text is the fallback display name (an English culture name), CultureName is the code
			/// used to build the culture, and Version is empty for hardcoded entries.
			/// </summary>
			public LanguageInfo(string text, string cultureName, string version)
			{
				Text = text;
				CultureName = cultureName;
				Version = version;
			}

			public string CultureName { get; private set; }

			public string Text { get; private set; }

			public string Version { get; private set; }

			/// <summary>
			/// Looks up a localized language name in BusinessResources under "LanguageName_" plus
			/// the culture name, with dots replaced by double underscores. For "pt-BR" the key is
			/// "LanguageName_pt-BR". A missing or empty entry returns Text and prints a console
			/// note on development computers only.
			/// </summary>
			public override string ToString()
			{
				string key = "LanguageName_" + CultureName.Replace(".", "__");

				string text = BusinessResources.ResourceManager.GetString(key);

				if (string.IsNullOrEmpty(text))
				{
					if (SystemManager.IsDevelopmentComputer)
					{
						Console.WriteLine(string.Format("Missing language name {0} ({1})", key, Text));
					}

					return Text;
				}

				return text;
			}
		}

		//--------------------------------------------------------------------------------------------------------

		public static List<LanguageInfo> HardcodedLanguageInfos
		{
			get
			{
				// The list is built on the first read and the same instance is returned after
				// that, so callers that modify it change what later readers see.
				if (mHardcodedLanguageInfos == null)
				{
					mHardcodedLanguageInfos = new List<LanguageInfo>();

					// Short codes pass through CreateCultureInfo, so "zh" yields the zh-CN
					// culture's EnglishName as Text while CultureName keeps "zh".
					string[] languages = new string[]
					{
						"cs",
						"de",
						"es",
						"fr",
						"hi",
						"hr",
						"id",
						"pt-BR",
						"sr-Latn",
						"tr",
						"uk",
						"vi",
						"zh"
					};

					foreach (var language in languages)
					{
						CultureInfo info = LocalizationManager.CreateCultureInfo(language);

						mHardcodedLanguageInfos.Add(new LanguageInfo(info.EnglishName, language, string.Empty));
					}

					// Entries are sorted ordinally by English name, and English is inserted at
					// index 0 after sorting so that it always comes first.
					mHardcodedLanguageInfos.Sort((x, y) => { return String.CompareOrdinal(x.Text, y.Text); });

					mHardcodedLanguageInfos.Insert(0, new LanguageInfo("English", "en", string.Empty));
				}

				return mHardcodedLanguageInfos;
			}
		}

		//--------------------------------------------------------------------------------------------------------

		public static bool SupportLocalization
		{
			get
			{
				// Always true on this platform.
				return true;
			}
		}

		//--------------------------------------------------------------------------------------------------------

		public static CultureInfo CurrentCulture
		{
			get
			{
				// Returns the calling thread's culture, so it matches CurrentLanguage only on a
				// thread where the setter ran, unless culture is set elsewhere.
				return CultureInfo.CurrentCulture;
			}
		}

		//--------------------------------------------------------------------------------------------------------

		public static string CurrentDateFormat
		{
			get
			{
				return CurrentCulture.DateTimeFormat.ShortDatePattern;
			}
		}

		//--------------------------------------------------------------------------------------------------------

		public static string CurrentDateTimeFormat
		{
			get
			{
				// Short date pattern and short time pattern of the current culture, joined by one
				// space.
				return CurrentCulture.DateTimeFormat.ShortDatePattern + " " + CurrentCulture.DateTimeFormat.ShortTimePattern;
			}
		}

		//--------------------------------------------------------------------------------------------------------

		public static string CurrentLanguage
		{
			get
			{
				// Reads straight from the stored options, so it can differ from the thread culture
				// if the options were changed without going through this setter.
				return OptionManager.Options.CurrentLanguage;
			}
			set
			{
				// The option must be stored first because CreateCurrentCultureInfo reads the
				// language back from the options.
				OptionManager.Options.CurrentLanguage = value;

				CultureInfo newCulture = CreateCurrentCultureInfo();

				// Only the first culture applied through this setter is kept as the initial
				// culture; later changes leave it alone.
				if (mInitialCultureInfo == null)
				{
					mInitialCultureInfo = newCulture;
				}

				// Both formatting and UI culture change, and only on the calling thread.
				System.Threading.Thread.CurrentThread.CurrentCulture = newCulture;
				System.Threading.Thread.CurrentThread.CurrentUICulture = newCulture;

				// Descriptors are notified only once the UI service is initialized, so a language
				// set earlier during startup does not reach them here.
				if (UIService.Initialized)
				{
					// Reload all protocol callbacks, to translate protocol specific settings
					foreach (ConnectionTypeDescriptor descriptor in ApplicationManager.Agent.ConnectionTypeDescriptors)
					{
						descriptor.CultureChanged();
					}
				}
			}
		}

		//--------------------------------------------------------------------------------------------------------

		public static string CurrentTimeFormat
		{
			get
			{
				return CurrentCulture.DateTimeFormat.ShortTimePattern;
			}
		}

		//--------------------------------------------------------------------------------------------------------

		public static CultureInfo InitialCultureInfo
		{
			// Null until CurrentLanguage is set for the first time.
			get { return mInitialCultureInfo; }
		}

		//--------------------------------------------------------------------------------------------------------

		public static List<LanguageInfo> LanguageInfos
		{
			// Filled once by the static constructor; the mutable list itself is returned.
			get { return mLanguageInfos; }
		}

		//--------------------------------------------------------------------------------------------------------

		public static CultureInfo OriginalCultureInfo
		{
			// The thread culture captured during type initialization, before any language from the
			// options is applied.
			get { return mOriginalCultureInfo; }
		}

		//--------------------------------------------------------------------------------------------------------

		public static LocalizationSource Source
		{
			get { return mSource; }
		}

		//--------------------------------------------------------------------------------------------------------

		public const string ValueTag = "[Value]";

		//--------------------------------------------------------------------------------------------------------

		private static List<LocalizationManager.LanguageInfo> mHardcodedLanguageInfos;
		/// <summary>
		/// Gets sorted entries from language folders, with English at index 0, once the static
		/// constructor finishes.
		/// </summary>
		private static readonly List<LanguageInfo> mLanguageInfos = new List<LanguageInfo>();
		/// <summary>
		/// Static field initializers run before the static constructor body, so this holds the
		/// culture that was in place when the type was first used.
		/// </summary>
		private static readonly CultureInfo mOriginalCultureInfo = Thread.CurrentThread.CurrentCulture;
		/// <summary>
		/// Created with no resource managers; Initialize registers them, so key lookups before that
		/// find nothing registered here.
		/// </summary>
		private static readonly ApplicationLocalizationSource mSource = new ApplicationLocalizationSource();
		private static CultureInfo mInitialCultureInfo;

		//--------------------------------------------------------------------------------------------------------

		static LocalizationManager()
		{
			// Folder entries are added first; sorting and inserting English must come after, or
			// English would not stay at index 0.
			LoadAssemblys();

			// Should always be last
			{
				mLanguageInfos.Sort((x, y) => { return String.CompareOrdinal(x.Text, y.Text); });
				// English carries the executing assembly's version, while the other entries use
				// the version of the file found in their folder.
				mLanguageInfos.Insert(0, new LanguageInfo("English", "en", Assembly.GetExecutingAssembly().GetName().Version.ToString()));
			}
		}

		//--------------------------------------------------------------------------------------------------------

		public static CultureInfo CreateCultureInfo(string language)
		{
			// Maps a language code to a CultureInfo. A null or empty code gives "en". Listed short
			// codes, matched without regard to case, map to fixed specific cultures. Any other
			// name is built with user overrides, and a neutral culture is widened with
			// CreateSpecificCulture, so "de" becomes de-DE. Any exception, such as an unknown
			// name, falls back to "en".
			CultureInfo info;

			try
			{
				if (string.IsNullOrEmpty(language))
				{
					info = new CultureInfo("en");
				}
				else
				{
					string strLanguageUpper = language.ToUpper();

					// The upper-cased value is used only for matching; the default branch builds
					// the culture from the original string.
					switch (strLanguageUpper)
					{
						case "TH":
							{
								info = new CultureInfo("th-TH", true);
								break;
							}

						case "VI":
							{
								info = new CultureInfo("vi-VN", true);
								break;
							}

						case "ZH":
							{
								info = new CultureInfo("zh-CN", true);

								break;
							}

						case "ZH-TW":
							{
								info = new CultureInfo("zh-TW", true);
								break;
							}

						case "ZH-HK":
							{
								info = new CultureInfo("zh-HK", true);
								break;
							}

						case "KO":
							{
								info = new CultureInfo("ko-KR", true);
								break;
							}

						case "HU-HU":
							{
								info = new CultureInfo("hu-HU", true);
								break;
							}

						case "UK-UA":
							{
								info = new CultureInfo("uk-UA", true);
								break;
							}

						case "TR":
							{
								info = new CultureInfo("tr-TR", true);
								break;
							}

						case "ST-SR-LATN":
							{
								info = new CultureInfo("sr-Latn", true);
								break;
							}

						case "PT-BR":
							{
								info = new CultureInfo("pt-BR", true);
								break;
							}

						case "PL":
							{
								info = new CultureInfo("pl-PL", true);
								break;
							}

						// "NB" maps to the "no" culture, and "GR" below maps to "el".
						case "NB":
							{
								info = new CultureInfo("no", true);
								break;
							}

						case "GR":
							{
								info = new CultureInfo("el", true);
								break;
							}

						case "VI-VN":
							{
								info = new CultureInfo("vi-VN", true);
								break;
							}

						default:
							{
								CultureInfo informationToCheck = new CultureInfo(language, true);

								// A specific culture such as "fr-CA" is kept as it is, and only
								// neutral ones are widened.
								if (!informationToCheck.IsNeutralCulture)
								{
									info = informationToCheck;
								}
								else
								{
									info = CultureInfo.CreateSpecificCulture(informationToCheck.Name);
								}

								break;
							}
					}
				}
			}
			catch
			{
				// Unknown names land here, so callers always get a culture and never an exception.
				info = new CultureInfo("en", true);
			}

			return info;
		}

		//--------------------------------------------------------------------------------------------------------

		public static string GetEntryCountLabel(int length)
		{
			// Plural label only for more than one: 2 gives "2 " plus the plural label, while 1, 0
			// and negatives use the singular label.
			if (length > 1)
				return length + " " + UIResources.lblEntriesCountLabel;
			else
				return length + " " + UIResources.lblEntryCountLabel;
		}

		//--------------------------------------------------------------------------------------------------------

		public static string GetEntryCountLabel(int count, int total)
		{
			// When all entries are shown, the plain count label is used. Otherwise count 3 of
			// total 10 fills the lblXofYZ format with 3, 10 and the plural label.
			if (count == total)
			{
				return GetEntryCountLabel(count);
			}

			return String.Format(UIResources.lblXofYZ, count, total, UIResources.lblEntriesCountLabel);
		}

		//--------------------------------------------------------------------------------------------------------

		public static string GetEnumText<T>(T enumValue)
		{
			// Dots become double underscores, the same key form used for language names, so "A.B"
			// looks up a key ending in "A__B".
			string enumValueString = enumValue.ToString().Replace(".", "__"); // Android, but since all platform use the same method

			string key = typeof(T).Name;

			// The key is the type name, an underscore, then the value: a value Rdp of an enum
			// named ConnectionType gives "ConnectionType_Rdp".
			string value = Source.GetTranslationWithNull(string.Format("{0}_{1}", key, enumValueString));

			if (!string.IsNullOrEmpty(value))
			{
				return value;
			}

			// For a nullable T, typeof(T).Name is the generic Nullable name, so the first lookup
			// misses and a second one uses the underlying enum name.
			if (Nullable.GetUnderlyingType(typeof(T)) != null)
			{
				key = Nullable.GetUnderlyingType(typeof(T)).Name;

				value =Source.GetTranslationWithNull(string.Format("{0}_{1}", key, enumValueString));

				if (!string.IsNullOrEmpty(value))
				{
					return value;
				}
			}

			// With no translation under either key, the raw ToString text is returned undecoded,
			// with dots intact.
			value = enumValue.ToString();

			return value;
		}

		//--------------------------------------------------------------------------------------------------------

		public static string GetUIText(string name, bool allowNull = false)
		{
			// An empty translation counts as missing. It gives null when allowNull is set,
			// otherwise the key itself, so the UI shows the key instead of blank text.
			string text = Source.GetTranslationWithNull(name);

			if (string.IsNullOrEmpty(text))
			{
				if (allowNull)
				{
					return null;
				}

				text = name;
			}

			return text;
		}

		//--------------------------------------------------------------------------------------------------------

		public static string GetUIToolTip(string name)
		{
			// Tries name + ".TipText" first, then "MRUTip" plus the name minus its first three
			// characters, so "btnSave" tries "MRUTipSave". Names of three characters or fewer skip
			// the second try, and if neither key is found the name itself is returned.
			string text = GetUIText(name + ".TipText", true);

			if (string.IsNullOrEmpty(text))
			{
				text = name.Length > 3 ? GetUIText("MRUTip" + name.Substring(3), true) : null;

				if (string.IsNullOrEmpty(text))
				{
					return name;
				}
			}

			return text;
		}

		//--------------------------------------------------------------------------------------------------------

		public static string GetYesNo(bool value)
		{
			if (value)
			{
				return UIResources.lblYes;
			}
			else
			{
				return UIResources.lblNo;
			}
		}

		//--------------------------------------------------------------------------------------------------------

		public static void Initialize()
		{
			// Must run before key-based lookups so that the shared default source and the
			// development flag are in place.
			LocalizationSource.Default = Source;
			LocalizationSource.IsDevelopmentComputer = SystemManager.IsDevelopmentComputer;

			// Common resource sets are registered first and the Android-specific sets after them,
			// in this order.
			Source.RegisterResourceManager(UIResources.ResourceManager);
			Source.RegisterResourceManager(MsgResources.ResourceManager);
			Source.RegisterResourceManager(BusinessResources.ResourceManager);
		
			Source.RegisterResourceManager(UIResources_Android.ResourceManager);
			Source.RegisterResourceManager(MsgResources.ResourceManager);
			Source.RegisterResourceManager(BusinessResources_Android.ResourceManager);
		}

		//--------------------------------------------------------------------------------------------------------

		public static bool IsExcluded(IControlWrapper control)
		{
			// A missing wrapper or a wrapper with no control counts as excluded, as does a Tag
			// equal to "ExcludeL10N" in any letter case.
			if (control == null || control.Control == null)
			{
				return true;
			}

			if (StringUtils.AreCaseInsensitiveEquals(control.Tag, "ExcludeL10N"))
			{
				return true;
			}

			return false;
		}

		//--------------------------------------------------------------------------------------------------------

		public static bool IsTranslateControl(IControlWrapper control)
		{
			// Short-circuit order means the source check never receives a null or excluded
			// control.
			return !IsExcluded(control) && mSource.IsCanTranslateControl(control);
		}

		//--------------------------------------------------------------------------------------------------------

		public static string TranslateEnum<T>(T enumValue)
		{
			// Same result as GetEnumText, kept as a second entry point.
			return GetEnumText<T>(enumValue);
		}

		//--------------------------------------------------------------------------------------------------------

		private static CultureInfo CreateCurrentCultureInfo()
		{
			// Reads the language from the options, so the CurrentLanguage setter must store the
			// value before calling this.
			return CreateCultureInfo(OptionManager.Options.CurrentLanguage);
		}

		//--------------------------------------------------------------------------------------------------------

		private static void LoadAssemblys()
		{
			// Treats each subfolder of the application directory as a language. A folder counts
			// when it holds the lower-cased application name plus ".resources.dll", or else the
			// executable named after the application without spaces. Folder "fr" for an
			// application named "Foo" is checked for "foo.resources.dll".
			using (DebugStopwatchManager.Create("LocalizationManager.LoadAssemblys", true))
			{
				foreach (string directory in Directory.GetDirectories(FileManager.ApplicationDirectory))
				{
					// The try sits inside the loop, so a failing folder is only logged at debug
					// level and the remaining folders are still scanned.
					try
					{
						if (string.IsNullOrEmpty(directory))
						{
							continue;
						}

						string path = System.IO.Path.Combine(directory, ApplicationManager.ApplicationName.ToLower() + ".resources.dll");

						if (!File.Exists(path))
						{
							path = System.IO.Path.Combine(directory, ApplicationManager.Descriptor.ApplicationNameNoSpace + ".exe");

							if (!File.Exists(path))
							{
								continue;
							}
						}

						string version = FileUtils.GetFileVersion(path);

						// A file without a readable version is skipped and does not appear in the
						// language list.
						if (String.IsNullOrEmpty(version))
						{
							continue;
						}

						string name = System.IO.Path.GetFileName(directory);

						if (!string.IsNullOrEmpty(name))
						{
							// The folder name is the culture code. A name that is not a culture
							// falls back to English in CreateCultureInfo, so its entry shows
							// "English" as Text but keeps the folder name as CultureName.
							CultureInfo information = LocalizationManager.CreateCultureInfo(name);

							mLanguageInfos.Add(new LanguageInfo(information.EnglishName, name, version));
						}
					}
					catch (Exception ex)
					{
						LogManager.LogDebug(ex);
					}
				}
			}
		}
	}
}
