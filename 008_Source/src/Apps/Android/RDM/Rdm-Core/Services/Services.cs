/*
 * Thin service classes implement the app's service interfaces by passing each call straight to a
 * static manager or helper, and each one reports a display name read from the resource strings.
 * Most classes keep no state of their own: what they expose is read from the managers at the
 * moment of each call, so every instance of a service sees the same values.
 * UserNotificationService is the exception. It keeps a locked set of observer delegates and sends
 * each posted notification to all of them, and ShowStatusToolTip builds a notification and sends
 * it through that same Post path. TeamPassService must set the helper's static address and key
 * before it asks for an item.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Data.Model.Interface;
using Daldevel.RemoteDesktopManager.Data.Model.Model;
using Daldevel.RemoteDesktopManager.Data.Services;
using Daldevel.RemoteDesktopManager.Data.ViewModel.Model;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Security;
using Daldevel.Utils;
using Core.Graphics;
using Core.IO;
using Daldevel.IconLibrary;
using Daldevel.RemoteDesktopManager.Business.Settings;
using Daldevel.RemoteDesktopManager.Data.Services.Common;
using Daldevel.RemoteDesktopManager.Data.Services.PersonalSettings;
using Daldevel.RemoteDesktopManager.Presentation;
using RemoteDesktopManager.AddOn;
using TeamPassManagement;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// Fetches one item's credentials from TeamPass through the static TeamPassHelper and returns
    /// them as a small string grid.
    /// </summary>
    public class TeamPassService : ITeamPassService
    {
        /// <summary>
        /// The name is looked up again on each read, so it follows whatever value the resource
        /// strings return for the "TeamPass" key at that moment.
        /// </summary>
        public System.String ServiceName => RDResourceStrings.GetValue("TeamPass"); 

        /// <summary>
        /// Returns a 1×2 grid. For an item whose first result has Login "admin" and Password "pw",
        /// the result is [0,0] = "admin" and [0,1] = "pw".
        /// </summary>
        public System.String[,] GetItem(System.String host, System.String apikey, System.String id)
        {
            // Uri and ApiKey are assigned through the type, so they are static settings shared by
            // every caller. They have to be set before GetItemInformation runs, and they keep
            // these values after the call returns.
            TeamPassHelper.Uri = host;
            TeamPassHelper.ApiKey = apikey;

            // The lookup runs on a thread-pool task, and reading Result blocks the calling thread
            // until it finishes. If the lookup throws, Result rethrows the failure wrapped in an
            // AggregateException.
            var task = System.Threading.Tasks.Task.Run(() => TeamPassHelper.GetItemInformation(id));
            var items = task.Result;
            var array = new string[1, 2];
            // Only the first returned item is read. Any further items in the result are ignored.
            array[0, 0] = items[0].Login;
            array[0, 1] = items[0].Password;
            return array;
        }
    }

    /// <summary>
    /// Exposes template storage and creation by forwarding every member to the static
    /// TemplateManager. The three list properties hand back whatever TemplateManager exposes at the
    /// time of each read.
    /// </summary>
    public class TemplateService : ITemplateService
    {
        public Daldevel.RemoteDesktopManager.Business.SortableBindingList<Daldevel.RemoteDesktopManager.Business.Connection> LocalTemplates => TemplateManager.LocalTemplates;
        public System.String ServiceName => RDResourceStrings.GetValue("Template");

        public Daldevel.RemoteDesktopManager.Business.SortableBindingList<Daldevel.RemoteDesktopManager.Business.Connection> SharedTemplates => TemplateManager.SharedTemplates;
        public Daldevel.RemoteDesktopManager.Business.SortableBindingList<Daldevel.RemoteDesktopManager.Business.Connection> Templates => TemplateManager.Templates;

        public void AddLocalTemplate(Daldevel.RemoteDesktopManager.Business.Connection connection)
        {
            TemplateManager.AddLocalTemplate(connection);
        }

        public void AddSharedTemplate(Daldevel.RemoteDesktopManager.Business.Connection connection, System.Boolean addConnection = true)
        {
            TemplateManager.AddSharedTemplate(connection, addConnection);
        }
        
        /// <summary>
        /// The defaults copy host, username, domain, password, description, group and information
        /// from source to destination. VPN and custom image settings are left out unless the caller
        /// asks for them.
        /// </summary>
        public void ApplySpecificSettingsToTemplate(Daldevel.RemoteDesktopManager.Business.Connection destination, Daldevel.RemoteDesktopManager.Business.Connection source, System.Boolean applyHost = true, System.Boolean applyUsername = true, System.Boolean applyDomain = true, System.Boolean applyPassword = true, System.Boolean applyDescription = true, System.Boolean applyGroup = true, System.Boolean applyVPN = false, System.Boolean applyInformation = true, System.Boolean applyCustomImage = false)
        {
            TemplateManager.ApplySpecificSettingsToTemplate(destination, source, applyHost, applyUsername, applyDomain, applyPassword, applyDescription, applyGroup, applyVPN, applyInformation, applyCustomImage);
        }

        /// <summary>
        /// The CreateDefaultTypeTemplate overloads differ only in how the template type is
        /// identified: a string id, a string id with a sub-template id, or one of five
        /// connection-type enums with a subtype string. Each passes its arguments unchanged to the
        /// TemplateManager overload with the same shape.
        /// </summary>
        public Daldevel.RemoteDesktopManager.Business.Connection CreateDefaultTypeTemplate(System.String defaultTemplateTypeId, System.Boolean allowNull, System.String currentGroup, System.Boolean reset = false)
        {
            return TemplateManager.CreateDefaultTypeTemplate(defaultTemplateTypeId, allowNull, currentGroup, reset);
        }

        /// <summary>
        /// Same as the id-only form, but also passes subTemplateId so a sub-template of the type
        /// can be picked. The reset flag defaults to false here as well.
        /// </summary>
        public Daldevel.RemoteDesktopManager.Business.Connection CreateDefaultTypeTemplate(System.String defaultTemplateTypeId, System.String subTemplateId, System.Boolean allowNull, System.String currentGroup, System.Boolean reset = false)
        {
            return TemplateManager.CreateDefaultTypeTemplate(defaultTemplateTypeId, subTemplateId, allowNull, currentGroup, reset);
        }

        /// <summary>
        /// The five enum-typed overloads take no reset argument, so they can only call the manager
        /// forms that have none.
        /// </summary>
        public Daldevel.RemoteDesktopManager.Business.Connection CreateDefaultTypeTemplate(Daldevel.RemoteDesktopManager.ConnectionType connectionType, System.String connectionSubType, System.Boolean allowNull, System.String currentGroup)
        {
            return TemplateManager.CreateDefaultTypeTemplate(connectionType, connectionSubType, allowNull, currentGroup);
        }

        public Daldevel.RemoteDesktopManager.Business.Connection CreateDefaultTypeTemplate(Daldevel.RemoteDesktopManager.GroupConnectionType connectionType, System.String connectionSubType, System.Boolean allowNull, System.String currentGroup)
        {
            return TemplateManager.CreateDefaultTypeTemplate(connectionType, connectionSubType, allowNull, currentGroup);
        }

        public Daldevel.RemoteDesktopManager.Business.Connection CreateDefaultTypeTemplate(Daldevel.RemoteDesktopManager.DataEntryConnectionType connectionType, System.String connectionSubType, System.Boolean allowNull, System.String currentGroup)
        {
            return TemplateManager.CreateDefaultTypeTemplate(connectionType, connectionSubType, allowNull, currentGroup);
        }

        public Daldevel.RemoteDesktopManager.Business.Connection CreateDefaultTypeTemplate(Daldevel.RemoteDesktopManager.CredentialResolverConnectionType connectionType, System.String connectionSubType, System.Boolean allowNull, System.String currentGroup)
        {
            return TemplateManager.CreateDefaultTypeTemplate(connectionType, connectionSubType, allowNull, currentGroup);
        }

        public Daldevel.RemoteDesktopManager.Business.Connection CreateDefaultTypeTemplate(Daldevel.RemoteDesktopManager.DocumentConnectionType connectionType, System.String connectionSubType, System.Boolean allowNull, System.String currentGroup)
        {
            return TemplateManager.CreateDefaultTypeTemplate(connectionType, connectionSubType, allowNull, currentGroup);
        }

        /// <summary>
        /// Builds a connection from the template with the given id. Lookup and copying are done
        /// entirely by TemplateManager.
        /// </summary>
        public Daldevel.RemoteDesktopManager.Business.Connection CreateFromTemplate(System.String id)
        {
            return TemplateManager.CreateFromTemplate(id);
        }

        /// <summary>
        /// The allowNull flag defaults to false here and in CreateMyPersonalPrivateKey, and it is
        /// passed to the manager unchanged.
        /// </summary>
        public Daldevel.RemoteDesktopManager.Business.Connection CreateMyPersonalCredentials(System.Boolean allowNull = false)
        {
            return TemplateManager.CreateMyPersonalCredentials(allowNull);
        }

        public Daldevel.RemoteDesktopManager.Business.Connection CreateMyPersonalPrivateKey(System.Boolean allowNull = false)
        {
            return TemplateManager.CreateMyPersonalPrivateKey(allowNull);
        }

        /// <summary>
        /// A null subTemplateId is the default and is passed through as is, the same as in
        /// HasDefaultTypeTemplate.
        /// </summary>
        public System.Boolean EditDefaultTypeTemplate(System.String defaultTemplateTypeId, System.String subTemplateId = null)
        {
            return TemplateManager.EditDefaultTypeTemplate(defaultTemplateTypeId, subTemplateId);
        }

        public Daldevel.RemoteDesktopManager.Business.Connection FindTemplate(System.String id)
        {
            return TemplateManager.FindTemplate(id);
        }

        public Daldevel.RemoteDesktopManager.Business.Connection FindTemplateByName(System.String name)
        {
            return TemplateManager.FindTemplateByName(name);
        }

        public System.String GetTemplateName(Daldevel.RemoteDesktopManager.Business.Connection connection)
        {
            return TemplateManager.GetTemplateName(connection);
        }

        public System.Boolean HasDefaultTypeTemplate(System.String defaultTemplateTypeId, System.String subTemplateId = null)
        {
            return TemplateManager.HasDefaultTypeTemplate(defaultTemplateTypeId, subTemplateId);
        }

        public void RemoveLocalTemplate(Daldevel.RemoteDesktopManager.Business.Connection connection)
        {
            TemplateManager.RemoveLocalTemplate(connection);
        }

        public void RemoveSharedTemplate(Daldevel.RemoteDesktopManager.Business.Connection connection)
        {
            TemplateManager.RemoveSharedTemplate(connection);
        }

        public void ResetDefaultTypeTemplate(System.String defaultTemplateTypeId)
        {
            TemplateManager.ResetDefaultTypeTemplate(defaultTemplateTypeId);
        }

        /// <summary>
        /// When templates is null, the manager gets null too, so any choice of a default set of
        /// templates is left to the manager.
        /// </summary>
        public Daldevel.RemoteDesktopManager.Business.Connection SelectTemplate(System.Boolean keepId = false, Daldevel.RemoteDesktopManager.Business.Connection[] templates = null)
        {
            return TemplateManager.SelectTemplate(keepId, templates);
        }

        /// <summary>
        /// The resetID flag goes straight to the manager, which decides what happens to the
        /// connection's source id.
        /// </summary>
        public void SetTemplateSourceID(Daldevel.RemoteDesktopManager.Business.Connection connection, System.Boolean resetID)
        {
            TemplateManager.SetTemplateSourceID(connection, resetID);
        }
    }

    /// <summary>
    /// Routes work to ThreadManager. Execute and Invoke end in the same manager method.
    /// </summary>
    public class ThreadService : IThreadService
    {
        public System.String ServiceName => RDResourceStrings.GetValue("Thread");
        /// <summary>
        /// Calls ThreadManager.Invoke without the force flag. Its behaviour is therefore whatever
        /// that overload does by default.
        /// </summary>
        public void Execute(System.Action action)
        {
            ThreadManager.Invoke(action);
        }

        /// <summary>
        /// Unlike Execute, this passes the caller's force flag through, and the flag defaults to
        /// false.
        /// </summary>
        public void Invoke(System.Action action, System.Boolean force = false)
        {
            ThreadManager.Invoke(action, force);
        }
    }

    /// <summary>
    /// Read-through view of the campaign names held by TrackingManager, plus URL opening.
    /// </summary>
    public class TrackingService : ITrackingService
    {
        /// <summary>
        /// Each campaign property reads its matching TrackingManager member on every access and
        /// keeps nothing locally.
        /// </summary>
        public System.String CampaignAbout => TrackingManager.CampaignAbout;
        public System.String CampaignCheckUpdate => TrackingManager.CampaignCheckUpdate;
        public System.String CampaignDefault => TrackingManager.CampaignDefault;
        public System.String CampaignEnterpriseOnly => TrackingManager.CampaignEnterpriseOnly;
        public System.String CampaignHelp => TrackingManager.CampaignHelp;
        public System.String CampaignInfo => TrackingManager.CampaignInfo;
        public System.String CampaignRDMO => TrackingManager.CampaignRDMO;
        public System.String CampaignRDMS => TrackingManager.CampaignRDMS;
        public System.String CampaignRegistration => TrackingManager.CampaignRegistration;
        public System.String CampaignSessionAddOnManager => TrackingManager.CampaignSessionAddOnManager;
        public System.String CampaignSessionScriptToolManager => TrackingManager.CampaignSessionScriptToolManager;
        public System.String CampaignTaskbar => TrackingManager.CampaignTaskbar;
        public System.String ServiceName =>RDResourceStrings.GetValue("Tracking");

        /// <summary>
        /// The single-argument form leaves the choice of campaign to TrackingManager, while the
        /// two-argument form passes one explicitly.
        /// </summary>
        public void OpenUrl(System.String url)
        {
            TrackingManager.OpenUrl(url);
        }

        public void OpenUrl(System.String url, System.String campaign)
        {
            TrackingManager.OpenUrl(url, campaign);
        }
    }

    /// <summary>
    /// Looks up two-factor descriptors and checks whether they fit a data source, all through
    /// TwoFactorManager.
    /// </summary>
    public class TwoFactorService : ITwoFactorService
    {
        /// <summary>
        /// Returns the manager's descriptor array on each read.
        /// </summary>
        public BaseTwoFactorDescriptor[] Descriptors => TwoFactorManager.TwoFactorDescriptors;

        public System.String ServiceName => RDResourceStrings.GetValue("TwoFactor"); 
        /// <summary>
        /// Find and FindByName both call FindDescriptor. They differ only in whether the key is the
        /// enum value or a name string.
        /// </summary>
        public BaseTwoFactorDescriptor Find(Daldevel.RemoteDesktopManager.TwoFactorAuthenticationType authenticationType)
        {
          return TwoFactorManager.FindDescriptor(authenticationType);
        } 

        public BaseTwoFactorDescriptor FindByName(System.String name)
        {
            return TwoFactorManager.FindDescriptor(name);
        }
        /// <summary>
        /// Returns the manager's IsCompatibleWithDataSource answer for the given info and data
        /// source, with nothing added.
        /// </summary>
        public System.Boolean ValidateDataSourceMode(Daldevel.RemoteDesktopManager.Business.TwoFactorInfo info, Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource dataSource)
        {
          return TwoFactorManager.IsCompatibleWithDataSource(info, dataSource);
        }
    }

    /// <summary>
    /// Gives access to the static UpdateManager's update check and its result flag.
    /// </summary>
    public class UpdateService : IUpdateService
    {
        /// <summary>
        /// Reads UpdateManager's flag on each access, so it reflects the most recent check the
        /// manager recorded.
        /// </summary>
        public bool NewVersionFound => UpdateManager.NewVersionFound;
        public System.String ServiceName => RDResourceStrings.GetValue("Update");

        public void AfterCheckForUpdate(System.Boolean silent, System.Boolean moreDownload)
        {
        }

        /// <summary>
        /// Starts the manager's check. Its outcome can be seen through NewVersionFound.
        /// </summary>
        public void CheckForUpdate()
        {
            UpdateManager.CheckForUpdate();
        }
    }

    /// <summary>
    /// Keeps a set of observer delegates and hands each posted notification to every observer in
    /// that set. All access to the set is guarded by locking the set itself.
    /// </summary>
    public class UserNotificationService : IUserNotificationService
    {
        /// <summary>
        /// A HashSet holds each delegate once. Delegate equality compares target and method, so
        /// adding the same method on the same instance twice leaves a single entry, and one Remove
        /// clears it.
        /// </summary>
        private readonly HashSet<UserNotificationDelegate> _observers = new HashSet<UserNotificationDelegate>();
        public System.String ServiceName => RDResourceStrings.GetValue("UserNotification");

        /// <summary>
        /// A null delegate is ignored rather than stored, so Post never has a null entry to call.
        /// </summary>
        public void AddObserver(UserNotificationDelegate notificationDelegate)
        {
            if (notificationDelegate == null) return;

            lock (_observers)
            {
                _observers.Add(notificationDelegate);
            }
        }

        /// <summary>
        /// Observers are called synchronously on the posting thread while the lock is held, so an
        /// Add or Remove from another thread waits until every observer has returned. HashSet gives
        /// no fixed order, so observers cannot rely on being called in the order they were added.
        /// </summary>
        public void Post(Core.IUserNotification notification)
        {
            lock (_observers)
            {
                _observers.ForEach(c => c(notification));
            }
        }

        /// <summary>
        /// A null delegate returns early. Removing a delegate that was never added is a no-op,
        /// because HashSet.Remove just returns false.
        /// </summary>
        public void RemoveObserver(UserNotificationDelegate notificationDelegate)
        {
            if (notificationDelegate == null) return;

            lock (_observers)
            {
                _observers.Remove(notificationDelegate);
            }
        }

        /// <summary>
        /// Wraps the title, message and image in a SimpleUserNotification and sends it through
        /// Post. Whether anything appears on screen depends entirely on the observers registered at
        /// that moment.
        /// </summary>
        public void ShowStatusToolTip(System.String title, System.String message, IImage image)
        {
            Post(new Core.SimpleUserNotification
            {
                Title = title,
                Message = message,
                Image = image
            });
        }
    }

    /// <summary>
    /// User account operations, each forwarded unchanged to the static UserManager.
    /// </summary>
    public class UserService : IUserService
    {
        public System.String ServiceName => RDResourceStrings.GetValue("User");

        public System.Data.DataTable CreateUserInfoDataTable()
        {
            return UserManager.CreateUserInfoDataTable();
        }

        public System.Boolean DeleteUser(Daldevel.RemoteDesktopManager.Business.Entities.UserEntity user)
        {
            return UserManager.DeleteUser(user);
        }

        /// <summary>
        /// useCache defaults to true, so callers must pass false to ask the manager for data that
        /// does not come from its cache.
        /// </summary>
        public Daldevel.RemoteDesktopManager.Business.Entities.UserEntity[] GetAllUsers(System.Boolean useCache = true)
        {
            return UserManager.GetAllUsers(useCache);
        }

        public System.String GetUserNameByUserInfoID(System.Guid userInfoID)
        {
            return UserManager.GetUserNameByUserInfoID(userInfoID);
        }

        public System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<System.String, System.Guid>> GetUserNamesForComboBox()
        {
            return UserManager.GetUserNamesForComboBox();
        }

        /// <summary>
        /// Every argument, including the plain password and the group id list, goes to
        /// UserManager.SaveUser unchanged. Its SaveDataRowResult is returned as is.
        /// </summary>
        public SaveDataRowResult SaveUser(Daldevel.RemoteDesktopManager.Business.Entities.UserEntity user, System.Boolean editMode, System.String password, Daldevel.RemoteDesktopManager.Business.DataSources.SecuritySubDataSource.SaveUserInfoCustomData customData, System.Guid[] userGroupInfos, SaveUserElement saveElement)
        {
            return UserManager.SaveUser(user, editMode, password, customData, userGroupInfos, saveElement);
        }

        /// <summary>
        /// existingID is passed along with the name so the manager can tell the record being edited
        /// apart from another record with the same name.
        /// </summary>
        public System.Boolean UserInfoDuplicateExists(System.String name, System.String existingID, ISecurityManager manager)
        {
            return UserManager.UserInfoDuplicateExists(name, existingID, manager);
        }
    }

    /// <summary>
    /// Variable definitions and variable expansion in strings and connections, all forwarded to the
    /// static VariableManager.
    /// </summary>
    public class VariableService : IVariableService
    {
        /// <summary>
        /// The definition arrays and the host variable names are read from VariableManager each
        /// time they are accessed.
        /// </summary>
        public EnvironmentVariableDefinition[] EnvironmentVariables => VariableManager.EnvironmentVariables;

        public System.String HostParentVariable => VariableManager.HostParentVariable;

        public System.String HostVariable => VariableManager.HostVariable;

        public System.String HostWithoutDomainVariable => VariableManager.HostWithoutDomainVariable;
        public System.String ServiceName => RDResourceStrings.GetValue("Variable"); 
        public VariableDefinition[] Variables => VariableManager.Variables;
        /// <summary>
        /// Returns whatever connection VariableManager.ApplyVariables produces from the input
        /// connection and the two flags.
        /// </summary>
        public Daldevel.RemoteDesktopManager.Business.Connection ApplyVariables(System.Boolean isUri, System.Boolean isAddhoc, Daldevel.RemoteDesktopManager.Business.Connection connection)
        {
            return VariableManager.ApplyVariables(isUri, isAddhoc, connection);
        }

        public System.String GetHostWithoutDomain(System.String host)
        {
            return VariableManager.GetHostWithoutDomain(host);
        }

        /// <summary>
        /// ExpandEnvironmentVariables and ExpandVariables are separate manager calls. Which
        /// placeholders each one handles is decided by VariableManager.
        /// </summary>
        public System.String ExpandEnvironmentVariables(System.String value)
        {
            return VariableManager.ExpandEnvironmentVariables(value);
        }

        public System.String ExpandVariables(System.String value)
        {
            return VariableManager.ExpandVariables(value);
        }
        /// <summary>
        /// Passes the isUri flag and the connection so the manager can format the ad hoc string in
        /// context.
        /// </summary>
        public System.String FormatAddhoc(System.String str, System.Boolean isUri, Daldevel.RemoteDesktopManager.Business.Connection connection)
        {
            return VariableManager.FormatAddhoc(str, isUri, connection);
        }

        public System.String FormatGlobal(System.String value)
        {
            return VariableManager.FormatGlobal(value);
        }

        public System.String FormatUri(System.String str, Daldevel.RemoteDesktopManager.Business.Connection connection)
        {
            return VariableManager.FormatUri(str, connection);
        }

        public System.Collections.Generic.Dictionary<System.String, System.String> GetDefaultVariables()
        {
            return VariableManager.GetDefaultVariables();
        }

        public System.Collections.Generic.Dictionary<System.String, System.String> GetParentVariables()
        {
            return VariableManager.GetParentVariables();
        }

        /// <summary>
        /// HasImportVariables only reports whether import variables are present.
        /// ReplaceImportVariables then substitutes them using the given computer name.
        /// </summary>
        public System.Boolean HasImportVariables(System.String value)
        {
            return VariableManager.HasImportVariables(value);
        }

        public System.String ReplaceImportVariables(System.String value, System.String computer)
        {
            return VariableManager.ReplaceImportVariables(value, computer);
        }

        /// <summary>
        /// The isAddhoc flag is passed on together with the connection whose parent values are
        /// used.
        /// </summary>
        public System.String ReplaceParentVariables(System.String value, Daldevel.RemoteDesktopManager.Business.Connection connection, System.Boolean isAddhoc)
        {
            return VariableManager.ReplaceParentVariables(value, connection, isAddhoc);
        } 
	
        /// <summary>
        /// The two ReplaceVariables overloads differ only in the isUri and isAddhoc flags. This
        /// form leaves those choices to the manager's two-argument overload.
        /// </summary>
        public System.String ReplaceVariables(System.String value, Daldevel.RemoteDesktopManager.Business.Connection connection)
        {
            return VariableManager.ReplaceVariables(value, connection);
        }

        public System.String ReplaceVariables(System.String value, System.Boolean isUri, System.Boolean isAddhoc, Daldevel.RemoteDesktopManager.Business.Connection connection)
        {
            return VariableManager.ReplaceVariables(value, isUri, isAddhoc, connection);
        }
    }
}
