using System;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Fixed values of the application.
    /// </summary>
    public static class Consts
    {
        /// <summary>
        /// The RDP screen width of each <see cref="ScreenSize"/> (by value), read from its SIZE_width_height name; 0 for CUSTOM.
        /// </summary>
        public static readonly int[] RDP_SCREEN_WIDTH = ScreenSizes(1);

        /// <summary>
        /// The RDP screen height of each <see cref="ScreenSize"/> (by value), read from its SIZE_width_height name; 0 for CUSTOM.
        /// </summary>
        public static readonly int[] RDP_SCREEN_HEIGHT = ScreenSizes(2);

        private static int[] ScreenSizes(int part)
        {
            var values = (int[])Enum.GetValues(typeof(ScreenSize));
            var sizes = new int[values.Length == 0 ? 0 : values[values.Length - 1] + 1];
            foreach (int value in values)
            {
                var parts = Enum.GetName(typeof(ScreenSize), value).Split('_');
                int size;
                if (parts.Length == 3 && int.TryParse(parts[part], out size))
                {
                    sizes[value] = size;
                }
            }
            return sizes;
        }
    }
}
