namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Checks of the values a user types in.
    /// </summary>
    public static class ValidationHelper
    {
        public static bool IsValidEmail(string email)
        {
            return !string.IsNullOrEmpty(email) && System.Text.RegularExpressions.Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }
    }
}
