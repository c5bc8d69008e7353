using System;
using System.IO;
using Daldevel.RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The members of PrivateKeyManager (RemoteDesktopManager/PrivateKeyManager.cs) that the SFTP client builder calls.
    /// </summary>
    public static class PrivateKeyManager
    {
        public static string CreateTemporaryPrivateKeyFile(PrivateKeyType privateKeyType, string privateKeyData, string privateKeyFileName)
        {
            try
            {
                var tempFile = Path.Combine(global::Android.App.Application.Context.CacheDir.Path, Guid.NewGuid() + ".ppk");

                if (File.Exists(tempFile))
                {
                    File.Delete(tempFile);
                }

                if (privateKeyType == PrivateKeyType.PrivateKeyData)
                {
                    File.WriteAllText(tempFile, privateKeyData);
                    return tempFile;
                }

                if (privateKeyType == PrivateKeyType.File)
                {
                    if (!File.Exists(privateKeyFileName))
                    {
                        return null;
                    }

                    string content = File.ReadAllText(privateKeyFileName);
                    File.WriteAllText(tempFile, content);

                    return tempFile;
                }
            }
            catch (Exception ex)
            {
                Kernel.LogService.LogSilentError(ex);
            }

            return null;
        }
    }
}
