// Stands in for the Sticky Password client library's Account: one web account of the vault.
namespace Daldevel.StickyPasswordManagement
{
    public class Account
    {
        public long Id { get; set; }

        public string Name { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public string Url { get; set; }
    }
}
