/*
 * Wraps password-complexity rules for IPasswordComplexityService. It covers looking up a
 * complexity by ID or the default, checking a password against one, resolving inherited settings
 * for a connection, and producing rule or value description strings. Every method forwards its
 * arguments unchanged to the static PasswordComplexityManager and returns its result. The instance
 * therefore holds no state, and the result for null or unknown IDs is whatever the manager
 * produces.
 */
using System.Runtime.CompilerServices;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
	public class PasswordComplexityService : IPasswordComplexityService
	{
		public PasswordComplexityService()
		{
		}

		/// <summary>
		/// The bool is the manager's verdict for this password against the given complexity object;
		/// this wrapper resolves no inheritance before calling it.
		/// </summary>
		public bool CheckPasswordComplexity(string password, Business.PasswordComplexity passwordComplexity)
		{
			return PasswordComplexityManager.CheckPasswordComplexity(password, passwordComplexity);
		}

		public Business.PasswordComplexity GetDefaultPasswordComplexity()
		{
			return PasswordComplexityManager.GetDefaultPasswordComplexity();
		}

		public Business.PasswordComplexity GetPasswordComplexity(string id)
		{
			return PasswordComplexityManager.GetPasswordComplexity(id);
		}

		/// <summary>
		/// Rule details come in two forms: from a connection here, or from a PasswordComplexity
		/// object in the String variant below.
		/// </summary>
		public string GetPasswordComplexityRuleDetails(Business.Connection connection)
		{
			return PasswordComplexityManager.GetPasswordComplexityRuleDetails(connection);
		}

		public string GetPasswordComplexityRuleDetailsString(Business.PasswordComplexity passwordComplexity)
		{
			return PasswordComplexityManager.GetPasswordComplexityRuleDetailsString(passwordComplexity);
		}

		public string GetPasswordComplexityValueDetails(Business.Connection connection)
		{
			return PasswordComplexityManager.GetPasswordComplexityValueDetails(connection);
		}

		/// <summary>
		/// These five predicates each classify a complexity ID string. This class does not make
		/// them exclusive of one another, and each answer comes from the manager alone.
		/// </summary>
		public bool IsPasswordComplexityCustom(string passwordComplexityID)
		{
			return PasswordComplexityManager.IsPasswordComplexityCustom(passwordComplexityID);
		}

		public bool IsPasswordComplexityDefault(string passwordComplexityID)
		{
			return PasswordComplexityManager.IsPasswordComplexityDefault(passwordComplexityID);
		}

		public bool IsPasswordComplexityFromDataSource(string passwordComplexityID)
		{
			return PasswordComplexityManager.IsPasswordComplexityFromDataSource(passwordComplexityID);
		}

		public bool IsPasswordComplexityInherited(string passwordComplexityID)
		{
			return PasswordComplexityManager.IsPasswordComplexityInherited(passwordComplexityID);
		}

		public bool IsPasswordComplexityList(string passwordComplexityID)
		{
			return PasswordComplexityManager.IsPasswordComplexityList(passwordComplexityID);
		}

		public Business.PasswordComplexity PasswordTemplateToDefaultComplexity(Business.PasswordConfiguration template)
		{
			return PasswordComplexityManager.PasswordTemplateToDefaultComplexity(template);
		}

		/// <summary>
		/// Usage resolved here can be turned into a validation with ToComplexityValidation, or
		/// passed to the ResolveInheritedValidation overload that takes a usage. The other overload
		/// starts from a SecurityConnection instead.
		/// </summary>
		public PasswordComplexityUsage ResolveInheritedUsage(Business.Connection connection)
		{
			return PasswordComplexityManager.ResolveInheritedUsage(connection);
		}

		public PasswordComplexityValidation ResolveInheritedValidation(Business.Connection connection, PasswordComplexityUsage usage)
		{
			return PasswordComplexityManager.ResolveInheritedValidation(connection, usage);
		}

		public PasswordComplexityValidation ResolveInheritedValidation(Business.Connection connection, Business.SecurityConnection security)
		{
			return PasswordComplexityManager.ResolveInheritedValidation(connection, security);
		}

		/// <summary>
		/// resolveCustom defaults to false and is forwarded as given.
		/// </summary>
		public Business.PasswordComplexity ResolvePasswordComplexity(Business.Connection connection, Business.PasswordComplexity passwordComplexity, bool resolveCustom = false)
		{
			return PasswordComplexityManager.ResolvePasswordComplexity(connection, passwordComplexity, resolveCustom);
		}

		public PasswordComplexityValidation ToComplexityValidation(PasswordComplexityUsage usage)
		{
			return PasswordComplexityManager.ToComplexityValidation(usage);
		}

		public string ServiceName => nameof(PasswordComplexityService);
	}
}
