/*
 * Checks a connection's settings against what the Android client can open and turns the findings
 * into a user-facing message. GetCompatibilityReport fills a CompatibilityReport with Warning and
 * Error results for RDP connections, Web connections and the linked credential connection.
 * GenerateErrorMessage then takes its heading from the report's LowestCompatibilityLevel. It
 * follows that heading with the error descriptions, or with the warning descriptions when there
 * are no errors.
 */
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Services.Android.Utils.CompatibilityUtils;
using Type = System.Type;
using System.Linq;
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Services.Android.Utils.CompatibilityUtils
{
	public static class CompatibilityUtils
	{
		#region Methods

		public static string GenerateErrorMessage(CompatibilityReport report)
		{
			var errorMessage = string.Empty;
			// SilentWarning matches no case, so the heading stays empty and only the lists below
			// can add text.
			switch (report.LowestCompatibilityLevel)
			{
			    case CompatibilityLevel.FullCompatibility :
                    errorMessage += MsgResources.NoCompatibilityIssuesWereFound;
			        return errorMessage;
			    case CompatibilityLevel.Warning :
                    errorMessage += MsgResources.SomeSettingsConnectionMayNotSupported;
			        break;
			    case CompatibilityLevel.Error :
                    errorMessage += MsgResources.ConnectionCannotOpenedCurrentConfiguration;
			        break;
			}

		    var errors = report.Results.Where(c => c.CompatibilityLevel == CompatibilityLevel.Error).ToList();
			
			// When errors exist, only they are listed and warnings are left out. For example, one
			// Error and one Warning give the error heading, the error label and a single bullet.
			if (errors.Count > 0)
			{
				errorMessage += "\n" + MsgResources.ErrorColon;
			    foreach (var result in errors)
			    {
			        errorMessage += "\n- " + result.ErrorDescription;
			    }
			    return errorMessage;
			}

            // SilentWarning results never appear in the message text.
            var warnings = report.Results.Where(c => c.CompatibilityLevel == CompatibilityLevel.Warning).ToList();
            if (warnings.Count > 0)
            {
                errorMessage += "\n" + MsgResources.Warning + ":";
                foreach (var result in warnings)
                {
                    errorMessage += "\n- " + result.ErrorDescription;
                }
            }
            return errorMessage;
        }

		public static CompatibilityReport GetCompatibilityReport(Connection connection)
		{
			var report = new CompatibilityReport();
		    
            // A connection that is not a session type gets an empty report, which reads as
            // FullCompatibility.
            if (!ConnectionDefinitionManager.IsSessionType(connection, false))
			{
				return report;
			}

		    if (connection.ConnectionType == ConnectionType.RDP)
		    {
		        // The Azure check is independent of the sub-mode check below, so an Azure
		        // file-link RDP connection yields both a Warning and an Error.
		        if (connection.RDP.RDPType == RDPType.Azure)
		        {
		            report.Results.Add(new CompatibilityResult(CompatibilityLevel.Warning, GetNotSupportedText(UIResources.gbAzureRDPType, MsgResources.ConnectionWillOpenedAsNormalRDPSession)));
		        }

		        if (connection.SubMode == (int) Modes.FileLink)
		        {
		            report.Results.Add(new CompatibilityResult(CompatibilityLevel.Error, GetNotSupportedText(UIResources.gbRDPFileLinkConfiguration, MsgResources.PleaseUseRDPConfiguredInstead)));
		        }
		        else if (connection.SubMode == (int)Modes.EmbeddedFile)
                {
                    var text = GetNotSupportedText(UIResources.gbEmbeddedRDPFileConfiguration, MsgResources.PleaseUseRDPConfiguredInstead);
                    report.Results.Add(new CompatibilityResult(CompatibilityLevel.Error, text));
                }
		    }

		    if (connection.ConnectionType == ConnectionType.Web)
		    {
                // The ILO2 error applies unless the display mode is External and the option to
                // open such web sessions in an external browser is turned on.
                if (connection.DisplayMode != ConnectionDisplayMode.External || ! OptionManager.Options.OpenWebSessionsInExternalBrowserWhenDisplayModeIsExternal)
                {
                    if (connection.ILO.Version == ILOVersion.ILO2)
                    {
                        report.Results.Add(new CompatibilityResult(CompatibilityLevel.Error, GetNotSupportedText(UIResources.lblIlo2)));
                    }
                }
		    }

		    // Results from the referenced credential connection are merged into the same list, so
		    // its errors also lower this report's level. When no connection matches, nothing is
		    // added.
		    var credentialConnection = ConnectionManager.FindConnection(connection.CredentialConnectionID);
		    if (credentialConnection != null)
		    {
		        report.Results.AddRange(GetCredentialConnectionCompatibilityReport(credentialConnection));
		    }
		    return report;
		}

		private static string GetNotSupportedText(string option, string nextStep = "", bool shouldOpen = false)
		{
		    // Every call in this class leaves shouldOpen false, so this first format string is the
		    // one used; option and nextStep fill its two placeholders.
		    if (!shouldOpen)
		    {
		        return String.Format(MsgResources.XAreIsSupportedOnAndroidAtThisTimeY, option, nextStep);
		    }
		    return String.Format(MsgResources.XAreNotSupportedOnAndroidAtThisTimeY, option, nextStep);
		}

		private static List<CompatibilityResult> GetCredentialConnectionCompatibilityReport(Connection connection)
		{
		    var report = new List<CompatibilityResult>();

            // Only LastPass credentials are checked. Redirect mode is tested first, so a Redirect
            // connection reports a single error even if it also uses Yubikey.
            if (connection.Credentials.CredentialType == CredentialResolverConnectionType.LastPass)
			{
				if (connection.Credentials.LastPassMode == LastPassModeType.Redirect)
				{
					report.Add(new CompatibilityResult(CompatibilityLevel.Error, GetNotSupportedText(UIResources.lblLastPassCredentialsRedirection)));
				}
				else if (connection.Credentials.LastPassTwoFactorAuthenticationMode == LastPassTwoFactorAuthenticationType.Yubikey)
				{
					report.Add(new CompatibilityResult(CompatibilityLevel.Error, GetNotSupportedText(UIResources.lblLastPassYubikeyAuthentication)));
				}
			}
			return report;
		}

		#endregion
	}
}
