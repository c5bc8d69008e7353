// Stands in for the Zoho Vault client library's Account: one secret of the vault.
namespace Daldevel.ZohoVaultManagement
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
