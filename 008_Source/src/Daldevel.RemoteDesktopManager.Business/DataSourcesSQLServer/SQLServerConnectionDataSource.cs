using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Security;
using SecurityManager = Daldevel.RemoteDesktopManager.Managers.SecurityManager;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.DataSources.SQLServer;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Services.Managers;
using Daldevel.Utils;


namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Serializable, and also shaped for XmlSerializer: the plain-text secrets (Password,
    /// ForceConnectionString) and all session credentials are XmlIgnore, so only the encrypted
    /// Safe* strings and the login settings are written. Several ShouldSerialize methods further
    /// down leave out values that are empty or unused by the current login mode.
    /// </summary>
    [Serializable]
    public class SQLServerConnectionDataSource : DatabaseConnectionDataSource
    {
        /// <summary>
        /// SQL statements that IndexRebuild can run, filled only by PrepareIndexRebuild. Entry i
        /// matches entry i of the name array that PrepareIndexRebuild returns, so the caller shows
        /// the names and passes the chosen position back. Until that call the field is null and
        /// IndexRebuild returns false for every position.
        /// </summary>
        private string[] indexes;
        #region Properties
        /// <summary>
        /// These defaults are what a new or deserialized instance sees for anything the XML leaves
        /// out. They are a 30-second connect timeout used in every connection-string template and a
        /// 60-second floor that PrepareDbCommand applies to command timeouts. There is no forced
        /// connection string, so ConnectionString builds from the login mode. Standard login
        /// matches the DefaultValue declared on LoginMode.
        /// </summary>
        public SQLServerConnectionDataSource()
        {
            Timeout = 30;
            CommandTimeout = 60;
            SafeForceConnectionString = string.Empty;
            RememberCredentialsVisible = true;
            LoginMode = SqlServerLoginMode.standard;
        }

        /// <summary>
        /// Runs the parameterless constructor first so all defaults are in place, then sets
        /// SqlAzure. That flag switches server-name handling (no ResolveIp call, ToAzureDataSource
        /// in SqlServerConnectionString) as well as the dashboard image and the type name.
        /// </summary>
        public SQLServerConnectionDataSource(bool sqlAzure):this()
        {
            SqlAzure = sqlAzure;
        }

        /// <summary>
        /// In custom mode the SQL connection uses the shared DBLogin account, while individual
        /// users are checked separately by AuthenticateCustom. These three properties pick the
        /// account that SelectRepository uses for its trial connection: the DBLogin pair in custom
        /// mode, otherwise the stored User and Password.
        /// </summary>
        private bool IsCustomLogin => LoginMode == SqlServerLoginMode.custom;

        private string LoginPassword => IsCustomLogin ? DBLoginPassword : Password;

        private string LoginUser => IsCustomLogin ? DBLoginUserName : User;

        /// <summary>
        /// Each call appends one entry, so an entry is identified by its position in this list. A
        /// resource registered at several positions (Script30, Script54, Script119, Script139,
        /// Script196 and others) yields several separate entries. Inserting or deleting a line
        /// shifts every entry after it. Appending at the end of a group keeps all existing
        /// positions unchanged.
        /// </summary>
        protected override void RegisterUpgradeActions()
        {
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript1, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript2, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript3, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript4, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript5, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript6, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript7, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript8, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript9, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript10, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript11, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript12, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript13, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript14, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript15, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript16, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript17, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript18, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript19, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript20, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript21, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript22, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript23, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript24, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript25, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript26, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript27, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript28, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript29, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript31, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript32, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript33, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript34, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript35, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript36, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript37, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript38, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript39, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript40, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript41, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript42, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript43, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript44, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript45, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript46, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript47, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript48, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript49, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript50, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript51, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript52, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript53, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript54, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript54, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript55, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript56, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript57, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript58, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript59, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript60, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript61, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript62, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript63, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript64, true, null);
            // This entry has no script text. It is the only registration in the list whose second
            // argument is false, and it still takes a position in the sequence.
            RegisterUpgradeAction(string.Empty, false, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript65, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript66, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript67, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript68, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript69, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript70, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript71, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript72, true, null);
            // Some entries are built from two resources. FormatUpgradeScript places the first as
            // {0} and the second as {1} in SQLServerUpgradeScriptFormat. Script73 is combined here
            // with Script74 and further down with Script76 and Script141, so one script resource
            // yields three different entries.
            RegisterUpgradeAction(FormatUpgradeScript(Resources.SQLServerUpgradeScript73, Resources.SQLServerUpgradeScript74), true, null);
            RegisterUpgradeAction(FormatUpgradeScript(Resources.SQLServerUpgradeScript75, Resources.SQLServerUpgradeScript76), true, null);
            RegisterUpgradeAction(FormatUpgradeScript(Resources.SQLServerUpgradeScript77, Resources.SQLServerUpgradeScript76), true, null);
            RegisterUpgradeAction(FormatUpgradeScript(Resources.SQLServerUpgradeScript73, Resources.SQLServerUpgradeScript76), true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript78, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript79, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript80, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript81, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript82, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript83, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript84, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript85, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript86, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript87, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript88, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript89, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript90, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript91, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript92, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript93, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript94, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript95, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript96, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript97, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript98, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript99, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript100, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript101, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript102, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript103, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript104, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript105, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript106, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript107, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript108, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript109, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript110, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript111, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript112, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript113, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript114, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript115, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript116, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript117, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript118, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript119, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript120, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript121, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript122, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript123, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript124, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript125, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript126, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript127, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript128, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript129, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript130, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript131, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript132, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript133, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript134, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript135, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript136, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript137, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript138, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript139, true, null);
            RegisterUpgradeAction(FormatUpgradeScript(Resources.SQLServerUpgradeScript140, Resources.SQLServerUpgradeScript141), true, null);
            RegisterUpgradeAction(FormatUpgradeScript(Resources.SQLServerUpgradeScript73, Resources.SQLServerUpgradeScript141), true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript142, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript143, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript144, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript119, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript145, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript146, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript147, true, null);
            // Unlike the earlier empty entry, this one passes true; it likewise adds a position
            // with no script text.
            RegisterUpgradeAction(string.Empty, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript148, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript149, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript150, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript151, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript152, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript153, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript154, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript155, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript156, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript157, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript158, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript159, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript160, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript161, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript162, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript163, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript164, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript165, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript166, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript167, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript168, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript169, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript170, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript171, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript172, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript173, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript174, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript175, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript176, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript177, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript178, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript179, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript180, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript181, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript182, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript183, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript184, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript185, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript186, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript187, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript188, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript189, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript190, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript191, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript192, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript193, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript194, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript195, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript196, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript197, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript139, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript198, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript199, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript200, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript201, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript202, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript203, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript204, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript205, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript206, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript207, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript208, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript209, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript210, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript211, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript212, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript213, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript214, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript215, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript216, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript217, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript218, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript219, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript220, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript221, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript222, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript223, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript224, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript225, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript226, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript227, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript228, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript229, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript230, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript231, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript232, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript233, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript234, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript235, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript236, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript237, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript238, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript239, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript240, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript241, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript242, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript243, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript244, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript245, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript246, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript247, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript248, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript249, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript250, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript251, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript252, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript253, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript254, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript255, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript256, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript257, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript258, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript259, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript260, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript261, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript262, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript263, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript264, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript265, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript266, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript267, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript268, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript269, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript270, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript271, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript272, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript273, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript274, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript275, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript276, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript277, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript278, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript279, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript280, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript281, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript282, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript283, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript284, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript285, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript286, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript287, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript288, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript289, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript290, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript291, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript292, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript293, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript294, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript295, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript296, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript297, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript298, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript299, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript300, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript301, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript302, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript303, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript304, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript305, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript306, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript307, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript308, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript309, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript310, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript311, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript312, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript313, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript314, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript315, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript316, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript317, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript318, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript196, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript319, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript320, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript321, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript322, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript323, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript324, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript325, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript326, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript327, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript328, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript329, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript330, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript331, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript30, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript332, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript333, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript334, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript335, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript336, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript337, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript338, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript339, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript340, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript341, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript342, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript343, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript344, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript345, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript346, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript347, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript348, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript349, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript350, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript351, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript352, true, null);
            RegisterUpgradeAction(Resources.SQLServerUpgradeScript353, true, null);
            // The last six scripts go through RegisterUpgradeActionBeta instead of
            // RegisterUpgradeAction, with the same other arguments, and are registered after every
            // regular entry.
            RegisterUpgradeActionBeta(Resources.SQLServerUpgradeScript354, true, null);
            RegisterUpgradeActionBeta(Resources.SQLServerUpgradeScript355, true, null);
            RegisterUpgradeActionBeta(Resources.SQLServerUpgradeScript356, true, null);
            RegisterUpgradeActionBeta(Resources.SQLServerUpgradeScript357, true, null);
            RegisterUpgradeActionBeta(Resources.SQLServerUpgradeScript358, true, null);
            RegisterUpgradeActionBeta(Resources.SQLServerUpgradeScript359, true, null);
        }

        /// <summary>
        /// Only the template is parsed by string.Format. The script and the argument are inserted
        /// verbatim, so braces inside the SQL need no escaping. The template must contain {0} and
        /// {1}, otherwise the value for a missing slot is silently dropped.
        /// </summary>
        private string FormatUpgradeScript(string script, string argument)
        {
            return string.Format(Resources.SQLServerUpgradeScriptFormat, script, argument);
        }

        protected override string UpgradeScriptSeparator => Resources.SQLServerScriptSeparator;

        /// <summary>
        /// Static, so it can list databases with whatever connection string the caller built,
        /// before any instance is configured. SqlDataAdapter.Fill opens and closes a connection it
        /// receives closed, so no Open call is needed; the using block still disposes it.
        /// </summary>
        public static Core.DataTable GetDatabases(string connectionString)
        {
            using (var conn = new System.Data.SqlClient.SqlConnection(connectionString))
            {
                var sqlDa = new System.Data.SqlClient.SqlDataAdapter(Resources.SQLGetDatabases, conn);
                var ds = new DataSet();
                var countDs = sqlDa.Fill(ds);

                // Expects the query to yield at least one result set, and only the first is
                // converted. With no result set, ds.Tables[0] throws IndexOutOfRangeException.
                return ds.Tables[0].ToPortableDataTable();
            }
        }

        /// <summary>
        /// Returns null both when the trial connection fails and when the dialog is canceled, so
        /// callers cannot tell the two apart from the result. In the failure case a message has
        /// already been shown if the driver supplied error text.
        /// </summary>
        public RepositoryEntity SelectRepository()
        {
            // Tests with Domain plus the LoginUser/LoginPassword pair: the DBLogin account in
            // custom mode, the stored User/Password otherwise. A bad login therefore ends here
            // with null, and GetRepositories runs only after a successful open.
            if (!TestConnection(Domain, LoginUser, LoginPassword, out var err))
            {
                if (!string.IsNullOrEmpty(err))
                    UIService.ShowValidationMessage(MsgResources.UnableToConnectToTheDatabaseCrLfCrLf + err);
                return null;
            }

            var lst = Security.GetRepositories(true);

            // A null or empty result becomes an empty array, so the dialog always receives an
            // array. Otherwise OrderByDescending on the boolean test puts repositories whose ID is
            // Guid.Empty first: true sorts after false, and descending reverses that. ThenBy then
            // orders each group by Name.
            if (ArrayUtils.IsNullOrEmpty(lst))
                lst = new RepositoryEntity[] { };
            else
                lst = lst.OrderByDescending(x => x.ID == Guid.Empty).ThenBy(x => x.Name).ToArray();

            var ret = UIService.ShowSelectRepository(lst);
            if (ret.Canceled)
                return null;
            return ret.Repository;
        }
        #endregion

        #region User Authentication

        /// <summary>
        /// XmlSerializer calls ShouldSerialize&lt;Property&gt; to decide whether to write a
        /// property. SafePassword is always written, even when empty, while User is written only
        /// when it has text.
        /// </summary>
        public bool ShouldSerializeSafePassword()
        {
            return true;
        }

        public bool ShouldSerializeUser()
        {
            return !string.IsNullOrEmpty(User);
        }

        /// <summary>
        /// Re-opens a locked data source. The dialog is prefilled from the session values
        /// (ConnectionUserName, ConnectionDomain). Success only clears IsLocked; the session
        /// credentials are not replaced by what was typed here.
        /// </summary>
        public override bool Unlock()
        {
            var ret = UIService.ShowSQLServerLogin(ConnectionUserName, false, Database, ConnectionDomain, IntegratedSecurity);

            if (!ret.Cancel)
            {
                var err = string.Empty;
                // Custom mode checks the typed user against the application's user table, and the
                // other modes try a real SQL connection. In custom mode err stays empty, so a
                // failure shows only the generic invalid-password text followed by line breaks.
                if (IsCustomLogin ? AuthenticateCustom(ret.UserName, StringUtils.ToSecureString(ret.Password)) : TestConnection(ret.Domain, ret.UserName, ret.Password, out err))
                {
                    IsLocked = false;
                    return true;
                }
                else
                {
                    UIService.ShowErrorMessage(MsgResources.InvalidPasswordEntered + Environment.NewLine + Environment.NewLine + err);
                }
            }

            return false;
        }

        /// <summary>
        /// Builds a connection string for the two modes that log on with a user name: Windows
        /// integrated (IntegratedSecurity true) and SQL standard. Both branches format a resource
        /// template and merge the advanced settings. They then set Password through
        /// SqlConnectionStringBuilder, which quotes values containing characters such as ';' or
        /// '='. Setting it there also overrides any Password key that the template or the advanced
        /// settings already contain.
        /// </summary>
        private string CreateConnectionString(string domain, string userName, string password)
        {
            if (IntegratedSecurity)
            {
                // When DomainManager finds a domain inside the user name, that domain overrides
                // the domain argument and the bare name replaces the user name, each only when
                // non-blank. GetUserFullName then joins them again, so a domain written into the
                // name wins over one passed separately.
                if (DomainManager.ContainsDomain(userName))
                {
                    var domainName = DomainManager.GetDomain(userName);
                    if (!string.IsNullOrWhiteSpace(domainName))
                        domain = domainName;

                    var trimmedUserName = DomainManager.TrimDomain(userName);
                    if (!string.IsNullOrWhiteSpace(trimmedUserName))
                        userName = trimmedUserName;
                }

                // The integrated template receives the resolved server, the database, the timeout
                // and the domain-qualified user name. Password is still set afterwards, exactly as
                // in the standard branch.
                var integratedConnectionString = string.Format(Resources.SQLServerIntegratedConnectionStringFormat, GetServerName(), Database, Timeout, DomainManager.GetUserFullName(domain, userName));
                integratedConnectionString = InjectAdvancedSettings(integratedConnectionString);
                return new SqlConnectionStringBuilder(integratedConnectionString) { Password = password }.ToString();
            }

            // Standard SQL authentication ignores the domain argument altogether; only userName
            // goes into the template.
            var connectionString = string.Format(Resources.SQLServerConnectionStringFormat, GetServerName(), Database, userName, Timeout);
            connectionString = InjectAdvancedSettings(connectionString);
            return new SqlConnectionStringBuilder(connectionString) { Password = password }.ToString();
        }

        /// <summary>
        /// On-premises server names pass through ResolveIp before they reach the connection string,
        /// while Azure names are used exactly as entered. The Azure AD modes in ConnectionString do
        /// not call this method; they normalize the name with ToAzureDataSource instead.
        /// </summary>
        private string GetServerName()
        {
            if (!SqlAzure)
                return ResolveIp(Server);

            return Server;
        }

        /// <summary>
        /// Loops until a login works or the user gives up. Each round first looks for PowerShell
        /// credentials for this data source ID and, if present, takes them without testing.
        /// Otherwise it shows the login dialog, where Cancel throws UserCancelConnectionException.
        /// Cancel in the later unable-to-connect dialog ends the loop with GoOfflineException, so
        /// callers can tell abandoning the login from choosing to go offline. Any other answer in
        /// that dialog shows the login again.
        /// </summary>
        private void PromptCredentials(string userName)
        {
            System.Windows.Forms.DialogResult result;
            do
            {
                var powerShellCredentials = DataSourceManager.FindPowerShellCredentials(ID.ToString());
                if (powerShellCredentials != null)
                {
                    ConnectionUserName = powerShellCredentials.UserName;
                    ConnectionPassword = powerShellCredentials.Password;
                    return;
                }

                var login = UIService.ShowSQLServerLogin(VariableManager.ExpandVariables(User), UserNameEditable, Database, Domain, IntegratedSecurity);
                if (login.Cancel)
                    throw new UserCancelConnectionException();

                // Remember copies the typed values into User and Password and turns off future
                // prompting before the connection is tested. PromptCustomCredentials, by contrast,
                // stores them only after a successful check.
                if (login.RememberCredentials)
                {
                    User = login.UserName;
                    Password = login.Password;
                    AlwaysAskForPassword = false;
                    UserNameEditable = false;
                }

                // Only a successful open fills the session fields. ConnectionPassword is kept as a
                // SecureString, and ConnectionDomain takes the domain typed in the dialog.
                if (TestConnection(login.Domain, login.UserName, login.Password, out var error))
                {
                    ConnectionUserName = login.UserName;
                    ConnectionPassword = StringUtils.ToSecureString(login.Password);
                    ConnectionDomain = login.Domain;
                    return;
                }

                result = UIService.ShowUnableToConnectToDataSource(this, error, true);
            } while (result != System.Windows.Forms.DialogResult.Cancel);

            throw new GoOfflineException();
        }

        /// <summary>
        /// Custom-mode login: the dialog result is checked with AuthenticateCustom against the
        /// application's users rather than by opening a SQL connection, and the user gets three
        /// tries.
        /// </summary>
        private void PromptCustomCredentials(string userName)
        {
            var attempts = 3;
            ISQLServerLoginResult login;

            while (true)
            {
                login = UIService.ShowSQLServerLogin(VariableManager.ExpandVariables(userName), UserNameEditable, Database, Domain, IntegratedSecurity);
                if (login.Cancel)
                    throw new UserCancelConnectionException();

                // Trace: each non-canceled attempt decrements first, so three wrong passwords take
                // the counter from 3 to 2 to 1 to 0. The third failure throws
                // UserCancelConnectionException, the same exception as Cancel. A correct password
                // on any try breaks out before the count is checked.
                attempts--;
                if (AuthenticateCustom(login.UserName, StringUtils.ToSecureString(login.Password)))
                    break;

                if (attempts <= 0)
                    throw new UserCancelConnectionException();
            }

            // This is reached only after a successful check, so remembered custom credentials are
            // always ones that validated. The session fields are filled from the same dialog
            // result.
            if (login.RememberCredentials)
            {
                User = login.UserName;
                Password = login.Password;
                AlwaysAskForPassword = false;
                UserNameEditable = false;
            }

            ConnectionUserName = login.UserName;
            ConnectionPassword = StringUtils.ToSecureString(login.Password);
            ConnectionDomain = login.Domain;
        }

        /// <summary>
        /// Opens and immediately disposes a connection built by CreateConnectionString, so it
        /// covers only the standard and integrated string formats. ForceConnectionString, the Azure
        /// AD templates and the custom DBLogin path of ConnectionString are not exercised. Every
        /// exception becomes false plus its message and is logged only at debug level.
        /// </summary>
        private bool TestConnection(string domain, string userName, string password, out string error)
        {
            error = string.Empty;
            try
            {
                using (var dbConnection = CreateDbConnection(CreateConnectionString(domain, userName, password)))
                {
                    dbConnection.Open();
                    return true;
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
                LogManager.LogDebug(ex);
                return false;
            }
        }

        #endregion

        #region IDataSoruce

        public override bool AllowDataSourceSettingsHistory => true;

        /// <summary>
        /// Locking is offered unless it is disabled or the login mode is Windows integrated or
        /// Azure AD integrated. Lock consults this before setting IsLocked, so in those modes Lock
        /// never locks.
        /// </summary>
        public override bool AllowLock => !DisableLock && LoginMode != SqlServerLoginMode.integratedSecurity && LoginMode != SqlServerLoginMode.azureActiveDirectoryIntegrated;
        
        /// <summary>
        /// Reading this property can have side effects. In standard, Azure AD password and
        /// integrated modes it runs EnsureCredentials, which may show dialogs and may throw
        /// UserCancelConnectionException or GoOfflineException. It also fills the Connection*
        /// session fields and registers session state, so a first read may prompt.
        /// </summary>
        public override string ConnectionString
        {
            get
            {
                // A non-empty forced string short-circuits everything, including credential
                // prompting and advanced settings, and is returned exactly as decrypted.
                if (!string.IsNullOrEmpty(ForceConnectionString))
                    return ForceConnectionString;

                switch (LoginMode)
                {
                    case SqlServerLoginMode.standard:
                    case SqlServerLoginMode.azureActiveDirectoryPassword:
                        // Both password-based modes need session credentials first. The Azure one
                        // then formats its own template with the server passed through
                        // ToAzureDataSource and the password as plain text. Standard reuses
                        // CreateConnectionString with an empty domain, which its non-integrated
                        // branch ignores.
                        EnsureCredentials();
                        if (LoginMode == SqlServerLoginMode.azureActiveDirectoryPassword)
                        {
                            var azurePasswordConnectionString = string.Format(Resources.SQLServerAzurePasswordConnectionStringFormat, ToAzureDataSource(Server), Database, ConnectionUserName, StringUtils.FromSecureString(ConnectionPassword), Timeout);
                            return InjectAdvancedSettings(azurePasswordConnectionString);
                        }
                        return CreateConnectionString(string.Empty, ConnectionUserName, StringUtils.FromSecureString(ConnectionPassword));
                    case SqlServerLoginMode.custom:
                        // Custom mode never prompts here. The SQL login is the shared DBLogin
                        // account with variables expanded in its user name, and the per-user check
                        // happens in Authenticate.
                        return CreateConnectionString(string.Empty, VariableManager.ExpandVariables(DBLoginUserName), DBLoginPassword);
                    case SqlServerLoginMode.azureActiveDirectoryIntegrated:
                        // Azure AD integrated needs no credentials, so neither EnsureCredentials
                        // nor CreateConnectionString is involved; only server, database and
                        // timeout go into the template.
                        var azureIntegratedConnectionString = string.Format(Resources.SQLServerAzureIntegratedConnectionStringFormat, ToAzureDataSource(Server), Database, Timeout);
                        return InjectAdvancedSettings(azureIntegratedConnectionString);
                    case SqlServerLoginMode.integratedSecurity:
                        // Integrated mode also passes the session domain, from which
                        // CreateConnectionString's integrated branch builds the full domain user
                        // name.
                        EnsureCredentials();
                        return CreateConnectionString(ConnectionDomain, ConnectionUserName, StringUtils.FromSecureString(ConnectionPassword));
                    default:
                        // An unrecognized mode yields the standard template with every slot empty
                        // and without advanced settings, rather than throwing.
                        return string.Format(Resources.SQLServerConnectionStringFormat, string.Empty, string.Empty, string.Empty, string.Empty);
                }
            }
        }

        /// <summary>
        /// Offline there is no server to ask, so the local UTC clock is returned. Online, the
        /// server's own UTC time is read, and any query failure propagates to the caller.
        /// </summary>
        public override DateTime CurrentUtcTime
        {
            get
            {
                if (OfflineManager.IsOffline)
                    return DateTime.UtcNow;
                else
                    return ExecuteScalar<DateTime>(Resources.SQLSelectUtcNow);
            }
        }

        public override IImage DashboardImageLarge => Image.ImageNamed(SqlAzure ? Resources.DashboardAzureLarge : Resources.DashboardSQLServerLarge);

        public string Database { get; set; }


        public override DataSourceCategory DataSourceCategory => DataSourceCategory.SQLServer;

        public override DataSourceCategoryDetail DataSourceCategoryDetail => DataSourceCategoryDetail.SQLServer;

        public override DataSourceType DataSourceType => DataSourceType.SQLServer;

        public override DataSourceUsage DataSourceUsage => DataSourceUsage.Production;

        public override string DBScriptInit => Resources.SQLServerScriptInit;

        /// <summary>
        /// The user part follows a fixed precedence: the integrated-security label first, then the
        /// session user name once one is known, then the stored User with variables expanded.
        /// </summary>
        public override string Description
        {
            get
            {
                string userDescription;
                if (LoginMode == SqlServerLoginMode.integratedSecurity)
                {
                    userDescription = UIResources.lblIntegratedSecurity;
                }
                else if (!string.IsNullOrEmpty(ConnectionUserName))
                {
                    userDescription = ConnectionUserName;
                }
                else
                {
                    userDescription = VariableManager.ExpandVariables(User);
                }

                return string.Format(MsgResources.SQLServerConnectionDataSourceDescriptionFormat, base.Description, Database, userDescription); 
            }
        }

        public string Domain { get; set; }

        /// <summary>
        /// The plain value exists only in memory: it is XmlIgnore and backed by
        /// SafeForceConnectionString, which holds the EncryptBasic output under GetCryptoKey. Null
        /// or empty maps to an empty stored string without calling the encryption, and an empty
        /// stored string reads back as empty. ConnectionString's emptiness test therefore works in
        /// both directions.
        /// </summary>
        [XmlIgnore]
        public string ForceConnectionString
        {
            get
            {
                if (string.IsNullOrEmpty(SafeForceConnectionString))
                    return string.Empty;

                return EncryptionManager.DecryptBasic(SafeForceConnectionString, GetCryptoKey());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    SafeForceConnectionString = string.Empty;
                else
                    SafeForceConnectionString = EncryptionManager.EncryptBasic(value, GetCryptoKey());
            }
        }

        public override IImage ImageLarge => Image.ImageNamed(Resources.DataSourceSQLServerLarge);

        public override IImage ImageSmall => Image.ImageNamed(Resources.DataSourceSQLServerSmall);

        /// <summary>
        /// A view over loginMode rather than a field of its own. The setter is one-way: true
        /// switches to integratedSecurity and false is ignored, so leaving integrated mode has to
        /// go through LoginMode. Deserializing can therefore set integrated mode through this
        /// property but never clear it.
        /// </summary>
        public bool IntegratedSecurity
        {
            get => loginMode == SqlServerLoginMode.integratedSecurity;
            set
            {
                if (!value)
                    return;

                loginMode = SqlServerLoginMode.integratedSecurity;
            }
        }

        public override bool IsAdvancedDataSource => true;

        public override bool IsIndexRebuildSupported => true;

        /// <summary>
        /// Reading DatabaseVersion may query the database on first use, so this check can cost a
        /// round trip. It is false while the version is unknown (-1).
        /// </summary>
        public override bool IsOriginalRepositoryIDSupported => DatabaseVersion >= 397;

        [XmlIgnore]
        public bool IsRDMSMode { get; set; }

        /// <summary>
        /// With DefaultValue(standard), XmlSerializer omits the element for standard mode, and the
        /// constructor's standard default fills it back in on load.
        /// </summary>
        [DefaultValue(SqlServerLoginMode.standard)]
        public SqlServerLoginMode LoginMode
        {
            get => loginMode;
            set => loginMode = value;
        }

        /// <summary>
        /// Uses the same encrypted-storage scheme as ForceConnectionString: only SafePassword is
        /// serialized, and values are read back with whatever key GetCryptoKey returns at read
        /// time.
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            get
            {
                if (string.IsNullOrEmpty(SafePassword))
                    return string.Empty;

                return EncryptionManager.DecryptBasic(SafePassword, GetCryptoKey());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    SafePassword = string.Empty;
                else
                    SafePassword = EncryptionManager.EncryptBasic(value, GetCryptoKey());
            }
        }

        [XmlIgnore]
        public bool RememberCredentialsVisible { get; set; }

        /// <summary>
        /// The DefaultValue of an empty string keeps the element out of the XML when no connection
        /// string is forced. The constructor also sets it empty, so an omitted element reads back
        /// the same.
        /// </summary>
        [DefaultValue("")]
        public string SafeForceConnectionString { get; set; }

        public string SafePassword { get; set; }

        public string SchemaInfo { get; set; }

        /// <summary>
        /// Single backing store for LoginMode, IntegratedSecurity and UseDBLogin, so the three can
        /// never disagree; setting any one changes what the others report.
        /// </summary>
        private SqlServerLoginMode loginMode;

        /// <summary>
        /// Settable only through the internal SetSecurityManagerOverride.
        /// </summary>
        [XmlIgnore]
        public ISecurityManager SecurityManagerOverride { get; private set; }

        public string Server { get; set; }

        public bool SqlAzure { get; set; }

        /// <summary>
        /// Builds the connection from the persisted settings only. It does not prompt, does not
        /// read the Connection* session fields and does not call ResolveIp, unlike
        /// ConnectionString. Standard and integrated modes both put the domain-qualified User into
        /// UserID, custom mode uses the DBLogin pair, and the Azure AD modes set no credentials in
        /// the switch.
        /// </summary>
        public string SqlServerConnectionString
        {
            get
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                builder.DataSource = Server.NullToEmpty();
                builder.InitialCatalog = Database.NullToEmpty();
                builder.ConnectTimeout = Timeout;
                // Domain and User are variable-expanded and made null-safe before GetUserFullName
                // joins them, so unset values produce an empty name rather than an exception.
                var domainName = DomainManager.GetUserFullName(VariableManager.ExpandVariables(Domain).NullToEmpty(), VariableManager.ExpandVariables(User).NullToEmpty());

                switch (LoginMode)
                {
                    case SqlServerLoginMode.standard:
                        builder.UserID = domainName;
                        builder.Password = Password.NullToEmpty();
                        break;
                    case SqlServerLoginMode.integratedSecurity:
                        builder.IntegratedSecurity = true;
                        builder.UserID = domainName;
                        builder.Password = Password.NullToEmpty();
                        break;
                    case SqlServerLoginMode.custom:
                        builder.UserID = VariableManager.ExpandVariables(DBLoginUserName).NullToEmpty();
                        builder.Password = DBLoginPassword.NullToEmpty();
                        break;
                }
                // Azure rewrites the server through ToAzureDataSource after the switch.
                // NullToEmpty covers an empty server, which ToAzureDataSource returns unchanged.
                if (SqlAzure)
                {
                    builder.DataSource = ToAzureDataSource(builder.DataSource).NullToEmpty();
                }

                var result = builder.ToString();

                // In standard and integrated modes the builder already holds Password, so this
                // block does nothing there; it can act only in the custom and Azure AD modes. The
                // check reparses the finished string with a new builder instead of reading
                // builder.Password directly.
                if (!string.IsNullOrEmpty(Password))
                {
                    var temp = new SqlConnectionStringBuilder(result);

                    if (string.IsNullOrEmpty(temp.Password)) // for backward compatibility, if we have already a password in the mix, we don't add it
                    {
                        if (!result.EndsWith(";"))
                        {
                            result += ";";
                        }
                        result += "password=" + builder.Password;
                    }
                }

                // Advanced settings are merged last, after any password text has been appended.
                return InjectAdvancedSettings(result);
            }
        }

        public override bool SupportDatabaseDiagnostic => true;

        public override bool SupportDataSourceInfoHtml => true;

        public override bool SupportDynamicRootCreation => false;

        public override bool SupportIntelligentCaching => true;

        public override bool SupportPackDataSource => true;

        public override bool SupportPingOnline => true;

        public override bool SupportRoamingSettings => true;

        public override bool SupportTimeBasedAccess => true;

        /// <summary>
        /// Connect timeout in seconds, placed into every connection-string template.
        /// GetConectionStringWithTimeout raises any requested value below 15 to 15.
        /// </summary>
        public int Timeout { get; set; }

        public override string TypeName => SqlAzure ? "Microsoft Azure SQL Database" : "Microsoft SQL Server";

        /// <summary>
        /// Same one-way pattern as IntegratedSecurity, for custom mode: true switches loginMode to
        /// custom, and false changes nothing.
        /// </summary>
        public override bool UseDBLogin
        {
            get => loginMode == SqlServerLoginMode.custom;
            set
            {
                if (!value)
                    return;

                loginMode = SqlServerLoginMode.custom;
            }
        }

        public string User { get; set; }

        [DefaultValue(false)]
        public bool UserNameEditable { get; set; }

        /// <summary>
        /// The three Connection* properties are the credentials in effect for this session and are
        /// never serialized. EnsureCredentials, EnsureCustomCredentials and the prompt methods fill
        /// them, and ResetCredentialCache empties them.
        /// </summary>
        [XmlIgnore]
        public string ConnectionDomain { get; set; }

        /// <summary>
        /// Minimum command timeout in seconds. PrepareDbCommand only ever raises a command's
        /// timeout to this value. With the default of 60, a command at 30 becomes 60 and one at 120
        /// stays 120; a value of 0 or less here disables the adjustment. SqlCommand treats 0 as no
        /// limit, yet a command set to 0 is also raised to this value.
        /// </summary>
        public int CommandTimeout { get; set; }

        [XmlIgnore]
        public string ConnectionUserName { get; set; }

        [XmlIgnore]
        public SecureString ConnectionPassword { get; set; }

        [XmlIgnore]
        public SecureString AuthenticationPassword { get; set; }

        /// <summary>
        /// Lazily loaded and cached in version, where -1 means not yet read. Whenever a value is
        /// read or assigned, the security sub data source gets its default password format: Md5
        /// below 306, Sha256 from 306 up. So 305 gives Md5, 306 gives Sha256, and a failed read of
        /// -1 gives Md5. The cast assumes Security was created by CreateSecuritySubDataSource.
        /// </summary>
        [XmlIgnore]
        public override int DatabaseVersion
        {
            get
            {
                // A failed read leaves version at -1, so the next access queries again instead of
                // caching the failure.
                if(version < 0)
                {
                    version = GetDatabaseVersion();
                    ((SQLServerSecuritySubDataSource)Security).DefaultUserEntityPasswordFormat = version < 306 ? UserEntityPasswordFormat.Md5 : UserEntityPasswordFormat.Sha256;
                }

                return version;
            }

            set
            {
                version = value;
                ((SQLServerSecuritySubDataSource)Security).DefaultUserEntityPasswordFormat = version < 306 ? UserEntityPasswordFormat.Md5 : UserEntityPasswordFormat.Sha256;
            }
        }

        internal override string SQLTablePrefix => Resources.SQLServerTablePrefix;

        /// <summary>
        /// Cache behind DatabaseVersion; AfterUpgrade sets it back to -1 so the upgraded number is
        /// read afresh.
        /// </summary>
        private int version = -1;

        protected override bool SupportAttachmentCount => true;

        protected override bool SupportHandbookCount => true;

        protected override bool SupportTodoOpenCount => true;

        /// <summary>
        /// Produces SQL rather than data: one row per user table, each row a statement that selects
        /// the table's object_id, its schema-qualified name with brackets removed, and its row
        /// count. GetSchemaXml joins these statements with UNION ALL, giving every table's row
        /// count in one derived table.
        /// </summary>
        internal const string SQLReadSchema = "with cteTable as (select object_id, '[' + s.Name + '].[' + t.Name + ']' as Name from sys.tables t inner join sys.schemas s on s.schema_id = t.schema_id)\r\nselect 'select ' + cast(object_id as nvarchar(10)) + ' as object_id, ''' + replace(replace(Name, '[', ''), ']', '') + ''' as Name, count(*) as [Count] from ' + Name from cteTable";

        /// <summary>
        /// One query returns the whole schema as XML under Schema. It holds a Meta element with
        /// server, database, users, the assembly version passed as a parameter, versions, collation
        /// and recovery model, plus a Data element with repositories. It lists every table except
        /// sysdiagrams with columns, indexes, foreign keys and row count, then procedures (diagram
        /// ones excluded), triggers and views with CDATA definitions. {0} must receive the UNION
        /// ALL query from SQLReadSchema, and lengths of 2147483647, the int maximum, are reported
        /// as null.
        /// </summary>
        internal const string SQLGetSchemaXml = "\r\nselect\r\n    (select \r\n        @@servername as ServerName\r\n        ,db_name() as DatabaseName\r\n        ,user_name() as UserName\r\n        ,suser_name() as SUserName\r\n        ,@RDMVersion as RDMVersion\r\n        ,(select DatabaseVersion from DatabaseInfo) as DatabaseVersion\r\n        ,(select databasepropertyex(db_name(),'collation')) as Collation\r\n        ,serverproperty('productversion') as SQLProductVersion\r\n        ,serverproperty('productlevel') as SQLProductLevel\r\n        ,serverproperty('edition') as SQLEdition\r\n        ,(select max(version) from Connections) as ConnectionsVersion\r\n        ,(select max(version) from ConnectionHistory) as HistoryVersion\r\n        ,(SELECT DATABASEPROPERTYEX(db_name(), 'RECOVERY')) AS RecoveryModel\r\n    for xml PATH('Meta'), Type)\r\n    -- Data\r\n    ,(select \r\n        (select * from (\r\n            select 1 as Tag, null Parent, ID 'Repository!1!ID', null 'Root!2' from dbo.Repository\r\n            union\r\n            select 1, null, '00000000-0000-0000-0000-000000000000', null\r\n            union\r\n            select 2, 1, isnull(RepositoryID, '00000000-0000-0000-0000-000000000000'), ID from dbo.Connections where ConnectionType = 92) a order by 3, 4 for xml explicit, type) Repositories\r\n    for xml PATH('Data'), Type)\r\n    -- tables\r\n    ,(\r\n        select\r\n            s.name as 'Schema', [Table].NAME as 'Name', isnull(c.[Count], 0) as [Count]\r\n            -- columns\r\n            ,(select COLUMN_NAME as Name, COLUMN_DEFAULT as [Default], d.Name as DefaultName, c.IS_NULLABLE as Nullable, c.DATA_TYPE as Type, case when CHARACTER_MAXIMUM_LENGTH = 2147483647 then null else CHARACTER_MAXIMUM_LENGTH end as Length, c.COLLATION_NAME as Collation\r\n            from INFORMATION_SCHEMA.COLUMNS c\r\n                inner join sys.columns c2 on c2.object_id = object_id(c.TABLE_SCHEMA + '.' + c.TABLE_NAME) and c2.name = c.COLUMN_NAME\r\n                left outer join sys.default_constraints d on d.parent_object_id = c2.object_id and d.parent_column_id = c2.column_id\r\n                    where c.TABLE_SCHEMA = s.name and c.TABLE_NAME = [Table].NAME\r\n                    order by 1\r\n                    for xml PATH('Column'), ROOT('Columns'), Type\r\n            )\r\n            -- constraints\r\n            ,(select name as Name,\r\n                (select (select c.name as [Column]\r\n                    from sys.index_columns ic\r\n                        inner join sys.columns c on c.column_id = ic.column_id and c.object_id = ic.object_id\r\n                    where\r\n                        ic.object_id = i.object_id and ic.index_id = i.index_id\r\n                    order by ic.key_ordinal\r\n                    for xml auto, elements, Type).query('c/Column')) as [Columns],\r\n                    lower(type_desc) as Type, case is_unique when 1 then 'YES' else 'NO'  end as [Unique], case is_primary_key when 1 then 'YES' else 'NO' end as PrimaryKey, case is_unique_constraint when 1 then 'YES' else 'NO' end as [UniqueConstraint], case is_disabled when 1 then 'YES' else 'NO' end as [Disabled]\r\n                from sys.indexes i\r\n                where i.object_id = [Table].object_id\r\n                order by 1\r\n                for xml PATH('Constraint'), ROOT('Constraints'), Type\r\n            )\r\n            -- FK\r\n            ,(SELECT f.name AS ForeignKey, \r\n                   s.Name + '.' + object_name (f.referenced_object_id) AS ReferenceTableName, \r\n                   (select (select\r\n                        col_name(fc.parent_object_id, fc.parent_column_id) AS [Column], \r\n                        col_name(fc.referenced_object_id, fc.referenced_column_id) AS Reference\r\n                    from sys.foreign_key_columns as fc\r\n                    where f.object_id = fc.constraint_object_id\r\n                    order by 1, 2\r\n                    for xml PATH('Column'), ROOT('Columns'), Type).query('Columns/Column')) as Columns\r\n                FROM sys.foreign_keys AS f \r\n                    inner join sys.objects o on o.object_id = f.referenced_object_id\r\n                    inner join sys.schemas s on s.schema_id = o.schema_id\r\n                where f.parent_object_id = [Table].object_id\r\n                order by 1\r\n                for xml PATH('ForeignKey'), ROOT('ForeignKeys'), Type\r\n            )\r\n        from sys.tables [Table]\r\n            inner join sys.schemas s on [Table].schema_id = s.schema_id\r\n            left outer join ({0}) as c on c.object_id = [Table].object_id\r\n        where [Table].Name not in ('sysdiagrams')\r\n        order by Name\r\n        for xml PATH('Table'), Type\r\n    ) as [Tables]\r\n    \r\n    -- procedures\r\n    ,(select * from (\r\n                SELECT\r\n                    1 AS Tag,\r\n                    NULL AS Parent,\r\n                    NULL AS 'Procedures!1!',\r\n                    NULL AS 'Procedure!2!Name',\r\n                    NULL AS 'Procedure!2!Code!cdata'\r\n                union all\r\n                select 2, 1, null, [Procedure].name, c.definition\r\n                from sys.procedures as [Procedure]\r\n                    left outer join sys.all_sql_modules c on [Procedure].object_id = c.object_id\r\n                where [Procedure].name not in ('sp_creatediagram', 'sp_alterdiagram', 'sp_dropdiagram', 'sp_helpdiagramdefinition', 'sp_helpdiagrams', 'sp_renamediagram', 'sp_upgraddiagrams')\r\n            ) a\r\n        order by 4\r\n        for xml explicit, type)\r\n\r\n    -- triggers\r\n    ,(select * from (\r\n                SELECT\r\n                    1 AS Tag,\r\n                    NULL AS Parent,\r\n                    NULL AS 'Triggers!1!',\r\n                    NULL AS 'Trigger!2!Name',\r\n                    NULL AS 'Trigger!2!Code!cdata'\r\n                union all\r\n                select 2, 1, null, [Trigger].name, c.definition\r\n                from sys.triggers as [Trigger]\r\n                    left outer join sys.all_sql_modules c on [Trigger].object_id = c.object_id\r\n            ) a\r\n        order by 4\r\n        for xml explicit, type)\r\n\r\n    -- views\r\n    ,(select * from (\r\n                SELECT\r\n                    1 AS Tag,\r\n                    NULL AS Parent,\r\n                    NULL AS 'Views!1!',\r\n                    NULL AS 'View!2!Name',\r\n                    NULL AS 'View!2!Code!cdata'\r\n                union all\r\n                select 2, 1, null, [View].name, c.definition\r\n                from sys.views as [View]\r\n                    left outer join sys.all_sql_modules c on [View].object_id = c.object_id\r\n            ) a\r\n        order by 4\r\n        for xml explicit, type)\r\nfor xml PATH('Schema'), Type";

        /// <summary>
        /// Takes {0} as the table and {1} as the column in schema dbo, looks up a foreign-key
        /// constraint on that column, and drops it through dynamic EXEC. If none exists the
        /// variable stays NULL and nothing happens. Both values are spliced into the text, so they
        /// must be plain identifiers.
        /// </summary>
        internal const string SQLDropForeignKeyConstraint = "DECLARE @ConstraintName sysname;\r\nSELECT \r\n    @ConstraintName = KCU.CONSTRAINT_NAME\r\nFROM INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS AS RC \r\n    INNER JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE AS KCU ON KCU.CONSTRAINT_CATALOG = RC.CONSTRAINT_CATALOG AND KCU.CONSTRAINT_SCHEMA = RC.CONSTRAINT_SCHEMA  AND KCU.CONSTRAINT_NAME = RC.CONSTRAINT_NAME\r\nWHERE\r\n    KCU.TABLE_NAME = '{0}' AND\r\n    KCU.COLUMN_NAME = '{1}' AND\r\n    KCU.CONSTRAINT_SCHEMA = 'dbo';\r\nIF @ConstraintName IS NOT NULL EXEC('alter table dbo.{0} drop constraint ' + @ConstraintName)";

        #endregion

        /// <summary>
        /// Static counterpart of the instance TestConnection for an arbitrary string: an empty
        /// result means the open succeeded, and anything else is the exception message.
        /// </summary>
        public static string TestConnection(string connectionString)
        {
            try
            {
                using (var sqlconnection = new System.Data.SqlClient.SqlConnection(connectionString))
                {
                    sqlconnection.Open();
                }
                
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Applies the choices made while creating a database. The root connection is denied by
        /// default only when IsLockedDownByDefault is set, and the data-source settings are read
        /// and written through the given connection string. A null settings object does nothing.
        /// </summary>
        public void ApplyCreateDatabaseSettings(CreateDatabaseSettings settings, string connectionString)
        {
            if (settings == null)
                return;

            // A root created here is saved only in the locked-down case; otherwise it stays a
            // local object and nothing is written for it.
            var connection = GetInitialConnectionRoot(connectionString);
            if (connection == null)
                connection = Connection.CreateRoot();

            if (settings.IsLockedDownByDefault)
            {
                connection.Security.RoleOverride = SecurityRoleOverride.Deny;
                SaveConnection(connection);
            }

            var ds = GetDataSourceSettings(connectionString);

            // AllowSubConnection can only be forced to False here; a true setting leaves the
            // stored value as it is. The next four values are copied unconditionally.
            if (!settings.AllowSubConnection)
            {
                ds.AllowSubConnection = DefaultBoolean.False;
            }

            ds.AllowVirtualGroups = settings.AllowVirtualGroups;
            ds.AllowLocalPasswordTemplates = settings.AllowLocalPasswordTemplates;
            ds.AllowLocalTemplates = settings.AllowLocalTemplates;
            ds.IsLockedDownByDefault = settings.IsLockedDownByDefault;

            SaveDataSourceSettings(ds, connectionString);
        }
        
        /// <summary>
        /// Copies from this instance into the argument, after the base part; a target that is not a
        /// SQLServerConnectionDataSource gets only the base copy. SafeForceConnectionString and
        /// SchemaInfo are not copied by this override.
        /// </summary>
        public override void Assign(BaseConnectionDataSource dataSource)
        {
            base.Assign(dataSource);

            if (!(dataSource is SQLServerConnectionDataSource sqlDataSource))
                return;

            sqlDataSource.Database = this.Database;
            sqlDataSource.Domain = this.Domain;
            sqlDataSource.LoginMode = this.LoginMode;
            sqlDataSource.SafePassword = this.SafePassword;
            sqlDataSource.Server = this.Server;
            sqlDataSource.User = this.User;
            sqlDataSource.AlwaysAskForPassword = base.AlwaysAskForPassword;
            sqlDataSource.SqlAzure = this.SqlAzure;

            // The SecureString session credentials are reference assignments, so both instances
            // share the same objects afterwards.
            sqlDataSource.AuthenticationPassword = this.AuthenticationPassword;
            sqlDataSource.ConnectionPassword = this.ConnectionPassword;
            sqlDataSource.ConnectionUserName = this.ConnectionUserName;
            sqlDataSource.ConnectionDomain = this.ConnectionDomain;
            sqlDataSource.Timeout = this.Timeout;
            sqlDataSource.CommandTimeout = this.CommandTimeout;
            sqlDataSource.UserNameEditable = this.UserNameEditable;

            sqlDataSource.AdvancedParameters = this.AdvancedParameters;

            sqlDataSource.PingOnlineMethod = this.PingOnlineMethod;
        }

        #region Authenticate methods

        /// <summary>
        /// Custom mode with a supported security layer authenticates against the application's user
        /// table, and every other case defers to the base. Either way, a user flagged to change
        /// password is offered the dialog. The offline hash and user name are then updated from the
        /// session credentials, even when authentication failed.
        /// </summary>
        public override bool Authenticate()
        {
            bool result;
            UserEntity user;

            // EnsureCustomCredentials may prompt, and so may throw UserCancelConnectionException
            // after three failed tries. AuthenticateCustom then checks the resulting session
            // credentials once more.
            if (this.LoginMode == SqlServerLoginMode.custom && Security.IsSupported)
            {
                EnsureCustomCredentials();
                result = AuthenticateCustom(this.ConnectionUserName, this.ConnectionPassword);
                var securityManager = (SQLServerSecuritySubDataSource)Security;

                user = Security.GetUser();
                // When the stored password format differs from the default chosen by
                // DatabaseVersion (Md5 below 306, Sha256 otherwise), the password just verified is
                // saved again in the default format. This happens inside its own transaction. A
                // failure there is logged and rolled back but does not change result, so the login
                // still succeeds and the old format stays.
                if (result && user.UserAccount.PasswordFormat != securityManager.DefaultUserEntityPasswordFormat) // password need to be migrated
                {
                    using(var conn = CreateDbConnection(-1, false))
                    {
                        IDbTransaction transaction = null;
                        try
                        {
                            conn.Open();
                            transaction = conn.BeginTransaction();
                            securityManager.SavePassword(user, this.ConnectionPassword.FromSecureString(), transaction);
                            transaction.Commit();
                        }
                        catch (Exception e)
                        {
                            LogManager.LogDebug(e);
                            if (transaction != null)
                                Rollback(transaction);
                        }
                    }
                }
            }
            else
            {
                result = base.Authenticate();
                user = Security.GetUser();
            }

            // UserMustChangePasswordAtNextLogon is cleared only on the in-memory user, and only
            // when the dialog reports success.
            if (result && user != null)
            {
                if (user.UserAccount.UserMustChangePasswordAtNextLogon)
                {
                    if (UIService.ShowChangePassword(false))
                        user.UserAccount.UserMustChangePasswordAtNextLogon = false;
                }
            }

            // The offline hash and name come from the session credentials. When no session user
            // name exists, the security layer's logged-in name is used instead.
            SecurityManager.OfflineHash = EncryptionManager.CreateHash(ConnectionPassword.FromSecureString());
            SecurityManager.OfflineUserName = ConnectionUserName;

            if (string.IsNullOrEmpty(SecurityManager.OfflineUserName))
            {
                if (Security != null)
                {
                    SecurityManager.OfflineUserName = Security.CurrentLoggedUserName;
                }
            }


            return result;
        }

        /// <summary>
        /// Returns false when the user name has no login data, or when Security is not the SQL
        /// Server security implementation. Only past both checks is the password tested by
        /// ValidateUserPassword.
        /// </summary>
        public bool AuthenticateCustom(string username, SecureString password)
        {
            var userLoginData = Security.GetUserLoginData(username);

            if (userLoginData == null)
                return false;

            if (!(Security is SQLServerSecuritySubDataSource securityManager))
                return false;

            return securityManager.ValidateUserPassword(userLoginData, password);
        }
        #endregion

        /// <summary>
        /// Clears the persisted User, Password and Domain after the base call; the session
        /// Connection* fields are emptied by ResetCredentialCache.
        /// </summary>
        public override void ClearCredentials()
        {
            base.ClearCredentials();
            Password = string.Empty;
            User = string.Empty;
            Domain = string.Empty;
        }

        /// <summary>
        /// Returns an unopened SqlConnection; the caller owns opening and disposing it.
        /// </summary>
        public override IDbConnection CreateDbConnection(string connectionString)
        {
            return new System.Data.SqlClient.SqlConnection(connectionString);
        }

        /// <summary>
        /// Succeeds only when exactly one row was deleted; an unknown ID affects 0 rows and gives
        /// false.
        /// </summary>
        public override bool DeleteDataSourceSettingHistory(int historyId)
        {
            string sql = "DELETE FROM {TABLEPREFIX}DataSourceSettingHistory WHERE ID = @ID";

            IDbDataParameter[] parameters = {
                CreateParameter("ID", historyId)
            };

            if (ExecuteNonQuery(sql, parameters) == 1)
                return true;

            return false;
        }

        /// <summary>
        /// With the stored password dropped, AlwaysAskForPassword makes EnsureCredentials prompt
        /// whenever no session password is held.
        /// </summary>
        public override void DisableDataSourcePassword()
        {
            base.DisableDataSourcePassword();
            SafePassword = string.Empty;
            AlwaysAskForPassword = true;
        }

        /// <summary>
        /// Returns the task from SqlCommand.ExecuteNonQueryAsync, and the caller waits on it, as
        /// IndexRebuild does by polling. A commandTimeout of -1 keeps the command's own value. Any
        /// other value is applied before PrepareDbCommand, which can still raise it: asking for 10
        /// with CommandTimeout 60 ends at 60.
        /// </summary>
        public Task<int> ExecuteNonQueryAsync(string sql,IDbConnection dbConnection, IDbDataParameter[] parameters, int commandTimeout = -1)
        {
            using (var command = (System.Data.SqlClient.SqlCommand)CreateDbCommand(sql, dbConnection))
            {
                AddParameters(command, parameters);

                if (commandTimeout != -1)
                    command.CommandTimeout = commandTimeout;

                this.PrepareDbCommand(command);
                return command.ExecuteNonQueryAsync();
            }
        }

        /// <summary>
        /// Recognizes one provider message by a fixed substring and prepends the localized
        /// native-client text to it; any other exception goes to the base formatting.
        /// </summary>
        public override string GetConnectionErrorMessage(Exception exception, bool includeGenericMessage = true)
        {
            if (exception.Message.Contains("ADO.net and this provider does not use the new .NET namespaces"))
            {
                return MsgResources.UnableToConnectToTheServerNativeClientNotInstalled + exception.Message;
            }
            return base.GetConnectionErrorMessage(exception, includeGenericMessage);
        }

        /// <summary>
        /// Rows come back newest first, by ModifiedDate. The casts for ID, ModifiedDate and
        /// EventProcessed throw on NULL values, while the three text columns become empty strings
        /// because DBNull.ToString returns an empty string.
        /// </summary>
        public override DataSourceSettingHistoryEntity[] GetDataSourceSettingHistories()
        {
            string sql = "SELECT * FROM {TABLEPREFIX}DataSourceSettingHistory ORDER BY ModifiedDate DESC";

            var dataTable = GetData(sql, null);
            dataTable.TableName = "DataSourceSettingHistories";

            var results = new List<DataSourceSettingHistoryEntity>();

            foreach (var dataRow in dataTable.Rows.OfType<DataRow>())
            {
                var entity = new DataSourceSettingHistoryEntity
                {
                    ID = (int)dataRow["ID"],
                    ModifiedDate = (DateTime)dataRow["ModifiedDate"],
                    ModifiedUserName = dataRow["ModifiedUserName"].ToString(),
                    ModifiedLoggedUserName = dataRow["ModifiedLoggedUserName"].ToString(),
                    Data = dataRow["Data"].ToString(),
                    EventProcessed = (bool) dataRow["EventProcessed"]
                };
                results.Add(entity);
            }

            return results.ToArray();
        }

        /// <summary>
        /// Returns an empty string unless exactly one row matches; a NULL Data value also reads as
        /// empty.
        /// </summary>
        public override string GetDataSourceSettingHistoryData(int historyId)
        {
            string sql = "SELECT Data FROM {TABLEPREFIX}DataSourceSettingHistory WHERE ID = @ID";

            IDbDataParameter[] parameters = {
                CreateParameter("ID", historyId)
            };

            var dataTable = GetData(sql, parameters);

            if(dataTable.Rows.Count != 1)
                return string.Empty;

            return dataTable.Rows[0][0].ToString();
        }

        /// <summary>
        /// Makes three attempts in falling order: the current cache column, then a legacy query,
        /// then a default query. The first try swallows every failure except
        /// UserCancelConnectionException, and the second also lets GoOfflineException through. The
        /// last has no handler, so its errors reach the caller.
        /// </summary>
        public override DataSourceSettings GetDataSourceSettings()
        {
            try
            {
                // The doubled braces survive string.Format as single ones: with CacheFieldName X
                // this becomes SELECT [X] FROM {TABLEPREFIX}DataSource.
                DataTable settings = GetData(string.Format("SELECT [{0}] FROM {{TABLEPREFIX}}DataSource", CacheFieldName), null);
                return ProcessDataSourceSettings(settings);
            }
            catch (UserCancelConnectionException)
            {
                throw;
            }
            catch
            {
                // ignored
            }

            try
            {
                DataTable settings = GetData(Resources.SQLSelectDataSourceSettingsLegacy, null);
                return ProcessDataSourceSettings(settings);
            }
            catch (GoOfflineException)
            {
                throw;
            }
            catch (UserCancelConnectionException)
            {
                throw;
            }
            catch
            {
                // ignored
            }

            DataTable dataTable = GetData(Resources.SQLSelectDataSourceSettingsDefault, null);
            return ProcessDataSourceSettings(dataTable);
        }

        /// <summary>
        /// Unlike the parameterless overload, this one and the transaction overload below try only
        /// the cache column and let every exception propagate. This one queries through the given
        /// connection string; the next reads inside the caller's transaction.
        /// </summary>
        public DataSourceSettings GetDataSourceSettings(String connectionString)
        {
            string cacheField = string.Format("SELECT [{0}] FROM {{TABLEPREFIX}}DataSource", CacheFieldName);
            var settings = GetData(cacheField, null, connectionString);
            return ProcessDataSourceSettings(settings);
        }

        public DataSourceSettings GetDataSourceSettings(IDbTransaction dbTransaction)
        {
            string cacheField = string.Format("SELECT [{0}] FROM {{TABLEPREFIX}}DataSource", CacheFieldName);
            var settings = GetData(cacheField, null, dbTransaction);
            return ProcessDataSourceSettings(settings);
        }

        /// <summary>
        /// Without repository support a plain query is used. Otherwise the current RepositoryID is
        /// passed, or the default repository ID when it is blank. nameof yields the member names
        /// themselves, so the parameter named GlobalRepositoryID carries the current repository and
        /// the one named UnsafeRepositoryID carries the default ID. The template is filled with the
        /// repository filter and that second parameter name.
        /// </summary>
        public override DataTable GetDiagnosticDataRAW()
        {
            if (Security == null || !Security.IsRepositorySupported)
                return GetData(Resources.SQLGetDiagnosticDataRAW, null);

            string repositoryID = string.IsNullOrWhiteSpace(RepositoryID) ? ConnectionDefinitionManager.DefaultRepositoryID.ToString() : RepositoryID;

            IDbDataParameter paramRepositoryID = CreateParameter(nameof(DatabaseConstants.GlobalRepositoryID), repositoryID);
            IDbDataParameter paramGlobalRepositoryID = CreateParameter(nameof(DatabaseConstants.UnsafeRepositoryID), ConnectionDefinitionManager.DefaultRepositoryID.ToString());

            IDbDataParameter[] param = { paramRepositoryID, paramGlobalRepositoryID };

            string sql = String.Format(Resources.SQLGetDiagnosticDataRAWFormat, Resources.SQLDiagnosticRepositoryFilter, nameof(DatabaseConstants.UnsafeRepositoryID));

            return GetData(sql, param);
        }

        public override string GetErrorMessageInformation()
        {
            return "SQL Server - db_ver=" + DatabaseVersion;
        }

        /// <summary>
        /// Takes two round trips. SQLReadSchema yields one count statement per table, Aggregate
        /// joins them with UNION ALL, and the result goes into SQLGetSchemaXml as {0}. Aggregate
        /// without a seed throws InvalidOperationException when the database has no user tables.
        /// Both queries use ConnectionString, so they may prompt for credentials.
        /// </summary>
        public override string GetSchemaXml()
        {
            string objectConditions = SqlClientUtils.GetDataSet(SQLReadSchema, ConnectionString).Tables[0].AsEnumerable().Select(x => x[0].ToString()).Aggregate((a, b) => a + " UNION ALL " + b);
            var p = new System.Data.SqlClient.SqlParameter { ParameterName = "RDMVersion", Value = Services.Managers.SystemManager.SystemManager.AssemblyVersion };
            var xml = SqlClientUtils.ExecuteScalar<string>(string.Format(SQLGetSchemaXml, objectConditions), ConnectionString, new[] { p });

            // SchemaInfo is inserted right after the 8-character opening tag: <Schema><Meta>...
            // with SchemaInfo <Info/> becomes <Schema><Info/><Meta>.... A document that does not
            // start with that exact tag is returned unchanged.
            if (!string.IsNullOrEmpty(SchemaInfo) && xml != null)
            {
                if (xml.StartsWith("<Schema>"))
                    xml = xml.Insert(8, SchemaInfo);
            }

            return xml;
        }

        /// <summary>
        /// Reads ID, Data and the security-group column for every row of the secure-groups query. A
        /// row that fails to read is logged and skipped rather than aborting the list. Decrypting
        /// and deserializing the collected rows is left to DatabaseConnectionInformation.
        /// </summary>
        public override Connection[] GetSecureConnectionGroups()
        {
            using (var dbCon = CreateDbConnection(-1, false))
            {
                if (dbCon == null)
                    return Array.Empty<Connection>();

                var values = new List<DatabaseConnectionInformation>();

                dbCon.Open();

                using (var dbCmd = CreateDbCommand(Resources.SQLGetSecureConnectionGroups, dbCon))
                {
                    PrepareDbCommand(dbCmd);

                    using (var reader = dbCmd.ExecuteReader())
                    {
                        // Ordinals are resolved once before the loop, so a missing column throws
                        // here, outside the per-row handler.
                        int connectionIdIndex = reader.GetOrdinal("ID");
                        int valueIndex = reader.GetOrdinal("Data");
                        int securityIndex = reader.GetOrdinal(DatabaseConstants.SecurityGroupField);
                        
                        while (reader.Read())
                        {
                            try
                            {
                                var info = new DatabaseConnectionInformation
                                {
                                    ConnectionID = ReadGuid(reader, connectionIdIndex),
                                    Value = reader.GetString(valueIndex),
                                    SecurityGroup = ReadNullGuid(reader, securityIndex)
                                };
                                values.Add(info);
                            }
                            catch (Exception ex)
                            {
                                LogManager.LogDebug(ex);
                            }
                        }
                    }

                    return DatabaseConnectionInformation.DecryptAndDeserializeData(this, values);
                }
            }
        }

        /// <summary>
        /// Runs one statement chosen by position from the list PrepareIndexRebuild stored. A
        /// negative, out-of-range or not-yet-prepared position returns false without touching the
        /// database.
        /// </summary>
        public override bool IndexRebuild(Int32 index)
        {
            if (index < 0)
                return false;

            if (ArrayUtils.IsNullOrEmpty(indexes))
                return false;

            if (index >= indexes.Length)
                return false;

            try
            {
                using (var dbCon = CreateDbConnection(-1, false))
                {
                    dbCon.Open();
                    var task = ExecuteNonQueryAsync(indexes[index], dbCon, null, -1);

                    // The asynchronous rebuild is waited on by polling every 100 ms on the calling
                    // thread, so this call blocks until the statement finishes. The connection
                    // stays open for the whole wait because the using block ends only afterwards.
                    while (!task.IsCompleted)
                    {
                        Thread.Sleep(100);
                    }

                }
                return true;
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
                return true;
            }
        }

        /// <summary>
        /// Base locking runs first; IsLocked is set only when AllowLock permits, which rules out
        /// the integrated modes.
        /// </summary>
        public override void Lock()
        {
            base.Lock();

            if (AllowLock)
                IsLocked = true;
        }

        /// <summary>
        /// IsOfflineCacheDirty is set to true before the comparisons, and each check that returns
        /// early leaves it true. It goes back to false only when every OriginalCompare call returns
        /// false and LoginMode and UserNameEditable are equal. A flag already set by the base call
        /// is kept, and a non-SQL-Server original changes nothing further.
        /// </summary>
        public override void OfflineCacheDirty(BaseConnectionDataSource original)
        {
            base.OfflineCacheDirty(original);
            if (IsOfflineCacheDirty)
                return;
            if (!(original is SQLServerConnectionDataSource dataSource))
                return;

            IsOfflineCacheDirty = true;

            if (OriginalCompare(dataSource.Database, Database)) return;
            if (dataSource.LoginMode != LoginMode) return;
            if (OriginalCompare(dataSource.SafePassword, SafePassword)) return;
            if (OriginalCompare(dataSource.Server, Server)) return;
            if (OriginalCompare(dataSource.User, User)) return;
            if (OriginalCompare(dataSource.ConnectionPassword, ConnectionPassword)) return;
            if (OriginalCompare(dataSource.ConnectionUserName, ConnectionUserName)) return;
            if (dataSource.UserNameEditable != UserNameEditable) return;

            IsOfflineCacheDirty = false;
        }

        /// <summary>
        /// Decides reachability without opening a SQL connection. An empty server gives false,
        /// while AlwaysOnline and any name containing database.windows.net give true without
        /// probing. Otherwise the host is probed once by ICMP ping or TCP connect, and any
        /// exception is logged and gives false.
        /// </summary>
        public override bool PingOnline()
        {
            try
            {
                if (string.IsNullOrEmpty(Server))
                    return false;

                if (PingOnlineMethod == PingOnlineMethod.AlwaysOnline)
                    return true;

                if (Server.ToLower().Contains("database.windows.net"))
                    return true;

                // Host and port come from the text before any backslash. For example, sql01,1444
                // gives host sql01 and port 1444, and sql01\INST gives sql01 on 1433. sql01,abc
                // falls back to 1433 because ToInt returns its default. A port written after the
                // instance name is never seen, since everything after the backslash is dropped.
                var serverName = Server.Split('\\')[0].Trim();
                var port = 1433;

                if (serverName.Contains(","))
                {
                    var val = serverName.Split(',');
                    serverName = val[0].Trim();
                    if (val.Length > 1)
                    {
                        port = StringUtils.ToInt(val[1], 1433);
                    }
                }

                // PingOnlineMethod.Ping selects ICMP, and every other method reaching this point
                // uses a TCP connect to the port found above; either way one packet is sent.
                var connectionStatus = PingManager.IsOnline(new IsOnlineParameter(serverName)
                {
                    Method = PingOnlineMethod == PingOnlineMethod.Ping ? PingConnectionMethod.Ping : PingConnectionMethod.TCP,
                    Port = port,
                    PacketCount = 1,
                });

                return connectionStatus;
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
                return false;
            }
        }

        public override void PrepareDbCommand(IDbCommand dbCommand)
        {
            var sql = dbCommand.CommandText;

            foreach (IDbDataParameter param in dbCommand.Parameters)
            {
                sql = sql.ReplaceFirst(Resources.SQLParameterPlaceholder, "@" + param.ParameterName.TrimStart('@'));
            }

            dbCommand.CommandText = sql;
            // a bare name is one of the script's procedures, called with the command's parameters
            if (sql.Trim().IndexOfAny(new[] { ' ', '\r', '\n', '\t' }) < 0)
                dbCommand.CommandType = CommandType.StoredProcedure;

            // Raises but never lowers the timeout; CommandTimeout shows worked values.
            if (CommandTimeout > 0)
                if (CommandTimeout > dbCommand.CommandTimeout)
                    dbCommand.CommandTimeout = CommandTimeout;
        }

        /// <summary>
        /// The first pair is always the Connections index entry. Each row of the fragmentation
        /// query then adds a display name (column 0) and its rebuild statement (column 1). A read
        /// failure part way through is logged, and the pairs read so far are kept. The local list
        /// shadows the field, hence the explicit this.indexes when storing the statements.
        /// </summary>
        public override string[] PrepareIndexRebuild()
        {
            List<string> indexesName = new List<string>();
            List<string> indexes = new List<string>();

            indexesName.Add("Index Connections");
            indexes.Add(Resources.SQLIndexConnections);

            using (var dbCon = CreateDbConnection(-1, false))
            {
                dbCon.Open();
                
                using (var reader = ExecuteReader(Resources.SQLIndexFragmented, dbCon, null))
                {
                    try
                    {
                        while (reader.Read())
                        {
                            indexesName.Add(reader.ReadString(0));
                            indexes.Add(reader.ReadString(1));
                        }
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogDebug(ex);
                    }
                }
            }

            this.indexes = indexes.ToArray();
            return indexesName.ToArray();
        }

        /// <summary>
        /// Connections and the optional data-source settings are written in one transaction, so
        /// both are committed or the rollback undoes both. On any exception the full exception text
        /// is shown and false is returned.
        /// </summary>
        public override bool ReSaveConnections(Connection[] connections, DataSourceSettings dataSourceSettings)
        {
            using (var dbCon = CreateDbConnection(-1, false))
            {
                if (dbCon == null)
                    return false;

                dbCon.Open();

                using (var tran = dbCon.BeginTransaction())
                {
                    try
                    {
                        bool ret = SaveConnections(connections, tran, SecurityProviderManager.Provider);

                        if (dataSourceSettings != null)
                        {
                            SaveDataSourceSettings(dataSourceSettings, tran);
                        }

                        tran.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        Rollback(tran);
                        UIService.ShowErrorMessage(ex.ToString());
                        return false;
                    }

                }
            }
        }

        /// <summary>
        /// Drops everything that identifies the current session. That covers the Connection*
        /// credentials (set to an empty SecureString rather than null) and the cache ID. It also
        /// covers the session state registered by EnsureCredentials and EnsureCustomCredentials,
        /// and the authentication manager's logon. The next ConnectionString read prompts again
        /// unless the stored credentials suffice.
        /// </summary>
        public override void ResetCredentialCache()
        {
            ConnectionPassword = StringUtils.EmptySecureString;
            ConnectionUserName = string.Empty;
            ConnectionDomain = string.Empty;
            ConnectionCacheID = string.Empty;
            DataSourceManager.RemoveSessionState(ID.ToString());
            DataSourceAuthenticationManager.Logoff(this);
        }

        /// <summary>
        /// The settings are serialized into one string parameter named CachePattern, the nameof
        /// text. With history disabled, SQLInitHistory runs with only that parameter and the method
        /// returns. Otherwise the current logged-in and Windows user names are added for the
        /// history row.
        /// </summary>
        public override void SaveDataSourceSettings(DataSourceSettings dataSourceSettings, IDbTransaction dbTransaction)
        {
            var dbParameter = new List<IDbDataParameter>();

            dbParameter.Add(CreateParameter(nameof(DatabaseConstants.CachePattern), SerializationManager.SaveObjectToString(dataSourceSettings)));

            if (!DataSourceManager.AllowDataSourceSettingsHistory)
            {
                ExecuteNonQuery(Resources.SQLInitHistory, dbTransaction, dbParameter.ToArray(), -1);
                return;
            }

            // ToDbValue turns a null name into DBNull, because ADO.NET treats a parameter whose
            // Value is null as not supplied.
            dbParameter.Add(CreateParameter("LoggedUserName", ToDbValue(SecurityManager.CurrentLoggedUserName)));
            dbParameter.Add(CreateParameter("WindowsUserName", ToDbValue(SecurityManager.CurrentWindowsUserName)));

            var result = ExecuteNonQuery(Resources.SQLSaveDataSourceSettings, dbTransaction, dbParameter.ToArray(), -1);
        }

        /// <summary>
        /// The DB login user name is written only in custom mode, the one mode whose connection
        /// string uses it.
        /// </summary>
        public override bool ShouldSerializeDBLoginUserName()
        {
            return base.ShouldSerializeDBLoginUserName() && loginMode == SqlServerLoginMode.custom;
        }

        public bool ShouldSerializeIntegratedSecurity() => this.IntegratedSecurity;

        public override bool ShouldSerializeSafeDBLoginPassword()
        {
            return base.ShouldSerializeDBLoginUserName() && loginMode == SqlServerLoginMode.custom;
        }

        /// <summary>
        /// Written only when true and outside integrated mode; false is the declared default and is
        /// never written.
        /// </summary>
        public bool ShouldSerializeUserNameEditable()
        {
            if (!UserNameEditable)
                return false;

            return !IntegratedSecurity;
        }

        /// <summary>
        /// Instances still on the Default offline mode are moved to ExcludeCredential, and any
        /// explicit choice is left alone.
        /// </summary>
        public override void Migrate()
        {
            base.Migrate();

            if (OfflineMode == OfflineMode.Default)
                OfflineMode = OfflineMode.ExcludeCredential;
        }

        /// <summary>
        /// Re-encrypts one table's versioned text from oldKey to newKey. Each row is decrypted and
        /// encrypted again. An empty result is logged with the row's version and the row is skipped
        /// by returning false, so it adds no SQL and does not advance the batch index. Accepted
        /// rows add a data parameter and a version parameter whose names carry index, the row's
        /// position within the current batch. Each UPDATE in a batch of up to 100 therefore has
        /// distinct parameter names.
        /// </summary>
        internal void ReEncryptVersionedText(byte[] oldKey, byte[] newKey)
        {
            ProcessRowsInBatches(Resources.SQLSelectVersionedTextForReEncryption, (record, index, sql, parameters) =>
            {
                var versionOrdinal = record.GetOrdinal(Resources.ReEncryptVersionColumn);
                var dataOrdinal = record.GetOrdinal(Resources.ReEncryptTextDataColumn);
                var version = record.GetInt64(versionOrdinal);
                var data = AdvancedEncryptionManager.AdvancedEncrypt(AdvancedEncryptionManager.AdvancedDecrypt(record.GetString(dataOrdinal), oldKey), newKey);

                if (string.IsNullOrEmpty(data))
                {
                    LogManager.LogInfo(Resources.ReEncryptTextFailedMessage + version);
                    return false;
                }

                parameters.Add(CreateParameter(string.Format(Resources.ReEncryptDataParameterFormat, index), data));
                parameters.Add(CreateParameter(string.Format(Resources.ReEncryptVersionParameterFormat, index), version));
                sql.AppendLine(string.Format(Resources.SQLUpdateVersionedText, index));
                return true;
            }, 100);
        }

        /// <summary>
        /// Follows the same procedure as ReEncryptVersionedText, applied to the secondary
        /// versioned-text query and its own UPDATE statement.
        /// </summary>
        internal void ReEncryptVersionedTextSecondary(byte[] oldKey, byte[] newKey)
        {
            ProcessRowsInBatches(Resources.SQLSelectVersionedTextSecondaryForReEncryption, (record, index, sql, parameters) =>
            {
                var versionOrdinal = record.GetOrdinal(Resources.ReEncryptVersionColumn);
                var dataOrdinal = record.GetOrdinal(Resources.ReEncryptTextDataColumn);
                var version = record.GetInt64(versionOrdinal);
                var data = AdvancedEncryptionManager.AdvancedEncrypt(AdvancedEncryptionManager.AdvancedDecrypt(record.GetString(dataOrdinal), oldKey), newKey);

                if (string.IsNullOrEmpty(data))
                {
                    LogManager.LogInfo(Resources.ReEncryptTextFailedMessage + version);
                    return false;
                }

                parameters.Add(CreateParameter(string.Format(Resources.ReEncryptDataParameterFormat, index), data));
                parameters.Add(CreateParameter(string.Format(Resources.ReEncryptVersionParameterFormat, index), version));
                sql.AppendLine(string.Format(Resources.SQLUpdateVersionedTextSecondary, index));
                return true;
            }, 100);
        }

        /// <summary>
        /// Variant keyed by a 64-bit integer key column instead of a version. The key is logged on
        /// failure and bound as the row identifier of the UPDATE.
        /// </summary>
        internal void ReEncryptTextByKey(byte[] oldKey, byte[] newKey)
        {
            ProcessRowsInBatches(Resources.SQLSelectTextByKeyForReEncryption, (record, index, sql, parameters) =>
            {
                var keyOrdinal = record.GetOrdinal(Resources.ReEncryptKeyColumn);
                var dataOrdinal = record.GetOrdinal(Resources.ReEncryptTextDataColumn);
                var key = record.GetInt64(keyOrdinal);
                var data = AdvancedEncryptionManager.AdvancedEncrypt(AdvancedEncryptionManager.AdvancedDecrypt(record.GetString(dataOrdinal), oldKey), newKey);

                if (string.IsNullOrEmpty(data))
                {
                    LogManager.LogInfo(Resources.ReEncryptKeyFailedMessage + key);
                    return false;
                }

                parameters.Add(CreateParameter(string.Format(Resources.ReEncryptDataParameterFormat, index), data));
                parameters.Add(CreateParameter(string.Format(Resources.ReEncryptKeyParameterFormat, index), key));
                sql.AppendLine(string.Format(Resources.SQLUpdateTextByKey, index));
                return true;
            }, 100);
        }

        /// <summary>
        /// Binary variant: GetValue with an as byte[] cast yields null for a NULL column instead of
        /// throwing, and a null or empty re-encrypted array marks the row as skipped.
        /// </summary>
        internal void ReEncryptVersionedBinary(byte[] oldKey, byte[] newKey)
        {
            ProcessRowsInBatches(Resources.SQLSelectVersionedBinaryForReEncryption, (record, index, sql, parameters) =>
            {
                var versionOrdinal = record.GetOrdinal(Resources.ReEncryptVersionColumn);
                var dataOrdinal = record.GetOrdinal(Resources.ReEncryptBinaryDataColumn);
                var version = record.GetInt64(versionOrdinal);
                var data = AdvancedEncryptionManager.AdvancedEncrypt(AdvancedEncryptionManager.AdvancedDecrypt(record.GetValue(dataOrdinal) as byte[], oldKey), newKey);

                if (ArrayUtils.IsNullOrEmpty(data))
                {
                    LogManager.LogInfo(Resources.ReEncryptBinaryFailedMessage + version);
                    return false;
                }

                parameters.Add(CreateParameter(string.Format(Resources.ReEncryptBinaryParameterFormat, index), data));
                parameters.Add(CreateParameter(string.Format(Resources.ReEncryptVersionParameterFormat, index), version));
                sql.AppendLine(string.Format(Resources.SQLUpdateVersionedBinary, index));
                return true;
            }, 100);
        }

        /// <summary>
        /// Binary variant whose rows are identified by a GUID ID column, bound through the ID
        /// parameter format.
        /// </summary>
        internal void ReEncryptBinaryById(byte[] oldKey, byte[] newKey)
        {
            ProcessRowsInBatches(Resources.SQLSelectBinaryByIdForReEncryption, (record, index, sql, parameters) =>
            {
                var idOrdinal = record.GetOrdinal("ID");
                var dataOrdinal = record.GetOrdinal(Resources.ReEncryptBinaryDataColumn);
                var id = record.GetGuid(idOrdinal);
                var data = AdvancedEncryptionManager.AdvancedEncrypt(AdvancedEncryptionManager.AdvancedDecrypt(record.GetValue(dataOrdinal) as byte[], oldKey), newKey);

                if (ArrayUtils.IsNullOrEmpty(data))
                {
                    LogManager.LogInfo(Resources.ReEncryptBinaryByIdFailedMessage + id);
                    return false;
                }

                parameters.Add(CreateParameter(string.Format(Resources.ReEncryptBinaryParameterFormat, index), data));
                parameters.Add(CreateParameter(string.Format(Resources.ReEncryptIdParameterFormat, index), id));
                sql.AppendLine(string.Format(Resources.SQLUpdateBinaryById, index));
                return true;
            }, 100);
        }

        /// <summary>
        /// Token rows store the session key as hex inside serialized token info. Each row is
        /// deserialized and its SafeSessionKey decoded from hex, re-encrypted and encoded back to
        /// hex. The whole object is then serialized again. A row that does not deserialize is
        /// logged by key and skipped. The date and key are bound next to the new info for the
        /// UPDATE.
        /// </summary>
        internal void ReEncryptTokenSessionKeys(byte[] oldKey, byte[] newKey)
        {
            ProcessRowsInBatches(Resources.SQLSelectTokensForReEncryption, (record, index, sql, parameters) =>
            {
                var keyOrdinal = record.GetOrdinal(Resources.TokenKeyColumn);
                var dateOrdinal = record.GetOrdinal(Resources.TokenDateColumn);
                var infoOrdinal = record.GetOrdinal(Resources.TokenInfoColumn);
                var key = record.GetString(keyOrdinal);
                var date = record.GetDateTime(dateOrdinal);
                var tokenInfo = SerializationUtils.LoadObjectFromString<RDMOTokenInfoEntity>(record.GetString(infoOrdinal), false);

                if (tokenInfo == null)
                {
                    LogManager.LogInfo(Resources.TokenFailedMessage + key);
                    return false;
                }

                var sessionKey = AdvancedEncryptionManager.AdvancedEncrypt(AdvancedEncryptionManager.AdvancedDecrypt(StringUtils.HexStringToByteArray(tokenInfo.SafeSessionKey), oldKey), newKey);
                tokenInfo.SafeSessionKey = StringUtils.ByteArrayToHexString(sessionKey);
                var serializedTokenInfo = SerializationUtils.SaveObjectToString(tokenInfo);

                parameters.Add(CreateParameter(string.Format(Resources.TokenInfoParameterFormat, index), serializedTokenInfo));
                parameters.Add(CreateParameter(string.Format(Resources.TokenDateParameterFormat, index), date));
                parameters.Add(CreateParameter(string.Format(Resources.TokenKeyParameterFormat, index), key));
                sql.AppendLine(string.Format(Resources.SQLUpdateToken, index));
                return true;
            }, 100);
        }

        internal void SetSecurityManagerOverride(ISecurityManager securityManager)
        {
            SecurityManagerOverride = securityManager;
        }


        #region Query Execution extended required by offline file

        /// <summary>
        /// These factory overrides give the base class the SQL Server versions of its sub data
        /// sources and ADO.NET objects. The handbook source is the generic database implementation
        /// rather than a SQL Server one.
        /// </summary>
        protected override AttachmentSubDataSource CreateAttachmentSubDataSource()
        {
            return new SQLServerAttachmentSubDataSource();
        }

        /// <summary>
        /// The adapter uses the given command for selects; a command that is not a SqlCommand
        /// leaves SelectCommand null because of the as cast.
        /// </summary>
        protected override IDbDataAdapter CreateDbDataAdapter(IDbCommand dbCommand)
        {
            return new System.Data.SqlClient.SqlDataAdapter
            {
                SelectCommand = dbCommand as System.Data.SqlClient.SqlCommand
            };
        }

        protected override HandbookSubDataSource CreateHandbookSubDataSource()
        {
            return new DatabaseHandbookSubDataSource();
        }

        protected override InformationSubDataSource CreateInformationSubDataSource()
        {
            return new SQLServerInformationSubDataSource();
        }

        protected override LogSubDataSource CreateLogSubDataSource()
        {
            return new SQLServerLogSubDataSource();
        }

        protected override IDbDataParameter CreateParameter()
        {
            return new System.Data.SqlClient.SqlParameter();
        }

        protected override SecuritySubDataSource CreateSecuritySubDataSource()
        {
            return new SQLServerSecuritySubDataSource();
        }

        protected override StateSubDataSource CreateStateSubDataSource()
        {
            return new SQLServerStateSubDataSource();
        }

        protected override TodoSubDataSource CreateTodoSubDataSource()
        {
            return new SQLServerTodoSubDataSource();
        }

        /// <summary>
        /// These overloads fix the SqlDbType, and optionally the size, up front instead of
        /// inferring them from a value; Value is left unset for the caller.
        /// </summary>
        protected internal IDbDataParameter CreateParameter(string parameterName, System.Data.SqlDbType dbType)
        {
            var p = new System.Data.SqlClient.SqlParameter(parameterName, dbType);
            return p;
        }

        protected internal IDbDataParameter CreateParameter(string parameterName, System.Data.SqlDbType dbType, Int32 size)
        {
            var p = new System.Data.SqlClient.SqlParameter(parameterName, dbType, size);
            return p;
        }

        /// <summary>
        /// Applies a 15-second minimum connect timeout to the current ConnectionString: 5 becomes
        /// 15 and 30 stays 30. Reading ConnectionString may prompt for credentials.
        /// </summary>
        protected override string GetConectionStringWithTimeout(int timeout)
        {

            var builder = new SqlConnectionStringBuilder(this.ConnectionString)
            {
                ConnectTimeout = timeout < 15 ? 15 : timeout
            };

            var ret = builder.ToString();
            return ret;
        }

        /// <summary>
        /// The cache field name is spliced into the query template, and the scalar result becomes
        /// the connection cache ID.
        /// </summary>
        protected override string GetConnectionCacheID()
        {
            return ExecuteScalar<string>(String.Format(Resources.SQLGetConnectionCacheID, CacheFieldName), null);
        }

        /// <summary>
        /// Clearing the cached version before the base runs means that later reads through
        /// DatabaseVersion see the upgraded number and set the matching password format.
        /// </summary>
        protected override void AfterUpgrade(bool silent)
        {
            this.version = -1;
            base.AfterUpgrade(silent);
        }

        /// <summary>
        /// Runs the name-length pass over existing objects before any upgrade script executes.
        /// </summary>
        protected override void BeforeUpgrade(bool silent)
        {
            UpgradeFixNameTooLong();
        }

        /// <summary>
        /// Keeps server, credentials and options but points the catalog at master; a null or empty
        /// string is returned unchanged.
        /// </summary>
        protected override string GetMasterConnectionString(string connectionString)
        {
            if (String.IsNullOrEmpty(connectionString))
                return connectionString;

            var builder = new SqlConnectionStringBuilder(connectionString)
            {
                InitialCatalog = "master"
            };

            var ret = builder.ToString();
            return ret;
        }

        /// <summary>
        /// Passes the same two repository IDs as GetDiagnosticDataRAW, plus a third named
        /// SafeRepositoryID that carries RepositoryManager.GlobalRepositoryID. A null result falls
        /// back to the base implementation.
        /// </summary>
        protected override byte[] GetMaxSessionVersion()
        {
            string repositoryID = string.IsNullOrWhiteSpace(RepositoryID) ? ConnectionDefinitionManager.DefaultRepositoryID.ToString() : RepositoryID;

            IDbDataParameter[] parameters = {
                CreateParameter(nameof(DatabaseConstants.GlobalRepositoryID), repositoryID),
                CreateParameter(nameof(DatabaseConstants.UnsafeRepositoryID), ConnectionDefinitionManager.DefaultRepositoryID),
                CreateParameter(nameof(DatabaseConstants.SafeRepositoryID), RepositoryManager.GlobalRepositoryID)
            };

            var ret = ExecuteScalar<byte[]>(SQLMaxVersion, parameters);

            if (ret == null)
                return base.GetMaxSessionVersion();

            return ret;
        }

        #endregion

        #region private static methode
        /// <summary>
        /// Normalizes an Azure server name: it trims the name and adds the TCP prefix and the Azure
        /// host suffix only when they are missing. Applying it twice gives the same result, so
        /// names that are already complete pass through unchanged. Null or empty input is returned
        /// as is.
        /// </summary>
        private static string ToAzureDataSource(string serverName)
        {
            if (string.IsNullOrEmpty(serverName))
                return serverName;
            serverName = serverName.Trim();
            if (!serverName.StartsWith(Resources.SqlServerTcp))
            {
                serverName = Resources.SqlServerTcp + serverName;
            }
            if (!serverName.EndsWith(Resources.AzureSuffix))
            {
                serverName += Resources.AzureSuffix;
            }
            return serverName;
        }
        /// <summary>
        /// Key for EncryptBasic and DecryptBasic of SafePassword and SafeForceConnectionString. It
        /// is static, so every instance shares it.
        /// </summary>
        private static string GetCryptoKey()
        {
            return "CRYPTO_KEY_PLACEHOLDER";
        }
        #endregion

        private static void ClearInvalidCharInDatatable(DataTable dt)
        {
            if (dt == null)
                return;

            if (!dt.Columns.Contains(Resources.ExcludedTableNameColumn))
                return;

            for (int i = dt.Rows.Count - 1; i >= 0; i--)
            {
                DataRow dr = dt.Rows[i];
                string tableName = (string)dr[Resources.ExcludedTableNameColumn];

                if (tableName == "master" ||
                    tableName == Resources.ExcludedTableName1 ||
                    tableName == Resources.ExcludedTableName2 ||
                    tableName == Resources.ExcludedTableName3)
                {
                    dr.Delete();
                }
            }
        }

        /// <summary>
        /// Maps null to DBNull.Value and returns any other string unchanged, including an empty
        /// one.
        /// </summary>
        private static object ToDbValue(string value)
        {
            if (value == null)
                return DBNull.Value;

            return value;
        }

        /// <summary>
        /// Returns -1 when no connection can be made or any error occurs, which DatabaseVersion
        /// treats as unknown and retries. UserCancelConnectionException is rethrown so that a
        /// canceled credential prompt is not mistaken for an unknown version.
        /// </summary>
        private int GetDatabaseVersion()
        {
            try
            {
                using (var dbConnection = CreateDbConnection(10, false))
                {
                    if (dbConnection == null)
                        return -1;

                    dbConnection.Open();
                    return ExecuteScalar(Resources.SQLGetDatabaseVersion, dbConnection, null);
                }
            }
            catch (UserCancelConnectionException)
            {
                throw;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Before upgrading, renames the objects reported by SQLSelectNameTooLong. A failing lookup
        /// is logged silently and the pass is skipped. Each row is handled on its own, so a failing
        /// row is logged and the rest continue.
        /// </summary>
        private void UpgradeFixNameTooLong()
        {
            DataTable dataTable = null;
            try
            {
                dataTable = GetData(Resources.SQLSelectNameTooLong, null);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
            }

            if (dataTable == null)
                return;

            if (dataTable.Rows.Count == 0)
                return;

            foreach (DataRow row in dataTable.Rows)
            {
                try
                {
                    // Rows without a table name are skipped. Table and object names have the
                    // search text replaced before they are formatted into the statement.
                    if (row.IsNull(Resources.NameTooLongTableColumn))
                        continue;

                    var tableName = row[Resources.NameTooLongTableColumn].ToString().Replace(Resources.NameTooLongSearchText, Resources.NameTooLongReplaceText);
                    var objectName = row[Resources.NameTooLongObjectColumn].ToString().Replace(Resources.NameTooLongSearchText, Resources.NameTooLongReplaceText);

                    // Rows without a constraint name use the plain template, and rows with one use
                    // the constraint template; both take the table as {0} and the object as {1}.
                    if (row.IsNull(Resources.NameTooLongConstraintColumn))
                    {
                        ExecuteNonQuery(string.Format(Resources.SQLFixNameTooLongFormat, tableName, objectName));
                        continue;
                    }

                    ExecuteNonQuery(string.Format(Resources.SQLFixNameTooLongConstraintFormat, tableName, objectName));
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentError(ex);
                }
            }
        }

        /// <summary>
        /// Fills the session credentials for the password-based modes. A prompt happens only when
        /// the session lacks a user name or password and, in addition, prompting is forced or the
        /// stored User or Password is empty. Example: stored User u and Password p,
        /// AlwaysAskForPassword false, empty session: no prompt, ConnectionPassword becomes p and
        /// ConnectionUserName the expanded u. With AlwaysAskForPassword true the dialog appears
        /// instead.
        /// </summary>
        private void EnsureCredentials()
        {
            var hasConnectionCredentials = !StringUtils.IsNullOrEmpty(ConnectionPassword) && !string.IsNullOrEmpty(ConnectionUserName);

            if (!hasConnectionCredentials && (AlwaysAskForPassword || string.IsNullOrEmpty(User) || string.IsNullOrEmpty(Password)))
            {
                PromptCredentials(User);
            }
            else if (StringUtils.IsNullOrEmpty(ConnectionPassword))
            {
                ConnectionPassword = StringUtils.ToSecureString(Password);
            }

            // Only the fallback from User is variable-expanded here; names from the dialog or from
            // PowerShell are kept as given, unlike in EnsureCustomCredentials.
            if (string.IsNullOrEmpty(ConnectionUserName))
                ConnectionUserName = VariableManager.ExpandVariables(User);

            if (string.IsNullOrEmpty(ConnectionDomain))
                ConnectionDomain = Domain;

            // Registered on every call, even when nothing changed, under the same data source ID
            // that ResetCredentialCache removes.
            DataSourceManager.AddSessionState(new DataSourceSessionState(ID.ToString(), ConnectionUserName, string.Empty, ConnectionPassword));
        }

        /// <summary>
        /// Custom-mode counterpart of EnsureCredentials. PowerShell credentials for this ID are
        /// taken first on every call and overwrite any session values. The final user name is
        /// always variable-expanded, whatever its source. Prompting goes to the three-try
        /// PromptCustomCredentials.
        /// </summary>
        private void EnsureCustomCredentials()
        {
            var powerShellCredentials = DataSourceManager.FindPowerShellCredentials(ID.ToString());
            if (powerShellCredentials != null)
            {
                ConnectionUserName = powerShellCredentials.UserName;
                ConnectionPassword = powerShellCredentials.Password;
            }

            var hasConnectionCredentials = !StringUtils.IsNullOrEmpty(ConnectionPassword) && !string.IsNullOrEmpty(ConnectionUserName);

            if (!hasConnectionCredentials && (AlwaysAskForPassword || string.IsNullOrEmpty(User) || string.IsNullOrEmpty(Password)))
            {
                PromptCustomCredentials(User);
            }
            else if (StringUtils.IsNullOrEmpty(ConnectionPassword))
            {
                ConnectionPassword = StringUtils.ToSecureString(Password);
            }

            if (string.IsNullOrEmpty(ConnectionUserName))
                ConnectionUserName = User;

            ConnectionUserName = VariableManager.ExpandVariables(ConnectionUserName);

            if (string.IsNullOrEmpty(ConnectionDomain))
                ConnectionDomain = Domain;

            DataSourceManager.AddSessionState(new DataSourceSessionState(ID.ToString(), ConnectionUserName, string.Empty, ConnectionPassword));
        }

        /// <summary>
        /// Reads rows on its own connection inside a ReadCommitted transaction, and processRow
        /// appends one UPDATE with its parameters per accepted row. The count of accepted rows is
        /// also the index passed to processRow and resets after each flush. With batchSize 100 and
        /// 230 accepted rows, ExecuteNonQuery runs at 100, at 200, and once more for the last 30.
        /// Rejected rows do not count. A null callback or empty query returns at once.
        /// </summary>
        private void ProcessRowsInBatches(string query, Func<IDataRecord, int, StringBuilder, List<IDbDataParameter>, bool> processRow, int batchSize = 100)
        {
            if (processRow == null || string.IsNullOrEmpty(query))
                return;

            using (var dbConnection = CreateDbConnection(-1, false))
            {
                dbConnection.Open();

                using (var transaction = dbConnection.BeginTransaction(IsolationLevel.ReadCommitted))
                {
                    using (var dbCommand = dbConnection.CreateCommand())
                    {
                        dbCommand.Transaction = transaction;
                        dbCommand.CommandType = CommandType.Text;
                        dbCommand.CommandText = query;

                        using (var reader = dbCommand.ExecuteReader())
                        {
                            // The first Read is tested on its own, so the buffers exist only when
                            // there is at least one row; the do-while then continues from that
                            // row.
                            if (reader.Read())
                            {
                                var count = 0;
                                var sql = new StringBuilder();
                                var parameters = new List<IDbDataParameter>();

                                do
                                {
                                    if (processRow(reader, count, sql, parameters))
                                    {
                                        count++;
                                        if (count >= batchSize)
                                        {
                                            ExecuteNonQuery(sql.ToString(), parameters.ToArray());
                                            parameters.Clear();
                                            sql.Clear();
                                            count = 0;
                                        }
                                    }
                                } while (reader.Read());

                                if (count > 0)
                                {
                                    ExecuteNonQuery(sql.ToString(), parameters.ToArray());
                                }
                            }
                        }

                        // Committed only after the reader is exhausted and the last partial batch
                        // has been sent. An exception before this point leaves the transaction
                        // uncommitted, and disposing it rolls it back.
                        transaction.Commit();
                    }
                }
            }
        }
    }
}
