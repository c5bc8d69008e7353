namespace IxdaZo.Classes
{
    /// <summary>
    /// Builds a read-only <see cref="SecretString"/> from a plain string.
    /// </summary>
    public static class SecretStringUtils
    {
        public static SecretString FromString(this string value)
        {
            var secret = new SecretString();
            foreach (char c in value ?? string.Empty)
            {
                secret.AppendChar(c);
            }

            secret.MakeReadOnly();
            return secret;
        }
    }
}
