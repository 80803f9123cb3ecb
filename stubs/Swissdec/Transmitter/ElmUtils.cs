// Stands in for ElmUtils of the Swissdec transmitter library: certificate store helpers and request IDs.
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Swissdec.Elm.Transmitter
{
    public static class ElmUtils
    {
        /// <summary>
        /// Adds the certificate in the file (.crt/.cer) to the store and returns it.
        /// </summary>
        public static X509Certificate2 InstallCertificate(StoreName storeName, StoreLocation storeLocation, string file)
        {
            return AddToStore(storeName, storeLocation, new X509Certificate2(File.ReadAllBytes(file)));
        }

        /// <summary>
        /// Adds the certificate with its private key from a password protected file (.p12) to the store and returns it.
        /// </summary>
        public static X509Certificate2 InstallCertificate(StoreName storeName, StoreLocation storeLocation, string file, string password, X509KeyStorageFlags keyStorageFlags)
        {
            var certificate = new X509Certificate2(File.ReadAllBytes(file), password, keyStorageFlags);
            PersistKey(certificate, storeLocation);
            return AddToStore(storeName, storeLocation, certificate);
        }

        public static void UninstallCertificate(StoreName storeName, StoreLocation storeLocation, string thumbprint)
        {
            using (X509Store store = new X509Store(storeName, storeLocation))
            {
                store.Open(OpenFlags.ReadWrite);
                foreach (X509Certificate2 certificate in store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false))
                {
                    store.Remove(certificate);
                }
            }
        }

        /// <summary>
        /// Grants the account read access to the key file of a machine-wide installed private key.
        /// Throws where the key has no such file or the platform has no file access rules.
        /// </summary>
        public static void AddAccessToCertificate(X509Certificate2 certificate, string account)
        {
            if (!(certificate.PrivateKey is ICspAsymmetricAlgorithm key))
            {
                throw new CryptographicException("The certificate has no private key container");
            }
            string keyFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                @"Microsoft\Crypto\RSA\MachineKeys", key.CspKeyContainerInfo.UniqueKeyContainerName);
            FileSecurity security = File.GetAccessControl(keyFile);
            security.AddAccessRule(new FileSystemAccessRule(account, FileSystemRights.Read, AccessControlType.Allow));
            File.SetAccessControl(keyFile, security);
        }

        /// <summary>
        /// A new unique ID for each call (letters, digits and hyphens, so it fits into file names).
        /// </summary>
        public static string GetRandomRequestID()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Mono's store keeps the certificate only and reads its key back from the key container
        /// named after the hash of the certificate's signed part (tbsCertificate): the key goes there.
        /// </summary>
        private static void PersistKey(X509Certificate2 certificate, StoreLocation storeLocation)
        {
            byte[] raw = certificate.RawData;
            int start = 2 + (raw[1] & 0x7F) * (raw[1] >> 7);
            int count = (raw[start + 1] & 0x7F) * (raw[start + 1] >> 7), length = count == 0 ? raw[start + 1] : 0;
            for (int i = 0; i < count; i++)
            {
                length = length * 256 + raw[start + 2 + i];
            }
            byte[] hash = HashAlgorithm.Create(certificate.SignatureAlgorithm.FriendlyName.Replace("RSA", string.Empty)).ComputeHash(raw, start, 2 + count + length);
            var container = new CspParameters
            {
                KeyContainerName = BitConverter.ToString(hash).Replace("-", string.Empty),
                Flags = storeLocation == StoreLocation.LocalMachine ? CspProviderFlags.UseMachineKeyStore : CspProviderFlags.NoFlags
            };
            // Mono stores a key only into a container that holds none: an earlier install's key is removed first.
            new RSACryptoServiceProvider(container) { PersistKeyInCsp = false }.Clear();
            // Persisting stores the provider's key as it is then: the certificate's key is imported before.
            var key = new RSACryptoServiceProvider(container);
            key.ImportParameters(((RSA)certificate.PrivateKey).ExportParameters(true));
            key.PersistKeyInCsp = true;
        }

        private static X509Certificate2 AddToStore(StoreName storeName, StoreLocation storeLocation, X509Certificate2 certificate)
        {
            using (X509Store store = new X509Store(storeName, storeLocation))
            {
                store.Open(OpenFlags.ReadWrite);
                store.Add(certificate);
            }
            return certificate;
        }
    }
}
