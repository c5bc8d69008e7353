/*
 * Grades of compatibility, from full support through warnings to error.
 */
namespace Services.Android.Utils.CompatibilityUtils
{
    public enum CompatibilityLevel
    {
        FullCompatibility,
        Warning,
        SilentWarning,
        Error
    }
}
