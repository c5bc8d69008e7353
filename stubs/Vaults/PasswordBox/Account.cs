// Stands in for the PasswordBox client library's Account: one asset of the vault.
namespace Daldevel.PasswordBoxManagement
{
    public class Account
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public string Url { get; set; }
    }
}
