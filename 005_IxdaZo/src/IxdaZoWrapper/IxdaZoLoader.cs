/*
 * Loads the native IxdaZo.dll through the imported kernel32 LoadLibrary and records the outcome in
 * the shared IsLoaded flag. Absolute loads from a folder the caller gives and always overwrites
 * the flag. The parameterless LoadLibrary returns at once when the flag is already set, and
 * otherwise picks a folder by process bitness.
 */
using System.IO;
using System.Runtime.InteropServices;


namespace IxdaZo
{
    public class IxdaZoLoader
    {
        const string IxdaZo = "IxdaZo.dll";

        [DllImport("kernel32", CharSet = CharSet.Auto,
            SetLastError = true, BestFitMapping = false,
            ThrowOnUnmappableChar = true)]
        static extern System.IntPtr LoadLibrary(string fileName);

        public static bool IsLoaded { get; set; }

        /// <summary>
        /// Load IxdaZo.dll from the given folder
        /// </summary>
        /// <param name="path"> This should end with /lib </param>
        /// 
        public static void Absolute(string path) {
            IsLoaded = LoadLibrary(Path.Combine(path, IxdaZo)) != System.IntPtr.Zero;
        }


        /// <summary>
        /// Load IxdaZo.dll 
        /// </summary>
        public static void LoadLibrary()
        {
            if (IsLoaded)
                return;

            System.IntPtr handle;
            // 64-bit processes load from the arm64_v8a installation path, and every other process
            // loads from the armeabi path.
            if (System.Environment.Is64BitProcess)
                handle = LoadLibrary(Path.Combine( DaldevelPath.InstallationPath_arm64_v8a,IxdaZo));
            else
                handle = LoadLibrary(Path.Combine(DaldevelPath.InstallationPath_armeabi, IxdaZo));

            IsLoaded = handle != System.IntPtr.Zero;
        }
    }
}
