namespace RDM.Resources
{
    /// <summary>
    /// Names of the project's drawables.
    /// </summary>
    public static class ProjectData
    {
        /// <summary>
        /// Icon names.
        /// </summary>
        public static class IconText
        {
            public const string alt_site_map = "alt_site_map";
        }
    }
}
