using System;
using System.Drawing;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The quality of a password from its strength score (0 very weak … 4 very strong): its label and its colour.
    /// </summary>
    public static class PasswordStrengthManager
    {
        private const int MaximumScore = 4;

        private static readonly Color[] QualityColors = { Color.Red, Color.OrangeRed, Color.Orange, Color.YellowGreen, Color.Green };

        public static PasswordQualityEstimator GetQuality(int score)
        {
            return new PasswordQualityEstimator { Score = Math.Max(0, Math.Min(MaximumScore, score)) };
        }

        public static Color GetQualityColor(int score)
        {
            return GetQualityColor(GetQuality(score));
        }

        public static Color GetQualityColor(PasswordQualityEstimator passwordQuality)
        {
            return QualityColors[GetQuality(passwordQuality?.Score ?? 0).Score];
        }

        public static string GetQualityText(int score)
        {
            return GetQualityText(GetQuality(score));
        }

        public static string GetQualityText(PasswordQualityEstimator passwordQuality)
        {
            switch (GetQuality(passwordQuality?.Score ?? 0).Score)
            {
                case 0:
                    return UIResources.lblPasswordQualityVeryWeak;
                case 1:
                    return UIResources.lblPasswordQualityWeak;
                case 2:
                    return UIResources.lblPasswordQualityMedium;
                case 3:
                    return UIResources.lblPasswordQualityStrong;
                default:
                    return UIResources.lblPasswordQualityVeryStrong;
            }
        }
    }
}
