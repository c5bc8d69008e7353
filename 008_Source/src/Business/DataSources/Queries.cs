namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The statements of the MySQL log and attachment sub data sources, in MySQL's dialect.
    /// </summary>
    public static class Queries
    {
        private const string HistoryColumns = "SELECT `ID`, `ConnectionID`, `Date` AS `DateCopy`, `DateDeleted` FROM `History`";

        private const string OpenedConnections = "SELECT * FROM `ConnectionLog` WHERE `MessageType` = @MessageType AND `StartDateTime` >= @StartDateTime AND `EndDateTime` IS NULL";

        public static readonly QueryText GetAttachmentBinary = new QueryText("SELECT `Document` FROM `Attachment` WHERE `ID` = @ID");

        public static readonly QueryText GetEmbeddedAttachment = new QueryText(
            "SELECT `Settings` FROM `Attachment` WHERE `ConnectionID` = @ID AND `IsPrivate` = 1 AND `PrivateType` = @Type ORDER BY `LastModificationDateTime` DESC LIMIT 1");

        public static readonly QueryText SelectHistoryWithDate = new QueryText(HistoryColumns + " WHERE `ConnectionID` = @ConnectionID ORDER BY `Date` DESC");

        public static readonly QueryText SelectHistoryData = new QueryText("SELECT `Data` FROM `History` WHERE `ID` = @ID AND `ConnectionID` = @ConnectionID");

        public static readonly QueryText SelectHistoryDeleted = new QueryText(HistoryColumns + " WHERE " + DatabaseConnectionDataSource.PredicatePlaceholder + " ORDER BY `DateDeleted` DESC");

        public static readonly QueryText SelectLogWithDate = new QueryText(
            "SELECT `ConnectionLog`.* FROM `ConnectionLog` INNER JOIN `ConnectionLog` AS `LogMain` ON `LogMain`.`ID` = `ConnectionLog`.`ID` WHERE {0} ORDER BY `ConnectionLog`.`StartDateTime` DESC");

        public static readonly QueryText SelectOpenedConnectionInfo = new QueryText(OpenedConnections + " AND `ConnectionID` = @ConnectionID ORDER BY `StartDateTime` DESC");

        public static readonly QueryText SelectOpenedConnections = new QueryText(OpenedConnections + " ORDER BY `StartDateTime` DESC");

        public static readonly QueryText Logging_GetVPN_GroupNames = new QueryText("SELECT DISTINCT `GroupName` FROM `ConnectionLog` WHERE `GroupName` IS NOT NULL ORDER BY 1");

        public static readonly QueryText Logging_GetVPN_MachineName = new QueryText("SELECT DISTINCT `MachineName` FROM `ConnectionLog` WHERE `MachineName` IS NOT NULL ORDER BY 1");

        public static readonly QueryText Logging_GetVPN_UserNames = new QueryText("SELECT DISTINCT `Username` FROM `ConnectionLog` WHERE `Username` IS NOT NULL ORDER BY 1");

        public static readonly QueryText Logging_GetLogs_Where = new QueryText(
            "SELECT * FROM (SELECT `Category`, `MessageType`, `UserName`, `Text`, `Log_DateTime`, `Log_DateTime` AS `Date` FROM `ConnectionSyncLog`) AS `ServerLog`");

        public static readonly QueryText UpdateLogClose = new QueryText(
            "UPDATE `ConnectionLog` SET `EndDateTime` = @EndDateTime, `EndDateTimeUTC` = @EndDateTimeUTC, `CloseDateTimeReal` = @EndConnectionForUserName, `CloseUserNameReal` = @EndConnectionForUser, `CloseMode` = @CloseMode, `ClosePrompt` = @ClosePrompt WHERE `ID` = @ID");

        public static readonly QueryText UpdateLog = new QueryText("UPDATE `ConnectionLog` SET `Status` = @Status, `Comment` = @Comment, `ClosePrompt` = @ClosePrompt WHERE `ID` = @ID");

        public static readonly QueryText DeleteHistory = new QueryText("DELETE FROM `History`");

        public static readonly QueryText DeleteHistoryHard = new QueryText("DELETE FROM `History` WHERE `Deleted` = 1 AND `DateDeleted` < @DeletedDate");

        public static readonly QueryText ClearConnectionDataHard = new QueryText("DELETE FROM `History` WHERE `Deleted` = 1");

        public static readonly QueryText ClearConnectionDataHardWithDate = new QueryText("DELETE FROM `History` WHERE `Deleted` = 1 AND `DateDeleted` < @DeletedDate");

        public static readonly QueryText Optimize = new QueryText("ANALYZE TABLE `History`");
    }
}
