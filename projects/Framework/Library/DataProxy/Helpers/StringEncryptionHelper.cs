/*
 * Encrypt derives a 256-bit AES key from the pass phrase with PBKDF2 over a fresh random salt. It
 * writes salt, IV and cipher text into one buffer and returns it as Base64. Decrypt splits the
 * decoded buffer at the same offsets and derives the same key from the stored salt. A null pass
 * phrase counts as empty in both.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Library.DataProxy.Helpers
{
    /// <summary>
    /// Encrypts text with a pass phrase (AES, key derived by PBKDF2 with a random salt) into Base64,
    /// and back. The salt and IV travel in front of the cipher text.
    /// </summary>
    public class StringEncryptionHelper
    {
        /// <summary>
        /// Decoded layout is bytes 0 to 15 salt, 16 to 31 IV (AES block of 128 bits), then cipher
        /// text. For example, 5 bytes of text pad to one 16-byte block, 48 bytes in all.
        /// </summary>
        const int SaltSize = 16;
        const int Iterations = 10000;

        public string Encrypt(string plainText, string passPhrase)
        {
            using (var aes = Aes.Create())
            using (var derived = new Rfc2898DeriveBytes(passPhrase ?? "", SaltSize, Iterations))
            using (var stream = new MemoryStream())
            {
                aes.Key = derived.GetBytes(32);
                aes.GenerateIV();
                stream.Write(derived.Salt, 0, SaltSize);
                stream.Write(aes.IV, 0, aes.IV.Length);
                // Disposing the CryptoStream writes the final padded block. ToArray must come
                // after this block closes, and it still works on the closed MemoryStream.
                using (var crypto = new CryptoStream(stream, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    byte[] data = Encoding.UTF8.GetBytes(plainText);
                    crypto.Write(data, 0, data.Length);
                }
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        public string Decrypt(string cipherText, string passPhrase)
        {
            // Input shorter than 32 decoded bytes makes Array.Copy throw. A wrong pass phrase
            // gives a different key and typically fails with a CryptographicException while
            // removing padding.
            byte[] all = Convert.FromBase64String(cipherText);
            byte[] salt = new byte[SaltSize];
            Array.Copy(all, salt, SaltSize);
            using (var aes = Aes.Create())
            using (var derived = new Rfc2898DeriveBytes(passPhrase ?? "", salt, Iterations))
            {
                aes.Key = derived.GetBytes(32);
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(all, SaltSize, iv, 0, iv.Length);
                aes.IV = iv;
                int start = SaltSize + iv.Length;
                using (var crypto = new CryptoStream(new MemoryStream(all, start, all.Length - start), aes.CreateDecryptor(), CryptoStreamMode.Read))
                using (var reader = new StreamReader(crypto, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
