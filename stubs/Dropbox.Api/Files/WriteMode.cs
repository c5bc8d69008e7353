// Stands in for the Dropbox.Api SDK's WriteMode: how an upload treats an existing file (Overwrite replaces it).
namespace Dropbox.Api.Files
{
    public abstract class WriteMode
    {
        public sealed class Overwrite : WriteMode
        {
            public static readonly Overwrite Instance = new Overwrite();

            private Overwrite()
            {
            }
        }
    }
}
