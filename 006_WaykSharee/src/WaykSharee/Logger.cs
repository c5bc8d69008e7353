using System;

namespace WaykSharee
{
    public static class Logger
    {
        public static void Warning(string message)
        {
            Console.Error.WriteLine("WARNING: " + message);
        }
    }
}
