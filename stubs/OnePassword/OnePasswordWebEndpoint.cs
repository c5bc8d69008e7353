// Stands in for the 1Password online account client's endpoint choice; the online service itself is not rebuilt.
namespace OnePasswordManagement
{
    public enum OnePasswordWebEndpoint
    {
    }
}
