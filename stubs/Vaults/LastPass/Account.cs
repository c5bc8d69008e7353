// Stands in for the LastPass client library's Account: one site of the vault.
namespace LastPassManagement
{
    public class Account
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public string Url { get; set; }

        public string Group { get; set; }
    }
}
