/*
 * Backs RSAEncryptor's signing with a key held in a named CSP key container. Each constructor
 * opens the container by name, optionally with provider flags, and exports the full key pair as
 * XML into PrivateKey. DeleteKeyFromContainer removes a container's key.
 */
using System.Security.Cryptography;

namespace DalneLia.Security.Cryptography
{
    public class RSAKeyContainer : RSAEncryptor
    {
        #region Based Construtor 
        public RSAKeyContainer(string strContainerName)
        {
            CspParameters parameters = new CspParameters
            {
                KeyContainerName = strContainerName
            };

            // Opening a container name that holds no key makes the provider generate and persist a
            // new one.
            RSA = GetKeyFromContainer(parameters: parameters);
        }


        public RSAKeyContainer(string strContainerName, CspProviderFlags cspProviderFlags)
        {
            // Flags such as UseMachineKeyStore or UseNonExportableKey change where the key lives
            // and whether it can be exported.
            CspParameters parameters = new CspParameters
            {
                KeyContainerName = strContainerName,
                Flags = cspProviderFlags,
            };

            // Create a new instance of RSACryptoServiceProvider that accesses the key container.
            RSA = GetKeyFromContainer(parameters: parameters);
        }
        #endregion Based Construtor 

        #region based Field/Property
        /// <summary>
        /// Filled in during construction with the full key, including private parameters.
        /// </summary>
        public string PrivateKey { get; private set; }

        public static void DeleteKeyFromContainer(CspParameters parameters)
        {
            // Create a new instance of RSACryptoServiceProvider that accesses the key container.
            using (var rsa = new RSACryptoServiceProvider(parameters))
            {
                // Turning persistence off before Clear makes the provider delete the key from the
                // container instead of keeping it.
                rsa.PersistKeyInCsp = false;

                rsa.Clear();
            }
        }


        #endregion based Field/Property

        #region Based Method

        private RSACryptoServiceProvider GetKeyFromContainer(CspParameters parameters)
        {
            // Create a new instance of RSACryptoServiceProvider that accesses the key container.
            var rsa = new RSACryptoServiceProvider(parameters);

            // Exporting with true includes private parameters, which throws if the key was created
            // as non-exportable.
            PrivateKey = rsa.ToXmlString(true);

            return rsa;
        }

        #endregion Based Method
    }
}
