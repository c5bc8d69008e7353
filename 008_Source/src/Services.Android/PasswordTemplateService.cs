/*
 * Reports through IPasswordTemplateService whether password templates are accessible overall,
 * locally or as shared, reading each flag afresh from PasswordTemplateManager.
 */
using System.Runtime.CompilerServices;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
	public class PasswordTemplateService : IPasswordTemplateService
	{
		public bool HasAccess => PasswordTemplateManager.HasAccess;

		public bool HasLocalAccess => PasswordTemplateManager.HasLocalAccess;

		public bool HasSharedAccess => PasswordTemplateManager.HasSharedAccess;

		public PasswordTemplateService()
		{
		}

		public string ServiceName => nameof(PasswordTemplateService);
	}
}
