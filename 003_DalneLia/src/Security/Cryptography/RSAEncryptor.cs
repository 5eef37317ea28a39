/*
 * Signs and verifies strings with RSA and SHA-256. Text is UTF-8 encoded. Sign returns a Base64
 * signature, and Verify decodes one and checks it against the text. The key comes either from an
 * XML key string or from whatever a subclass assigns to RSA after the protected constructor.
 */
using System;
using System.Security.Cryptography;

namespace DalneLia.Security.Cryptography
{
    public class RSAEncryptor : IEncryptor
    {
        #region Based Constructor

        public RSAEncryptor(string xmlPublicKey)
        {
            RSA = new RSACryptoServiceProvider();
            // A public-only XML key is enough for Verify, but Sign needs private parameters and
            // throws without them.
            RSA.FromXmlString(xmlPublicKey);
        }

        /// <summary>
        /// Leaves RSA unset; subclasses must assign it before Sign or Verify is called.
        /// </summary>
        protected RSAEncryptor() { }

        #endregion

        #region Based Field/Property

        /// <summary>
        /// The protected setter lets RSAKeyContainer supply a container-backed key.
        /// </summary>
        protected RSACryptoServiceProvider RSA { get; set; }

        #endregion

        #region IRSAEcryptor Implement

        public string Sign(string plainText)
        {
            // Create a UTF8Encoding to encode the plain text string into a byte array.
            var ByteConverter = new System.Text.UTF8Encoding();
            var plainBytes = ByteConverter.GetBytes(plainText);

            SHA256 mySHA256 = SHA256Managed.Create();
            // Hashes the bytes with SHA-256 and signs the digest with the private key.
            byte[] signedBuffer = RSA.SignData(plainBytes, mySHA256);

            return Convert.ToBase64String(signedBuffer);
        }

        public bool Verify(string plainText, string cipher)
        {
            // Create a UTF8Encoding to encode the plain text string into a byte array.
            var ByteConverter = new System.Text.UTF8Encoding();
            var plainBytes = ByteConverter.GetBytes(plainText);
            
            // Malformed Base64 throws FormatException instead of producing false.
            var signature = Convert.FromBase64String(cipher);

            SHA256 mySHA256 = SHA256Managed.Create();
            return RSA.VerifyData(plainBytes, mySHA256, signature);
        }
        #endregion
    }
}
