/*
 * Protects strings and byte arrays under a caller-supplied salt, using two separate schemes. The
 * CS methods XOR the data with a fixed key that was first XORed with the salt's UTF-16 bytes, so
 * one call both encrypts and decrypts. The other methods run Rijndael with a key and IV derived
 * from a fixed password and the salt through Rfc2898DeriveBytes. They cache one algorithm object
 * per salt in a static dictionary. Text crosses the outside boundary as Base64 in both schemes.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Collections.Generic;

namespace UniversalLib
{
    public static class AesEncryptor
    {
        /// <summary>
        /// Base key for the CS methods, mixed with the salt by GetKey.
        /// </summary>
        const string CSKey = "<encryption-key>";
        /// <summary>
        /// Password given to Rfc2898DeriveBytes for the Rijndael methods.
        /// </summary>
        const string InputKey = "<encryption-key>";

        /// <summary>
        /// Encodes the value as UTF-16, XORs it and returns Base64; DecryptCS undoes these steps
        /// when given the same salt.
        /// </summary>
        public static string EncryptCS(string value, string salt)
        {
            var xorred = EncryptBytesCS(Encoding.Unicode.GetBytes(value), salt);
            return Convert.ToBase64String(xorred);
        }

        /// <summary>
        /// Works in place: the passed array itself is overwritten and returned. The salt-mixed key
        /// repeats over the data, so with a 4-byte key, data byte 5 is XORed with key byte 1.
        /// </summary>
        public static byte[] EncryptBytesCS(byte[] value, string salt)
        {
            var key1 = Encoding.Unicode.GetBytes(CSKey);
            var key2 = Encoding.Unicode.GetBytes(salt);

            key1 = GetKey(key1, key2);

            for (int i = 0; i < value.Length; i++)
            {
                value[i] = (byte)(value[i] ^ key1[i % key1.Length]);
            }
            return value;
        }

        public static string DecryptCS(string value, string salt)
        {
            return GetString(Encoding.Unicode, DecryptBytesCS(Convert.FromBase64String(value), salt));
        }

        /// <summary>
        /// XOR with the same key stream undoes itself, so decryption is the encryption call.
        /// </summary>
        public static byte[] DecryptBytesCS(byte[] value, string salt)
        {
            return EncryptBytesCS(value, salt);
        }

        static string GetString(Encoding encoding, byte[] data)
        {
            return encoding.GetString(data, 0, data.Length);
        }

        /// <summary>
        /// Overwrites key with key XOR key2, repeating key2 cyclically: key [k0,k1,k2] and key2
        /// [s0,s1] give [k0^s0, k1^s1, k2^s0]. An empty key2 makes the modulo throw
        /// DivideByZeroException.
        /// </summary>
        static byte[] GetKey(byte[] key, byte[] key2)
        {
            for (int i = 0; i < key.Length; i++)
            {
                key[i] = (byte)(key[i] ^ key2[i % key2.Length]);
            }
            return key;
        }

        /// <summary>
        /// One algorithm per salt string, so key derivation runs once per salt for the life of the
        /// process.
        /// </summary>
        private static Dictionary<string, RijndaelManaged> _aesAlgs = new Dictionary<string, RijndaelManaged>();
        private static RijndaelManaged NewRijndaelManaged(string salt)
        {
            // No algorithm is created or cached for a null or empty salt.
            if (String.IsNullOrEmpty(salt))
                return null;

            RijndaelManaged algorithm;
            if (!_aesAlgs.TryGetValue(salt, out algorithm))
            {
                var saltBytes = Encoding.UTF8.GetBytes(salt);

                // Rfc2898DeriveBytes throws when the salt is shorter than 8 bytes.
                var key = new Rfc2898DeriveBytes(InputKey, saltBytes);
                _aesAlgs[salt] = algorithm = new RijndaelManaged();
                // The key is read before the IV from the same derived stream, 32 then 16 bytes
                // with RijndaelManaged's default 256-bit key and 128-bit block. Swapping the two
                // reads would change both values.
                algorithm.Key = key.GetBytes(algorithm.KeySize / 8);
                algorithm.IV = key.GetBytes(algorithm.BlockSize / 8);
            }
            return algorithm;
        }

        public static string Encrypt(string text, string salt)
        {
            // Null or empty text yields an empty string, not ciphertext.
            if(String.IsNullOrEmpty(text))
                return "";

            var aesAlg = NewRijndaelManaged(salt);
            var encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

            MemoryStream msEncrypt = new MemoryStream();
            using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
            using (var swEncrypt = new StreamWriter(csEncrypt))
            {
                swEncrypt.Write(text);
                // The writer's buffered characters must reach the crypto stream before
                // FlushFinalBlock pads and writes the last block. Only then does the memory stream
                // hold the complete ciphertext.
                swEncrypt.Flush();
                csEncrypt.FlushFinalBlock();
                return Convert.ToBase64String(msEncrypt.ToArray());
            }
        }

        public static byte[] EncryptBytes(byte[] data, string salt)
        {
            if(data == null)
                return null;
            
            var aesAlg = NewRijndaelManaged(salt);
            var encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

            MemoryStream msEncrypt = new MemoryStream();
            using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
            {
                csEncrypt.Write(data, 0, data.Length);
                csEncrypt.FlushFinalBlock();
                return msEncrypt.ToArray();
            }
        }

        public static string Decrypt(string cipherText, string salt)
        {
            // A Base64 string's length is a multiple of 4, so any other length returns null
            // without a decode attempt.
            if (String.IsNullOrEmpty(cipherText) || cipherText.Length % 4 != 0)
                return null;

            var cipherBytes = Convert.FromBase64String(cipherText);
            var aesAlg = NewRijndaelManaged(salt);
            var decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

            using (var msDecrypt = new MemoryStream(cipherBytes))
            using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
            using (var srDecrypt = new StreamReader(csDecrypt))
            {
                // StreamReader decodes the plaintext, defaulting to the UTF-8 that the
                // StreamWriter in Encrypt writes by default.
                return srDecrypt.ReadToEnd();
            }
        }

        public static byte[] DecryptBytes(byte[] encData, string salt)
        {
            if (encData == null)
                return null;

            var aesAlg = NewRijndaelManaged(salt);
            var decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);
            using (MemoryStream msDecrypt = new MemoryStream(encData))
            using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
            {
                return ReadFully(csDecrypt);
            }
        }

        private static byte[] ReadFully(Stream input)
        {
            // Copies in 16 KiB chunks until Read returns 0, because a CryptoStream's length cannot
            // be queried up front.
            byte[] buffer = new byte[16*1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }
    }
}
