// Stands in for the Android host's Java.Lang.Process: a program started by Runtime.Exec.
using System.Threading.Tasks;

namespace Java.Lang
{
    public class Process : Object
    {
        private readonly System.Diagnostics.Process process;

        internal Process(System.Diagnostics.Process process)
        {
            this.process = process;
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        public Task<int> WaitForAsync()
        {
            return Task.Run(() =>
            {
                process.WaitForExit();
                return process.ExitCode;
            });
        }

        public void Destroy()
        {
            try
            {
                if (!process.HasExited)
                {
                    process.Kill();
                }
            }
            catch (System.InvalidOperationException)
            {
            }
        }
    }
}
