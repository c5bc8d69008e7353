/*
 * Turns a numeric password score, or an already computed PasswordQualityEstimator, into a quality
 * level, a System.Drawing.Color and a display text by forwarding each call to
 * PasswordStrengthManager.
 */
using System.Drawing;
using System.Runtime.CompilerServices;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
	public class PasswordStrengthService : IPasswordStrengthService
	{
		public PasswordStrengthService()
		{
		}

		public PasswordQualityEstimator GetQuality(int score)
		{
			return PasswordStrengthManager.GetQuality(score);
		}

		/// <summary>
		/// Both color and text have a score overload and a quality overload, so callers holding
		/// only a score need not call GetQuality first.
		/// </summary>
		public Color GetQualityColor(int score)
		{
			return PasswordStrengthManager.GetQualityColor(score);
		}

		public Color GetQualityColor(PasswordQualityEstimator passwordQuality)
		{
			return PasswordStrengthManager.GetQualityColor(passwordQuality);
		}

		public string GetQualityText(int score)
		{
			return PasswordStrengthManager.GetQualityText(score);
		}

		public string GetQualityText(PasswordQualityEstimator passwordQuality)
		{
			return PasswordStrengthManager.GetQualityText(passwordQuality);
		}

		public string ServiceName => nameof(PasswordStrengthService);
	}
}
