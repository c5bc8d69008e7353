using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IPasswordComplexityService : IService
    {
        bool CheckPasswordComplexity(string password, PasswordComplexity passwordComplexity);

        PasswordComplexity GetDefaultPasswordComplexity();

        PasswordComplexity GetPasswordComplexity(string id);

        string GetPasswordComplexityRuleDetails(Connection connection);

        string GetPasswordComplexityRuleDetailsString(PasswordComplexity passwordComplexity);

        string GetPasswordComplexityValueDetails(Connection connection);

        bool IsPasswordComplexityCustom(string passwordComplexityID);

        bool IsPasswordComplexityDefault(string passwordComplexityID);

        bool IsPasswordComplexityFromDataSource(string passwordComplexityID);

        bool IsPasswordComplexityInherited(string passwordComplexityID);

        bool IsPasswordComplexityList(string passwordComplexityID);

        PasswordComplexity PasswordTemplateToDefaultComplexity(PasswordConfiguration template);

        PasswordComplexityUsage ResolveInheritedUsage(Connection connection);

        PasswordComplexityValidation ResolveInheritedValidation(Connection connection, PasswordComplexityUsage usage);

        PasswordComplexityValidation ResolveInheritedValidation(Connection connection, SecurityConnection security);

        PasswordComplexity ResolvePasswordComplexity(Connection connection, PasswordComplexity passwordComplexity, bool resolveCustom = false);

        PasswordComplexityValidation ToComplexityValidation(PasswordComplexityUsage usage);
    }
}
