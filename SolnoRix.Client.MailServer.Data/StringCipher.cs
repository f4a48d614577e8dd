/*
 * Encrypt writes a 16-byte random salt, then the IV, then the AES ciphertext, and returns them as
 * one Base64 string; Decrypt reads the same layout back. The key is derived from the pass phrase
 * and that salt with Rfc2898DeriveBytes: 10,000 iterations, 32 bytes, so AES-256. A null input
 * passes through as null. Worked example: the IV is one 16-byte block, so the header is 32 bytes.
 * "abc" (3 bytes) pads to one 16-byte block, giving 48 bytes and 64 Base64 characters.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SolnoRix.Client.MailServer.Data
{
    /// <summary>
    /// AES encryption of short texts with a key derived from a pass phrase; each result carries its
    /// own random salt and IV, as Base64.
    /// </summary>
    public static class StringCipher
    {
        private const int SaltSize = 16;
        private const int Iterations = 10000;

        public static string Encrypt(string plainText, string passPhrase)
        {
            if (plainText == null)
            {
                return null;
            }
            using (var aes = Aes.Create())
            {
                var salt = new byte[SaltSize];
                using (var rng = RandomNumberGenerator.Create())
                {
                    // A fresh salt, and the IV generated below, make the same text encrypt
                    // differently on every call.
                    rng.GetBytes(salt);
                }
                aes.Key = DeriveKey(passPhrase, salt);
                aes.GenerateIV();
                using (var output = new MemoryStream())
                {
                    output.Write(salt, 0, salt.Length);
                    output.Write(aes.IV, 0, aes.IV.Length);
                    // The CryptoStream must be disposed before ToArray so that its final padded
                    // block is written out. ToArray still works after the MemoryStream is closed.
                    using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        var data = Encoding.UTF8.GetBytes(plainText);
                        crypto.Write(data, 0, data.Length);
                    }
                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        public static string Decrypt(string cipherText, string passPhrase)
        {
            if (cipherText == null)
            {
                return null;
            }
            // Text that is not valid Base64 throws a FormatException here. Data shorter than the
            // 32-byte header makes the Array.Copy calls below throw.
            var data = Convert.FromBase64String(cipherText);
            using (var aes = Aes.Create())
            {
                var salt = new byte[SaltSize];
                // BlockSize is in bits: 128 / 8 gives a 16-byte IV, matching the IV that Encrypt
                // wrote.
                var iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, 0, salt, 0, salt.Length);
                Array.Copy(data, salt.Length, iv, 0, iv.Length);
                aes.Key = DeriveKey(passPhrase, salt);
                aes.IV = iv;
                var offset = salt.Length + iv.Length;
                using (var decryptor = aes.CreateDecryptor())
                {
                    // A wrong pass phrase or altered data most often fails the padding check with
                    // a CryptographicException, but it can also decrypt to meaningless text.
                    var plain = decryptor.TransformFinalBlock(data, offset, data.Length - offset);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }

        private static byte[] DeriveKey(string passPhrase, byte[] salt)
        {
            using (var derive = new Rfc2898DeriveBytes(passPhrase, salt, Iterations))
            {
                // 32 bytes give a 256-bit AES key. This constructor uses HMAC-SHA1 as its
                // pseudo-random function.
                return derive.GetBytes(32);
            }
        }
    }
}
