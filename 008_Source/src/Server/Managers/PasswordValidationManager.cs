namespace Daldevel.Server.Managers
{
    /// <summary>
    /// Counts the kinds of characters of a password, for the password complexity rules.
    /// </summary>
    public static class PasswordValidationManager
    {
        public static void SetPasswordComplexityCounts(string password, out int length, out int lower, out int upper, out int digit, out int special)
        {
            length = 0;
            lower = 0;
            upper = 0;
            digit = 0;
            special = 0;

            if (string.IsNullOrEmpty(password))
            {
                return;
            }

            length = password.Length;

            foreach (char c in password)
            {
                if (char.IsLower(c))
                {
                    lower++;
                }
                else if (char.IsUpper(c))
                {
                    upper++;
                }
                else if (char.IsDigit(c))
                {
                    digit++;
                }
                else
                {
                    special++;
                }
            }
        }
    }
}
