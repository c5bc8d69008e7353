using System.IO;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IEncryptionService : IService
    {
        string CalculateMD5(byte[] image);
        string CalculateMD5(string value);
        string CreateHash(string value);
        byte[] DecryptBasic(byte[] data, string passPhrase);
        string DecryptBasic(string cipherText, string passPhrase);
        string DecryptWithSalt(string cipherText, string passPhrase, string saltValue);
        byte[] DecryptWithSalt(byte[] cipherText, string passPhrase, string saltValue);
        string EncryptBasic(string plainText, string passPhrase);
        Stream EncryptBasic(Stream plainText, string passPhrase);
        string EncryptWithSalt(string plainText, string passPhrase, string saltValue);
        byte[] EncryptWithSalt(byte[] plainText, string passPhrase, string saltValue);
        byte[] GenerateKey();
        T LoadObjectFromEncryptedFile<T>(string fileName, bool createAnInstanceIfNotExists, string machineName = null);
        void SaveObjectToEncryptedFile(string fileName, object value, string salt, bool ntfsEncrypt);
    }
}
