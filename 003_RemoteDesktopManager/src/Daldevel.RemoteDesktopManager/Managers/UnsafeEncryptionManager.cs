using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class UnsafeEncryptionManager
    {
        #region Methods
        public static byte[] DecryptWithSalt(byte[] data, string key, string salt)
        {
            return UnsafeEncryptionService.DecryptWithSalt(data, key, salt);
        }

        public static byte[] EncryptWithSalt(byte[] data, string key, string salt)
        {
            return UnsafeEncryptionService.EncryptWithSalt(data, key, salt);
        }

        public static string CreateHash(string value)
        {
            return UnsafeEncryptionService.CreateHash(value);
        }

        public static T LoadObjectFromEncryptedFile<T>(string fileName, bool throwOnError, string key)
        {
            return UnsafeEncryptionService.LoadObjectFromEncryptedFile<T>(fileName, throwOnError, key);
        }

        public static void SaveObjectToEncryptedFile(string fileName, object value, string key)
        {
            UnsafeEncryptionService.SaveObjectToEncryptedFile(fileName, value, key);
        }
        #endregion
    }
}
