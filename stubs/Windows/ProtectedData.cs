// Stand-in for Windows DPAPI (System.Security.Cryptography.ProtectedData), which .NET on Linux does not have:
// only the members the data layer calls. Data is protected with AES-GCM under a key kept on this machine
// (a random key created at first use in the machine's application data folder), bound to the entropy.
using System.IO;

namespace System.Security.Cryptography
{
    /// <summary>
    /// DataProtectionScope: whose key protects the data
    /// </summary>
    public enum DataProtectionScope
    {
        LocalMachine = 1
    }

    /// <summary>
    /// ProtectedData: protects and unprotects data with the machine's key and an entropy
    /// </summary>
    public static class ProtectedData
    {
        private const int NONCE_SIZE = 12;
        private const int TAG_SIZE = 16;
        private static readonly object keyLock = new object();

        public static byte[] Protect(byte[] userData, byte[] optionalEntropy, DataProtectionScope scope)
        {
            byte[] nonce = RandomNumberGenerator.GetBytes(NONCE_SIZE);
            byte[] cipher = new byte[userData.Length];
            byte[] tag = new byte[TAG_SIZE];
            using (AesGcm aes = new AesGcm(MachineKey(), TAG_SIZE))
            {
                aes.Encrypt(nonce, userData, cipher, tag, optionalEntropy);
            }
            byte[] result = new byte[NONCE_SIZE + TAG_SIZE + cipher.Length];
            nonce.CopyTo(result, 0);
            tag.CopyTo(result, NONCE_SIZE);
            cipher.CopyTo(result, NONCE_SIZE + TAG_SIZE);
            return result;
        }

        public static byte[] Unprotect(byte[] encryptedData, byte[] optionalEntropy, DataProtectionScope scope)
        {
            byte[] plain = new byte[encryptedData.Length - NONCE_SIZE - TAG_SIZE];
            using (AesGcm aes = new AesGcm(MachineKey(), TAG_SIZE))
            {
                aes.Decrypt(encryptedData.AsSpan(0, NONCE_SIZE), encryptedData.AsSpan(NONCE_SIZE + TAG_SIZE),
                    encryptedData.AsSpan(NONCE_SIZE, TAG_SIZE), plain, optionalEntropy);
            }
            return plain;
        }

        private static byte[] MachineKey()
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
                Environment.SpecialFolderOption.Create), "DataObjects");
            string keyFile = Path.Combine(folder, "dpapi.key");
            lock (keyLock)
            {
                if (!File.Exists(keyFile))
                {
                    Directory.CreateDirectory(folder);
                    File.WriteAllBytes(keyFile, RandomNumberGenerator.GetBytes(32));
                }
                return File.ReadAllBytes(keyFile);
            }
        }
    }
}
