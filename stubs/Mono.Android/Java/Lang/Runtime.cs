// Stands in for the Android host's Java.Lang.Runtime: runs programs of this machine.
using System.Diagnostics;

namespace Java.Lang
{
    public class Runtime : Object
    {
        private static readonly Runtime runtime = new Runtime();

        public static Runtime GetRuntime()
        {
            return runtime;
        }

        public Process Exec(string[] progArray)
        {
            var info = new ProcessStartInfo(progArray[0])
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            for (int i = 1; i < progArray.Length; i++)
            {
                info.Arguments += (i > 1 ? " " : string.Empty) + "\"" + progArray[i].Replace("\"", "\\\"") + "\"";
            }
            return new Process(System.Diagnostics.Process.Start(info));
        }
    }
}
