/*
 * Builds the information table for an RDMO connection data source by writing rows into a
 * StringBuilder through DataSourceInformationManager. AddDetails asks the parent's client once for
 * the data source info and detail info, then writes sections in a fixed order: identity, offline
 * settings, permissions, usage bars, and subscription and license. GetProgressDisplayText builds
 * the caption shown next to each usage bar, and GetSubscriptionText builds the subscription label.
 * Every row is written between BeginTable and EndTable, so new rows must be added inside that
 * span.
 */
using System;
using System.Text;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using IxdaZo;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Gives the information view of an RDMO connection the rows specific to that source, on top of
    /// the InformationSubDataSource base.
    /// </summary>
    public class RDMOInformationSubDataSource : InformationSubDataSource
    {
        public RDMOInformationSubDataSource()
        {
        }

        // /////////////////////////////////////////////////////////////////////////////
        // Add To Information Table
        // /////////////////////////////////////////////////////////////////////////////
        #region Overrides

        protected static string GetProgressDisplayText(int value, int maxValue, DataSourceInfoUnitDisplayType unitDisplayType)
        {
            // Starts empty, so a unit type that no branch handles returns an empty caption.
            var progressDisplayText = string.Empty;

            if (unitDisplayType == DataSourceInfoUnitDisplayType.Percent || unitDisplayType == DataSourceInfoUnitDisplayType.PercentFile)
            { 
                // A maximum of zero or less shows 0% instead of dividing by it.
                if (maxValue <= 0)
                {
                    progressDisplayText = string.Format("{0}%", 0);
                }
                else
                {
                    // Decimal division keeps the fraction, so a value of 1 with a maximum of 4
                    // gives 25 followed by a percent sign.
                    progressDisplayText = string.Format("{0}%", ((decimal)value / maxValue * 100));
                }
                if (unitDisplayType == DataSourceInfoUnitDisplayType.PercentFile)
                {
                    // PercentFile puts a space between the percent part and the size part that
                    // follows.
                    progressDisplayText += " ";
                }
            }

            // Appends to any percent text. PercentFile with 1 of 4 gives the percent, a space,
            // then "(size of 1 / size of 4)".
            if (unitDisplayType == DataSourceInfoUnitDisplayType.File || unitDisplayType == DataSourceInfoUnitDisplayType.PercentFile)
            {
                // A value of zero or less prints a plain "0". The maximum is always passed through
                // the kilobyte formatter.
                progressDisplayText += string.Format("({0} / {1})", (value <= 0 ? "0" : Daldevel.Utils.StringUtils.FormatKiloByteToString(value)), Daldevel.Utils.StringUtils.FormatKiloByteToString(maxValue));
                if (unitDisplayType == DataSourceInfoUnitDisplayType.PercentFile)
                {
                    // This leaves a trailing space on every PercentFile caption.
                    progressDisplayText += " ";
                }
            }

            if (unitDisplayType == DataSourceInfoUnitDisplayType.Unit)
            {
                // Unit and GB assign instead of append, so they replace any earlier text. Unit
                // with 3 of 10 gives "(3 / 10)".
                progressDisplayText = string.Format("({0} / {1})", value, maxValue);
            }

            if (unitDisplayType == DataSourceInfoUnitDisplayType.GB)
            {
                progressDisplayText = string.Format("{0} GB", value);
            }

            return progressDisplayText;
        }

        protected override void AddDetails(StringBuilder sb, OfflineMode offlineMode, string offlineFilePath, string department)
        {
            var rdmoConnectionDataSource = Parent as RDMOConnectionDataSource;
            // Only an RDMO connection parent has the client these rows come from. With any other
            // parent, nothing is written.
            if (rdmoConnectionDataSource == null)
            {
                return;
            }

            // Both info objects are fetched once here and read by every row below.
            var info = rdmoConnectionDataSource.Client.GetDataSourceInfo();
            var detailInfo = rdmoConnectionDataSource.Client.GetDataSourceDetailInfo();

            DataSourceInformationManager.AddHeader(sb, UIResources.mnuMyDataSourceInfo, UIResources.lblInformation);

            DataSourceInformationManager.BeginTable(sb, null, "Information", "InformationTable", null);

            DataSourceInformationManager.AddRow(sb, UIResources.lblName, info.Name);
            DataSourceInformationManager.AddRow(sb, UIResources.gbDataSourceType, LocalizationManager.GetEnumText(DataSourceManager.DataSource.DataSourceType));
            DataSourceInformationManager.AddRow(sb, UIResources.lblDescription, info.Description);
            // The offline row also carries the offline file's formatted size and its path.
            DataSourceInformationManager.AddRow(sb, UIResources.lblOfflineMode, LocalizationManager.GetEnumText(offlineMode), FormatManager.FormatFileSize(OfflineManager.OfflineFileSize(Parent)), offlineFilePath);

            // The four-space prefix indents the next three rows under the offline row, in both the
            // label and the value.
            const string offlinePrefix = "    ";
            DataSourceInformationManager.AddRow(sb, offlinePrefix + UIResources.lblDataSourceSettings, offlinePrefix + LocalizationManager.GetEnumText(ConnectionManager.DataSourceSettings.OfflineMode));
            DataSourceInformationManager.AddRow(sb, offlinePrefix + UIResources.lblUserSettings, offlinePrefix + LocalizationManager.GetEnumText(SecurityManager.CustomSecurity.OfflineMode));

			// With UserChoice or Disable, the config row shows the session caching type. Any other
			// mode is shown as is.
			if(Parent.OfflineMode == OfflineMode.UserChoice || Parent.OfflineMode == OfflineMode.Disable)
				DataSourceInformationManager.AddRow(sb, offlinePrefix + UIResources.lblDataSourceConfig, offlinePrefix + LocalizationManager.GetEnumText(Parent.SessionCachingType));
			else
				DataSourceInformationManager.AddRow(sb, offlinePrefix + UIResources.lblDataSourceConfig, offlinePrefix + LocalizationManager.GetEnumText(Parent.OfflineMode));

            DataSourceInformationManager.AddRow(sb, 3);

            DataSourceInformationManager.AddRow(sb, UIResources.lblIsEnabled, info.IsEnabled);
            DataSourceInformationManager.AddRow(sb, UIResources.lblIsOwner, detailInfo.IsOwner);
            DataSourceInformationManager.AddRow(sb, UIResources.lblIsAdministrator, detailInfo.IsAdministrator);
            DataSourceInformationManager.AddRow(sb, UIResources.lblAllowSharing, info.AllowSharing);
            DataSourceInformationManager.AddRow(sb, UIResources.lblAllowAttachments, info.AllowAttachments);
            DataSourceInformationManager.AddRow(sb, UIResources.lblAllowConnectionsLogs, info.AllowConnectionLogs);

            DataSourceInformationManager.AddRow(sb, 3);

            // Each bar gets a double percentage, while its caption gets the raw count and maximum.
            // For example, 3 sessions of 10 gives 30 and "(3 / 10)".
            var percent = (info.ConnectionCount * 100.0 / info.MaxConnectionCount);
            var display = GetProgressDisplayText(info.ConnectionCount, info.MaxConnectionCount, DataSourceInfoUnitDisplayType.Unit);
            DataSourceInformationManager.AddRowBarChart(sb, UIResources.lblSessions, percent, display);

            percent = (info.UserCount * 100.0 / info.MaxUserCount);
            display = GetProgressDisplayText(info.UserCount, info.MaxUserCount, DataSourceInfoUnitDisplayType.Unit);
            DataSourceInformationManager.AddRowBarChart(sb, UIResources.lblUsers, percent, display);

            percent = (info.AttachmentSize * 100.0 / info.MaxAttachmentSize);
            // Attachment size uses PercentFile, so its caption shows both the percent and the
            // formatted sizes.
            display = GetProgressDisplayText(info.AttachmentSize, info.MaxAttachmentSize, DataSourceInfoUnitDisplayType.PercentFile);
            DataSourceInformationManager.AddRowBarChart(sb, UIResources.lblAttachmentsSize, percent, display);

            DataSourceInformationManager.AddRow(sb, 3);

            DataSourceInformationManager.AddRow(sb, UIResources.lblSubscription, GetSubscriptionText(info.SubscriptionType, info.IsTrial));
            DataSourceInformationManager.AddRow(sb, UIResources.lblSerial, info.License);
            // When there is no expiration date, an empty value still keeps the expiration row in
            // the table.
            if (info.LicenseExpiration != null)
            {
                var date = info.LicenseExpiration.Value;
                // The date is formatted with the pattern that Kernel.FormatService returns.
                DataSourceInformationManager.AddRow(sb, UIResources.lblExpiration, date.ToString(Kernel.FormatService.GetDateFormat(false)));
            }
            else
            {
                DataSourceInformationManager.AddRow(sb, UIResources.lblExpiration, String.Empty);
            }

            DataSourceInformationManager.AddRow(sb, UIResources.lblDataSourceID, info.ID.ToString());

            // Closes the table opened by BeginTable. Rows added after this line fall outside it.
            DataSourceInformationManager.EndTable(sb);
        }

        private static string GetSubscriptionText(SubscriptionProductType product, bool isTrial)
        {
            var trialText = string.Empty;
            if (isTrial)
            {
                // The trial suffix is " (" plus the trial label plus ")", added only to the paid
                // tiers below.
                trialText = string.Format(" ({0})", UIResources.lblTrial);
            }

            switch (product)
            {
                case SubscriptionProductType.Basic: return UIResources.lblBasicSubscription + trialText;
                case SubscriptionProductType.Professional: return UIResources.lblProfessionalSubscription + trialText;
                case SubscriptionProductType.Enterprise: return UIResources.lblEnterpriseSubscription + trialText;
                default:
                    // Any other product value gets the free label, without the trial suffix even
                    // when isTrial is true.
                    return UIResources.lblFreeSubscription;
            }
        }

        #endregion
    }
}
