using System.Resources;

namespace Daldevel.RemoteDesktopManager.StringResources
{
    /// <summary>
    /// Strings of the StringResource.resx table, looked up by name.
    /// </summary>
    public static class StringResource
    {
        private static ResourceManager resourceManager;

        public static ResourceManager StringResourceManager => resourceManager ?? (resourceManager = new ResourceManager("Daldevel.RemoteDesktopManager.StringResources.StringResource", typeof(StringResource).Assembly));
    }
}
