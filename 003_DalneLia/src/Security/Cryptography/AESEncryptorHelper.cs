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
            var cpsd = "";

            try
            {
                var aesAlg = new AesCryptoServiceProvider();
                var MD5Alg = new MD5CryptoServiceProvider();
                var SHA256Alg = new SHA256CryptoServiceProvider();
                var cpkb = SHA256Alg.ComputeHash(Encoding.UTF8.GetBytes(cryptoKey));

                var ckb = MD5Alg.ComputeHash(Encoding.UTF8.GetBytes(cryptoKey));
                aesAlg.Key = cpkb;
                aesAlg.IV = ckb;
                var encryptor = aesAlg.CreateEncryptor();

                var source_O_Byte = Encoding.UTF8.GetBytes(source);

                using (var memoryStream = new MemoryStream())
                {
                    using (var cryptoStream = new
                       CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(source_O_Byte, 0, source_O_Byte.Length);
                        cryptoStream.FlushFinalBlock();

                        cpsd = Convert.ToBase64String(memoryStream.ToArray());
                    }

                }
            }
            catch (Exception ex)
            {
                _logger.Warn(ex, "Encryt failed.");
            }

            return cpsd;
        }

        public static string DecryptBase64(string source, string cryptoKey)
        {
            var _O_S_String = "";

            try
            {
                var aesAlg = new AesCryptoServiceProvider();
                var MD5Alg = new MD5CryptoServiceProvider();
                var SHA256Alg = new SHA256CryptoServiceProvider();

                var cpkb = SHA256Alg.ComputeHash(Encoding.UTF8.GetBytes(cryptoKey));
                var ckb = MD5Alg.ComputeHash(Encoding.UTF8.GetBytes(cryptoKey));

                aesAlg.Key = cpkb;
                aesAlg.IV = ckb;


                ICryptoTransform decryptor = aesAlg.CreateDecryptor();
                byte[] source_O_Byte = Convert.FromBase64String(source);

                using (var memoryStream = new MemoryStream())
                {
                    using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(source_O_Byte, 0, source_O_Byte.Length);
                        cryptoStream.FlushFinalBlock();

                        _O_S_String = Encoding.UTF8.GetString(memoryStream.ToArray());
                    }


                }
            }
            catch (Exception ex)
            {
                _logger.Warn(ex, "Decrypt failed: " + source);
            }

            return _O_S_String;
        }
    }
}
