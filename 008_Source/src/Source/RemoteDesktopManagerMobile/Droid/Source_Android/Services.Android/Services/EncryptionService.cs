/*
 * Puts the static EncryptionManager's hash, key generation, encrypt, decrypt and encrypted-file
 * members behind IEncryptionService, passing every argument through unchanged. The class holds no
 * state, so anything shared between calls, such as keys or files written to disk, belongs to the
 * manager. Overloads differ only in whether the payload is a string, a byte array or a Stream. The
 * compiler picks one from the static type of the argument, and it then reaches the manager
 * overload with the same parameter types.
 */
using System.IO;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class EncryptionService : IEncryptionService
    {
        public EncryptionService()
        {
        }

        public string ServiceName { get { return "EncryptionService"; } }

        /// <summary>
        /// A byte array lands on this CalculateMD5 overload and a string lands on the next one.
        /// Both return the manager's string as is.
        /// </summary>
        public string CalculateMD5(byte[] image)
        {
            return RemoteDesktopManager.Managers.EncryptionManager.CalculateMD5(image);
        }

        public string CalculateMD5(string value)
        {
            return RemoteDesktopManager.Managers.EncryptionManager.CalculateMD5(value);
        }

        public string CreateHash(string value)
        {
            return RemoteDesktopManager.Managers.EncryptionManager.CreateHash(value);
        }

        /// <summary>
        /// The passphrase, and for the WithSalt pair the salt value, reach the manager untouched,
        /// because this wrapper does no trimming or null checks of its own.
        /// </summary>
        public byte[] DecryptBasic(byte[] data, string passPhrase)
        {
            return RemoteDesktopManager.Managers.EncryptionManager.DecryptBasic(data, passPhrase);
        }

        public string DecryptBasic(string cipherText, string passPhrase)
        {
            return RemoteDesktopManager.Managers.EncryptionManager.DecryptBasic(cipherText, passPhrase);
        }

        public string DecryptWithSalt(string cipherText, string passPhrase, string saltValue)
        {
            return RemoteDesktopManager.Managers.EncryptionManager.DecryptWithSalt(cipherText, passPhrase, saltValue);
        }

        public byte[] DecryptWithSalt(byte[] cipherText, string passPhrase, string saltValue)
        {
            return RemoteDesktopManager.Managers.EncryptionManager.DecryptWithSalt(cipherText, passPhrase, saltValue);
        }

        public string EncryptBasic(string plainText, string passPhrase)
        {
            return RemoteDesktopManager.Managers.EncryptionManager.EncryptBasic(plainText, passPhrase);
        }

        /// <summary>
        /// This overload returns whatever Stream the manager produces. The wrapper neither disposes
        /// nor rewinds the input or the result.
        /// </summary>
        public Stream EncryptBasic(Stream plainText, string passPhrase)
        {
            return RemoteDesktopManager.Managers.EncryptionManager.EncryptBasic(plainText, passPhrase);
        }

        public string EncryptWithSalt(string plainText, string passPhrase, string saltValue)
        {
            return RemoteDesktopManager.Managers.EncryptionManager.EncryptWithSalt(plainText, passPhrase, saltValue);
        }

        public byte[] EncryptWithSalt(byte[] plainText, string passPhrase, string saltValue)
        {
            return RemoteDesktopManager.Managers.EncryptionManager.EncryptWithSalt(plainText, passPhrase, saltValue);
        }

        public byte[] GenerateKey()
        {
            return RemoteDesktopManager.Managers.EncryptionManager.GenerateKey();
        }

        /// <summary>
        /// The type argument T is passed through to the manager. machineName defaults to null when
        /// omitted and is forwarded as is, and the manager decides how to act on
        /// createAnInstanceIfNotExists.
        /// </summary>
        public T LoadObjectFromEncryptedFile<T>(string fileName, bool createAnInstanceIfNotExists, string machineName = null)
        {
            return RemoteDesktopManager.Managers.EncryptionManager.LoadObjectFromEncryptedFile<T>(fileName, createAnInstanceIfNotExists, machineName);
        }

        public void SaveObjectToEncryptedFile(string fileName, object value, string salt, bool ntfsEncrypt)
        {
            RemoteDesktopManager.Managers.EncryptionManager.SaveObjectToEncryptedFile(fileName, value, salt, ntfsEncrypt);
        }
    }
}
