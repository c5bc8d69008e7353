// Stands in for the Android host's Android.Provider.Settings (the system settings provider), the type that makes the
// namespace Android.Provider, which UIHelper imports.
namespace Android.Provider
{
    public static class Settings
    {
    }
}
