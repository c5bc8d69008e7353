// Stands in for the 1Password online account client's vault; the online service itself is not rebuilt.
namespace OnePassword
{
    public class Vault
    {
    }
}
