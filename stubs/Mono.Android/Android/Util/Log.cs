// Stands in for the Android host's Android.Util.Log: log lines go to the console.
using System;

namespace Android.Util
{
    public static class Log
    {
        public static int Debug(string tag, string msg)
        {
            string line = $"D/{tag}: {msg}";
            Console.Error.WriteLine(line);
            return line.Length;
        }

        public static int Error(string tag, string msg)
        {
            string line = $"E/{tag}: {msg}";
            Console.Error.WriteLine(line);
            return line.Length;
        }
    }
}
