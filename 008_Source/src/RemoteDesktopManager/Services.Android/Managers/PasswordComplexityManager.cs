/*
 * Decides whether a password meets a set of minimum character counts, and works out which set of
 * counts and which validation mode apply to a connection. A complexity ID can be one of the
 * markers $INHERITED$, $CUSTOM$ or $NONE$, the empty string for default, a password template ID
 * from DataSourceManager settings, or an entry in ConnectionManager's complexity list.
 * GetPasswordComplexity maps an ID to an object. ResolvePasswordComplexity then turns markers into
 * concrete counts, either by reading the connection's custom values or by walking its inherited
 * groups. Usage and validation modes are resolved the same way, through group overrides with the
 * data source setting as fallback, and the text builders format rule minimums and a connection's
 * actual password counts for display.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Server.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Server.Managers;
using Daldevel.RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Holds no state; methods that need settings read them from DataSourceManager or
    /// ConnectionManager each time they are called, so results follow the current settings.
    /// </summary>
    public static class PasswordComplexityManager
    {

        // ******** Validation advanced password complexity ********//
        public static bool CheckPasswordComplexity(string password, PasswordComplexity passwordComplexity)
        {
            // With no rule set there is nothing to enforce, so any password passes.
            if (passwordComplexity == null)
            {
                return true;
            }

            // A null or empty password also passes, so this check never rejects a missing
            // password.
            if (string.IsNullOrEmpty(password))
            {
                return true;
            }

            // A password on the forbidden list fails before any counts are taken, however well its
            // counts would score.
            if (PasswordQualityHelper.IsForbiddenPassword(password))
            {
                return false;
            }

            int length, lower, upper, digit, special;
            // The five counts come back through out parameters; GetPasswordComplexityValueDetails
            // uses the same helper, so the counts it displays are the ones checked here.
            PasswordValidationManager.SetPasswordComplexityCounts(password, out length, out lower, out upper, out digit, out special);

            // Every minimum must be met. For example, counts of length 10, lower 6, upper 2, digit
            // 2 and special 0 fail against a rule with MinimumSymbolCount 1, while a rule whose
            // minimums are all 0 accepts any password that is not forbidden.
            if (length >= passwordComplexity.MinimumLengthCount &&
                lower >= passwordComplexity.MinimumLowerCaseCount &&
                upper >= passwordComplexity.MinimumUpperCaseCount &&
                digit >= passwordComplexity.MinimumNumericCount &&
                special >= passwordComplexity.MinimumSymbolCount)
            {
                return true;
            }
            return false;
        }

        public static PasswordComplexity GetDefaultPasswordComplexity()
        {
            // Returns null when no default template ID is configured, and also when the configured
            // ID matches no template.
            if (string.IsNullOrEmpty(DataSourceManager.DataSourceSettings.DefaultPasswordTemplate))
            {
                return null;
            }

            // Matches by exact ID; if several templates share the ID, the first one wins.
            var defaultTemplate = DataSourceManager.DataSourceSettings.PasswordConfigurationTemplates.FirstOrDefault(c => c.ID == DataSourceManager.DataSourceSettings.DefaultPasswordTemplate);

            if (defaultTemplate == null)
            {
                return null;
            }

            return defaultTemplate.ToComplexity();
        }

        public static PasswordComplexity GetPasswordComplexity(string id)
        {
            // Marker IDs yield new placeholder objects that carry only the marker as ID and Name,
            // with their counts left at default values; pass them to ResolvePasswordComplexity to
            // get real counts.
            if (IsPasswordComplexityInherited(id))
            {
                return new PasswordComplexity { ID = "$INHERITED$", Name = "$INHERITED$" };
            }

            if (IsPasswordComplexityCustom(id))
            {
                return new PasswordComplexity { ID = "$CUSTOM$", Name = "$CUSTOM$" };
            }

            // Template IDs are checked before the complexity list, so a template and a list entry
            // with the same ID resolve to the template.
            if (IsPasswordComplexityList(id))
            {
                var template = DataSourceManager.DataSourceSettings.PasswordConfigurationTemplates.FirstOrDefault(t => t.ID == id);

                if (template == null)
                {
                    return null;
                }

                return template.ToComplexity();
            }

            // Any other ID, including "" and "$NONE$", is looked up in ConnectionManager's
            // complexity list, giving null when nothing matches.
            return ConnectionManager.DataSourceSettings.PasswordComplexities.FirstOrDefault(c => c.ID == id);
        }

        public static string GetPasswordComplexityRuleDetails(Connection connection)
        {
            // A connection with no complexity ID shows no rules.
            if (string.IsNullOrEmpty(connection.Security.PasswordComplexityId))
            {
                return string.Empty;
            }

            PasswordComplexity passwordComplexity = GetPasswordComplexity(connection.Security.PasswordComplexityId);
            // Passing resolveCustom as true makes a $CUSTOM$ rule show the connection's own custom
            // minimums, and an inherited rule show the group's rule or the default.
            passwordComplexity = ResolvePasswordComplexity(connection, passwordComplexity, true);

            return GetPasswordComplexityRuleDetailsString(passwordComplexity);
        }

        public static string GetPasswordComplexityRuleDetailsString(PasswordComplexity passwordComplexity)
        {
            // A null rule shows as empty text.
            if (passwordComplexity == null) return string.Empty;

            string minimumLengthStr = string.Format(UIResources.lblMinimumLengthX, passwordComplexity.MinimumLengthCount);
            // Each line whose resource formats to empty is dropped rather than left as a blank
            // line.
            minimumLengthStr = !string.IsNullOrEmpty(minimumLengthStr) ? minimumLengthStr + Environment.NewLine : string.Empty;

            string minimumLowerCaseStr = string.Format(UIResources.lblMinimumLowercaseCharactersX, passwordComplexity.MinimumLowerCaseCount);
            minimumLowerCaseStr = !string.IsNullOrEmpty(minimumLowerCaseStr) ? minimumLowerCaseStr + Environment.NewLine : string.Empty;

            string minimumUpperCaseStr = string.Format(UIResources.lblMinimumUppercaseCharactersX, passwordComplexity.MinimumUpperCaseCount);
            minimumUpperCaseStr = !string.IsNullOrEmpty(minimumUpperCaseStr) ? minimumUpperCaseStr + Environment.NewLine : string.Empty;

            string minimumNumericStr = string.Format(UIResources.lblMinimumNumericCharactersX, passwordComplexity.MinimumNumericCount);
            minimumNumericStr = !string.IsNullOrEmpty(minimumNumericStr) ? minimumNumericStr + Environment.NewLine : string.Empty;

            string minimumSymbolStr = string.Format(UIResources.lblMinimumSymbolCharactersX, passwordComplexity.MinimumSymbolCount);
            // The symbol line gets no trailing newline, so the combined text does not end with
            // one.
            minimumSymbolStr = !string.IsNullOrEmpty(minimumSymbolStr) ? minimumSymbolStr : string.Empty;

            return minimumLengthStr + minimumLowerCaseStr + minimumUpperCaseStr + minimumNumericStr + minimumSymbolStr;
        }

        public static string GetPasswordComplexityValueDetails(Connection connection)
        {
            int length;
            int lower;
            int upper;
            int digit;
            int special;

            // The assignments below are made on the object that Clone(true) returns.
            var tempConnection = connection.Clone(true);

            // When the credential ID equals this fixed GUID value, the credential is found by
            // name. Variables in the search string are expanded against the connection, and the
            // matching private connection's ID is stored as PersonalConnectionID before
            // ResolveCredential runs.
            if (tempConnection.CredentialConnectionID == "00000000-0000-0000-0000-000000000001")
            {
                string replacedConnectionName = VariableManager.ReplaceVariables(tempConnection.CredentialPrivateVaultSearchString, tempConnection, 0, true);
                tempConnection.PersonalConnectionID = PrivateConnectionManager.FindConnectionIDByName(replacedConnectionName, true);
            }

            // Entries take their credential ID from DataEntry and resolve with the Entry
            // destination; other connection types use their own credential ID with the Connection
            // destination.
            var isDataEntry = tempConnection.ConnectionType == ConnectionType.Entry;
            string credentialConnectionId = isDataEntry ? tempConnection.DataEntry.CredentialConnectionID : tempConnection.CredentialConnectionID;

            CredentialRepositoryDestination destination;

            if (isDataEntry)
            {
                destination = CredentialRepositoryDestination.Entry;
            }
            else
            {
                destination = CredentialRepositoryDestination.Connection;
            }
            // If Single mode resolves no credential, the connection's HostPassword is counted
            // instead.
            CredentialInfo credentialInfo = tempConnection.ResolveCredential(credentialConnectionId, destination, CredentialResolveMode.Single);
            var hostPassword = "";
            if (credentialInfo != null)
            {
                hostPassword = credentialInfo.Password;
            }
            else
            {
                hostPassword = tempConnection.HostPassword;
            }

            PasswordValidationManager.SetPasswordComplexityCounts(hostPassword, out length, out lower, out upper, out digit, out special);

            string passwordCharacterCount = string.Format(UIResources.lblPasswordLengthX, length);
            string lowerCaseCharacterCount = string.Format(UIResources.lblLowercaseCharacterCountX, lower);
            string upperCaseCharacterCount = string.Format(UIResources.lblUppercaseCharacterCountX, upper);
            string numericCharacterCount = string.Format(UIResources.lblNumericCharacterCountX, digit);
            string specialCharacterCount = string.Format(UIResources.lblSymbolCharacterCountX, special);

            // Produces five lines in the same order as the lines of
            // GetPasswordComplexityRuleDetailsString, again with no trailing newline.
            return passwordCharacterCount + Environment.NewLine
                + lowerCaseCharacterCount + Environment.NewLine
                + upperCaseCharacterCount + Environment.NewLine
                + numericCharacterCount + Environment.NewLine
                + specialCharacterCount;
        }

        public static bool IsPasswordComplexityCustom(string passwordComplexityID)
        {
            return passwordComplexityID == "$CUSTOM$";
        }

        public static bool IsPasswordComplexityDefault(string passwordComplexityID)
        {
            // Only the empty string counts as default; null does not.
            return passwordComplexityID == "";
        }

        public static bool IsPasswordComplexityFromDataSource(string passwordComplexityID)
        {
            // Returns true only for a non-empty ID that is none of the three markers and no
            // template ID, meaning one expected in the complexity list; whether it actually exists
            // there is not checked.
            if (passwordComplexityID == "$CUSTOM$" || passwordComplexityID == "$INHERITED$" || IsPasswordComplexityList(passwordComplexityID) || passwordComplexityID == "$NONE$")
            {
                return false;
            }

            return !string.IsNullOrEmpty(passwordComplexityID);
        }

        public static bool IsPasswordComplexityInherited(string passwordComplexityID)
        {
            return passwordComplexityID == "$INHERITED$";
        }

        public static bool IsPasswordComplexityList(string passwordComplexityID)
        {
            // Marker IDs are ruled out before the template lookup, so a template whose ID equals a
            // marker is never treated as a template.
            return !IsPasswordComplexityInherited(passwordComplexityID) && !IsPasswordComplexityCustom(passwordComplexityID) && passwordComplexityID != "$NONE$" && DataSourceManager.DataSourceSettings.PasswordConfigurationTemplates.Any(t => t.ID == passwordComplexityID);
        }

        public static PasswordComplexity PasswordTemplateToDefaultComplexity(PasswordConfiguration template)
        {
            // Only Basic and BasicExclude templates convert; any other mode returns null.
            if (template.Mode != PasswordGeneratorMode.Basic && template.Mode != PasswordGeneratorMode.BasicExclude)
            {
                return null;
            }

            // A character class the template does not include gets a minimum of 0. For example,
            // IncludeDigits false with DigitsMin 3 gives MinimumNumericCount 0. The result has no
            // ID set.
            return new PasswordComplexity
            {
                Name = template.Name,
                MinimumLengthCount = template.Length,
                MinimumLowerCaseCount = template.IncludeLowerCase ? template.LowerCaseMin : 0,
                MinimumUpperCaseCount = template.IncludeUpperCase ? template.UpperCaseMin : 0,
                MinimumNumericCount = template.IncludeDigits ? template.DigitsMin : 0,
                MinimumSymbolCount = template.IncludeSpecialChar ? template.SpecialCharMin : 0
            };
        }

        public static PasswordComplexityUsage ResolveInheritedUsage(Connection connection)
        {
            // Walks the groups in the reverse of GetInheritedGroups' order, and the first group
            // whose override is not Inherited decides.
            var groups = GroupConnectionTypeManager.GetInheritedGroups(connection, true, true).Reverse().ToArray();

            foreach (var group in groups)
            {
                if (group.Security.PasswordComplexityUsageOverride != PasswordComplexityUsage.Inherited)
                {
                    //Handle when an user sets a specific group to default, and still child group wants to inherit.
                    if (group.Security.PasswordComplexityUsageOverride == PasswordComplexityUsage.Default)
                    {
                        // A group set to Default takes the data source usage exactly as it stands.
                        return ConnectionManager.DataSourceSettings.PasswordComplexityUsage;
                    }
                    return group.Security.PasswordComplexityUsageOverride;
                }
            }

            // When no group decides, a data source usage of Default becomes None; any other data
            // source usage is returned unchanged.
            if (ConnectionManager.DataSourceSettings.PasswordComplexityUsage == PasswordComplexityUsage.Default)
            {
                return PasswordComplexityUsage.None;
            }

            return ConnectionManager.DataSourceSettings.PasswordComplexityUsage;
        }

        public static PasswordComplexityValidation ResolveInheritedValidation(Connection connection, PasswordComplexityUsage usage)
        {
            // A usage that is not Inherited needs no group walk and is mapped directly.
            if (usage != PasswordComplexityUsage.Inherited)
            {
                return ToComplexityValidation(usage);
            }

            // This is the same group walk as in ResolveInheritedUsage, but each result is mapped
            // through ToComplexityValidation.
            var groups = GroupConnectionTypeManager.GetInheritedGroups(connection, true, true).Reverse().ToArray();

            foreach (var group in groups)
            {
                if (group.Security.PasswordComplexityUsageOverride != PasswordComplexityUsage.Inherited)
                {
                    //Handle when an user sets a specific group to default, and still child group wants to inherit.
                    if (group.Security.PasswordComplexityUsageOverride == PasswordComplexityUsage.Default)
                    {
                        return ToComplexityValidation(ConnectionManager.DataSourceSettings.PasswordComplexityUsage);
                    }
                    return ToComplexityValidation(group.Security.PasswordComplexityUsageOverride);
                }
            }

            // When no group decides, the result is None and the data source setting is not
            // consulted.
            return PasswordComplexityValidation.None;
        }

        public static PasswordComplexityValidation ResolveInheritedValidation(Connection connection, SecurityConnection security)
        {
            // Takes the usage from the given security settings and resolves it against the
            // connection's groups.
            return ResolveInheritedValidation(connection, security.PasswordComplexityUsageOverride);
        }

        public static PasswordComplexity ResolvePasswordComplexity(Connection connection, PasswordComplexity passwordComplexity, bool resolveCustom = false)
        {
            if (passwordComplexity == null)
            {
                // A null rule resolves to whatever GetPasswordComplexity returns for the default
                // template ID.
                return GetPasswordComplexity(DataSourceManager.DataSourceSettings.DefaultPasswordTemplate);
            }

            // Handle the case of password template
            if (IsPasswordComplexityList(passwordComplexity.ID))
            {
                // Template IDs are read again from settings, so the counts on the passed object
                // are ignored.
                return GetPasswordComplexity(passwordComplexity.ID);
            }

            // The custom values below are written to the result of Clone(), not to the passed-in
            // object.
            var clonedPasswordComplexity = passwordComplexity.Clone();

            if (IsPasswordComplexityFromDataSource(clonedPasswordComplexity.ID))
            {
                // A list ID is replaced by the stored entry from ConnectionManager's list.
                clonedPasswordComplexity = GetPasswordComplexity(clonedPasswordComplexity.ID);
            }

            // Without resolveCustom, a $CUSTOM$ rule is returned with its placeholder counts. With
            // it, the connection's custom minimums are copied in, and if connection is null the
            // placeholder comes back unchanged.
            if (IsPasswordComplexityCustom(clonedPasswordComplexity.ID) && resolveCustom)
            {
                if (connection != null)
                {
                    clonedPasswordComplexity.MinimumLengthCount = connection.Security.PasswordComplexityCustomMinimumLength;
                    clonedPasswordComplexity.MinimumLowerCaseCount = connection.Security.PasswordComplexityCustomMinimumLowerCase;
                    clonedPasswordComplexity.MinimumUpperCaseCount = connection.Security.PasswordComplexityCustomMinimumUpperCase;
                    clonedPasswordComplexity.MinimumNumericCount = connection.Security.PasswordComplexityCustomMinimumNumeric;
                    clonedPasswordComplexity.MinimumSymbolCount = connection.Security.PasswordComplexityCustomMinimumSymbol;
                }

                return clonedPasswordComplexity;
            }

            // Any ID other than $INHERITED$ is already concrete and is returned as it is.
            if (!IsPasswordComplexityInherited(clonedPasswordComplexity.ID))
            {
                return clonedPasswordComplexity;
            }

            // Groups are walked in the reverse of GetInheritedGroups' order. The connection itself
            // is skipped by ID, as are groups that inherit or use the default ("").
            var groups = GroupConnectionTypeManager.GetInheritedGroups(connection, true, true).Reverse().ToArray();

            foreach (var group in groups)
            {
                if (group.ID != connection.ID && !IsPasswordComplexityInherited(group.Security.PasswordComplexityId) && !IsPasswordComplexityDefault(group.Security.PasswordComplexityId))
                {
                    var password = GetPasswordComplexity(group.Security.PasswordComplexityId);
                    // Recursing with the group as the connection lets a custom group supply its
                    // own minimums, and lets a template or list ID resolve through the steps
                    // above.
                    return ResolvePasswordComplexity(group, password, true);
                }
            }

            // When no group sets a rule, the default template's rule applies, or null if there is
            // none.
            return GetDefaultPasswordComplexity();
        }

        public static PasswordComplexityValidation ToComplexityValidation(PasswordComplexityUsage usage)
        {
            switch (usage)
            {
                case PasswordComplexityUsage.None:
                    return PasswordComplexityValidation.None;
                case PasswordComplexityUsage.Default:
                    // Default defers to the data source usage. If that is also Default it is
                    // treated as CheckBeforeSave, while None or Inherited there give None.
                    switch (ConnectionManager.DataSourceSettings.PasswordComplexityUsage)
                    {
                        case PasswordComplexityUsage.Default:
                        case PasswordComplexityUsage.CheckBeforeSave:
                            return PasswordComplexityValidation.CheckBeforeSave;
                        case PasswordComplexityUsage.CheckBeforeConnection:
                            return PasswordComplexityValidation.CheckBeforeConnection;
                    }
                    return PasswordComplexityValidation.None;
                case PasswordComplexityUsage.CheckBeforeSave:
                    return PasswordComplexityValidation.CheckBeforeSave;
                case PasswordComplexityUsage.CheckBeforeConnection:
                    return PasswordComplexityValidation.CheckBeforeConnection;
                case PasswordComplexityUsage.Inherited:
                    return PasswordComplexityValidation.Inherited;
                // Any enum value not listed above gives None.
                default:
                    return PasswordComplexityValidation.None;
            }
        }

    }
}
