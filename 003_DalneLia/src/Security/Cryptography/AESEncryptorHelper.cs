/*
 * Symmetric string encryption with AES. Key and IV are both derived from one passphrase: SHA-256
 * of its UTF-8 bytes gives a 32-byte key and MD5 gives a 16-byte IV. The output is Base64 text.
 * Both methods derive the key material the same way, so a string encrypted with a passphrase
 * decrypts with the same passphrase. Every failure is logged and turned into an empty string
 * rather than an exception.
 */
using NLog;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DalneLia.Security.Cryptography
{
    public static class AESEncryptorHelper
    {
        private static ILogger _logger = LogManager.GetCurrentClassLogger();

        public static string EncryptBase64(string source, string cryptoKey)
        {
            var cipherText = "";

            try
            {
                var aesAlg = new AesCryptoServiceProvider();
                var MD5Alg = new MD5CryptoServiceProvider();
                var SHA256Alg = new SHA256CryptoServiceProvider();
                // SHA-256 always yields 32 bytes, so any passphrase length selects a 256-bit AES
                // key.
                var keyBytes = SHA256Alg.ComputeHash(Encoding.UTF8.GetBytes(cryptoKey));

                // MD5 yields 16 bytes, exactly the AES block size the IV must match.
                var ivBytes = MD5Alg.ComputeHash(Encoding.UTF8.GetBytes(cryptoKey));
                aesAlg.Key = keyBytes;
                aesAlg.IV = ivBytes;
                var encryptor = aesAlg.CreateEncryptor();

                var sourceBytes = Encoding.UTF8.GetBytes(source);

                using (var memoryStream = new MemoryStream())
                {
                    using (var cryptoStream = new
                       CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(sourceBytes, 0, sourceBytes.Length);
                        // Writes the padded last block; a 5-byte input pads to one 16-byte block,
                        // which encodes to 24 Base64 characters.
                        cryptoStream.FlushFinalBlock();

                        // The buffer is read only after FlushFinalBlock so it holds the complete
                        // ciphertext.
                        cipherText = Convert.ToBase64String(memoryStream.ToArray());
                    }

                }
            }
            catch (Exception ex)
            {
                // Errors are swallowed here, so callers see an empty string.
                _logger.Warn(ex, "Encryt failed.");
            }

            return cipherText;
        }

        public static string DecryptBase64(string source, string cryptoKey)
        {
            var plainText = "";

            try
            {
                var aesAlg = new AesCryptoServiceProvider();
                var MD5Alg = new MD5CryptoServiceProvider();
                var SHA256Alg = new SHA256CryptoServiceProvider();

                var keyBytes = SHA256Alg.ComputeHash(Encoding.UTF8.GetBytes(cryptoKey));
                var ivBytes = MD5Alg.ComputeHash(Encoding.UTF8.GetBytes(cryptoKey));

                aesAlg.Key = keyBytes;
                aesAlg.IV = ivBytes;


                ICryptoTransform decryptor = aesAlg.CreateDecryptor();
                // Malformed Base64 throws FormatException here, which the catch below turns into
                // an empty result.
                byte[] sourceBytes = Convert.FromBase64String(source);

                using (var memoryStream = new MemoryStream())
                {
                    using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(sourceBytes, 0, sourceBytes.Length);
                        cryptoStream.FlushFinalBlock();

                        // A wrong passphrase usually fails padding removal in FlushFinalBlock and
                        // also ends in an empty result, so "" can mean failure or an empty
                        // plaintext.
                        plainText = Encoding.UTF8.GetString(memoryStream.ToArray());
                    }


                }
            }
            catch (Exception ex)
            {
                // The log entry includes the ciphertext that failed to decrypt.
                _logger.Warn(ex, "Decrypt failed: " + source);
            }

            return plainText;
        }
    }
}
