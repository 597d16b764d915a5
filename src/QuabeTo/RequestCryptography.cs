/*
 * Seals the requests NetworkConnection sends and opens its answers. Each request gets a fresh
 * AES-256 key; the query is encrypted with it in CBC mode with PKCS7 padding behind a random
 * 16-byte IV, and its fingerprint is the SHA-256 of the plain JSON. The key travels with the
 * request; the server encrypts its answer with the same key, in the same layout, and
 * fingerprints the answer's plain JSON the same way.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace QuabeTo
{
    public static class RequestCryptography
    {
        private const int _keySize = 32;
        private const int _ivSize = 16;

        /// <summary>
        /// Hands the callback the IV followed by the encrypted query, the key, and the query's hash.
        /// </summary>
        public static void EncryptionQuery(string json, Action<byte[], byte[], byte[]> callback)
        {
            byte[] plain = Encoding.UTF8.GetBytes(json);
            byte[] key = new byte[_keySize];
            byte[] iv = new byte[_ivSize];

            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(key);
                random.GetBytes(iv);
            }

            byte[] cipher;
            using (Aes aes = CreateAes(key, iv))
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
            }

            byte[] data = new byte[iv.Length + cipher.Length];
            Buffer.BlockCopy(iv, 0, data, 0, iv.Length);
            Buffer.BlockCopy(cipher, 0, data, iv.Length, cipher.Length);

            callback(data, key, Hash(json));
        }

        /// <summary>
        /// Opens an answer: base64 of the IV followed by the JSON encrypted with the request's key.
        /// </summary>
        public static string DecryptionQuery(string base64, byte[] key)
        {
            byte[] data = Convert.FromBase64String(base64);
            byte[] iv = new byte[_ivSize];
            Buffer.BlockCopy(data, 0, iv, 0, _ivSize);

            using (Aes aes = CreateAes(key, iv))
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                byte[] plain = decryptor.TransformFinalBlock(data, _ivSize, data.Length - _ivSize);
                return Encoding.UTF8.GetString(plain);
            }
        }

        /// <summary>
        /// True when the fingerprint (base64) is the hash of this JSON.
        /// </summary>
        public static bool CheckFingerPrint(string json, string fingerPrint)
        {
            return Convert.ToBase64String(Hash(json)) == fingerPrint;
        }

        private static Aes CreateAes(byte[] key, byte[] iv)
        {
            Aes aes = Aes.Create();
            aes.KeySize = _keySize * 8;
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = key;
            aes.IV = iv;
            return aes;
        }

        private static byte[] Hash(string json)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return sha.ComputeHash(Encoding.UTF8.GetBytes(json));
            }
        }
    }
}
