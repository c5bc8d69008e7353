/*
 * Replaces the general and session sections of the information view with one table about the
 * SQLite database file, built from the parent SQLiteConnectionDataSource.
 */
using System.IO;
using System.Text;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources.SQLite
{
	public class SQLiteInformationSubDataSource : InformationSubDataSource
	{
		#region Constructors

		public SQLiteInformationSubDataSource()
		{

		}

		#endregion

		#region Properties

		protected override bool ShowGeneral
		{
			get
			{
				return false;
			}
		}

		protected override bool ShowSessions
		{
			get
			{
				return false;
			}
		}

		#endregion

		#region Methods

		protected override void AddDetails(StringBuilder sb, OfflineMode offlineMode, string offlineFilePath, string department)
		{
			var database  = this.Parent as SQLiteConnectionDataSource;

			// Without a SQLite parent, nothing is written to the builder.
			if (database == null)
				return;

			string sqliteVersion = "SQLite: " + Version;

			var dbPath = database.DatabasePathExpanded;
			var datasourceSize = FileUtils.GetFileSize(dbPath);
			// When GetFileSize returns -1 the size is left out; otherwise the text reads as
			// SQLite, the version, then a dash and the formatted size.
			if (datasourceSize != -1)
				sqliteVersion += " - " + FormatManager.FormatFileSize(datasourceSize);

			DataSourceInformationManager.AddHeader(sb, Properties.UIResources.mnuMyDataSourceInfo, WebSVG.DataSource);
			// The header, table start, rows and table end are appended to the same StringBuilder
			// in this order.
			DataSourceInformationManager.BeginTable(sb, null, "100%", "110px");
			DataSourceInformationManager.AddRow(sb, Properties.UIResources.lblDatabase, Path.GetFileName(dbPath), sqliteVersion, dbPath);
			DataSourceInformationManager.AddRow(sb, Properties.UIResources.gbDataSourceType, LocalizationManager.GetEnumText(DataSourceManager.DataSource.DataSourceType));
			DataSourceInformationManager.AddRow(sb, Properties.UIResources.lblRequiresPassword, database.RequiresPassword);
			// Backup counts as configured for any BackupConnectionType other than None. It is read
			// from the global DataSourceManager.DataSource, not from the parent.
			DataSourceInformationManager.AddRow(sb, Properties.UIResources.lblBackupConfigured, DataSourceManager.DataSource.BackupConnectionType != BackupConnectionType.None);
			DataSourceInformationManager.EndTable(sb);
		}
		#endregion
	}
}
