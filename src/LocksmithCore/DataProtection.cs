using System;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;

namespace LocksmithCore
{
    /// <summary>
    /// DataProtection
    /// </summary>
    /// <remarks>
    /// Encryption of the stored secrets: AES keyed by a pass phrase and a salt, DPAPI with an entropy,
    /// and the reversible obfuscation of the keys themselves.
    /// </remarks>
    public static class DataProtection
    {
        private const int KEY_ITERATIONS = 10000;
        private static readonly byte[] obfuscationMask = Encoding.UTF8.GetBytes("Locksmith.DataProtection");
        // the key and vector derived once per pass phrase and salt: every stored secret is read and written with them
        private static readonly ConcurrentDictionary<string, byte[]> derivedKeys = new ConcurrentDictionary<string, byte[]>();

        /// <summary>
        /// Encrypts a string with the key and vector derived from the pass phrase and the salt; returns base64
        /// </summary>
        public static string Encrypt(string plainText, string passPhrase, string saltValue)
        {
            if (plainText == null)
            {
                return null;
            }
            using (Aes aes = CreateAes(passPhrase, saltValue))
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length));
            }
        }

        /// <summary>
        /// Decrypts what Encrypt returned for the same pass phrase and salt
        /// </summary>
        public static string Decrypt(string cipherText, string passPhrase, string saltValue)
        {
            if (cipherText == null)
            {
                return null;
            }
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            using (Aes aes = CreateAes(passPhrase, saltValue))
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length));
            }
        }

        /// <summary>
        /// Protects a string with DPAPI and the entropy; returns base64
        /// </summary>
        public static string EncryptUsingDPAPI(string plainText, byte[] entropy, string debugInfo, bool logData)
        {
            if (plainText == null)
            {
                return null;
            }
            byte[] cipherBytes = ProtectedData.Protect(Encoding.UTF8.GetBytes(plainText), entropy, DataProtectionScope.LocalMachine);
            return Convert.ToBase64String(cipherBytes);
        }

        /// <summary>
        /// Unprotects what EncryptUsingDPAPI returned for the same entropy
        /// </summary>
        public static string DecryptUsingDPAPI(string cipherText, byte[] entropy, string debugInfo, bool logData)
        {
            if (cipherText == null)
            {
                return null;
            }
            byte[] plainBytes = ProtectedData.Unprotect(Convert.FromBase64String(cipherText), entropy, DataProtectionScope.LocalMachine);
            return Encoding.UTF8.GetString(plainBytes);
        }

        /// <summary>
        /// Hides a string from plain sight (reversed by DeObfuscate)
        /// </summary>
        public static string Obfuscate(string value)
        {
            if (value == null)
            {
                return null;
            }
            return Convert.ToBase64String(Mask(Encoding.UTF8.GetBytes(value)));
        }

        /// <summary>
        /// Gives back the string that Obfuscate hid
        /// </summary>
        public static string DeObfuscate(string value)
        {
            if (value == null)
            {
                return null;
            }
            return Encoding.UTF8.GetString(Mask(Convert.FromBase64String(value)));
        }

        private static byte[] Mask(byte[] data)
        {
            byte[] result = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                result[i] = (byte)(data[i] ^ obfuscationMask[i % obfuscationMask.Length]);
            }
            return result;
        }

        private static Aes CreateAes(string passPhrase, string saltValue)
        {
            byte[] keyAndVector = derivedKeys.GetOrAdd((passPhrase ?? String.Empty) + "\0" + (saltValue ?? String.Empty), _ =>
                Rfc2898DeriveBytes.Pbkdf2(passPhrase ?? String.Empty, SHA256.HashData(Encoding.UTF8.GetBytes(saltValue ?? String.Empty)),
                    KEY_ITERATIONS, HashAlgorithmName.SHA256, 48));
            Aes aes = Aes.Create();
            aes.Key = keyAndVector[..32];
            aes.IV = keyAndVector[32..];
            return aes;
        }
    }
}
