using System.IO;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Start
{
    /// <summary>
    /// A wait progress written to the console as "n/maximum".
    /// </summary>
    public class ConsoleWaitProgress : IWaitProgress
    {
        private readonly TextWriter output;
        private readonly int maximum;

        public ConsoleWaitProgress(TextWriter output, int maximum)
        {
            this.output = output;
            this.maximum = maximum;
        }

        public void SetProgress(int value)
        {
            output.WriteLine("{0}/{1}", value, maximum);
        }
    }
}
