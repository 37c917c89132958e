/*
 * Holds a certificate as a password-locked PFX blob plus copies of its public details, so a fresh
 * X509Certificate2 can be rebuilt on demand. Serialise and Deserialise turn it into and back from
 * passphrase-encrypted text through CryptographicUtilities. Both use one static cache of encrypted
 * strings, keyed by thumbprint and passphrase and shared by every instance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace Evtalor.Cryptography
{
    public class CertificateInfo
    {
        private byte[] _certificateData;
        private ProtectedString _password = ProtectedString.Empty;

        public CertificateInfo(X509Certificate2 certificate)
        {
            InitialiseFrom(certificate);
        }

        private void InitialiseFrom(X509Certificate2 certificate)
        {
            Common.Guard.NotNull(certificate);
            // A fresh braced GUID locks only the stored PFX bytes. It is kept as a ProtectedString
            // so BuildCertificate can unlock them later.
            var password = Guid.NewGuid().ToString("B");
            _certificateData = certificate.Export(X509ContentType.Pfx, password);
            _password = new ProtectedString(password);

            RawData = certificate.RawData;
            Thumbprint = certificate.Thumbprint;
            Subject = certificate.Subject;
            FriendlyName = certificate.FriendlyName;
            NotBefore = certificate.NotBefore;
            NotAfter = certificate.NotAfter;
        }

        /// <summary>
        /// Each call imports a new certificate, which the caller owns and should dispose. The
        /// Exportable flag lets Serialise export it again.
        /// </summary>
        public X509Certificate2 BuildCertificate()
        {
            var passPhrase = _password.ToString();
            return new X509Certificate2(_certificateData, passPhrase, X509KeyStorageFlags.Exportable);
        }
        public string Serialise(string passPhrase)
        {
            var key = Thumbprint + ":" + passPhrase;
            // Only the first call for a thumbprint and passphrase pair encrypts; later calls
            // return the cached string.
            return SerialisedCertificates.GetOrAdd(key, _ =>
            {
                using (var certificate = BuildCertificate())
                {
                    // The inner PFX gets an empty password because the outer encryption protects
                    // it, and Deserialise imports it the same way.
                    var value = certificate.Export(X509ContentType.Pfx, string.Empty);
                    return CryptographicUtilities.Protect(value, passPhrase);
                }
            });
        }
        public static CertificateInfo Deserialise(string value, string passPhrase)
        {
            CertificateInfo certificateInfo = null;
            // With throwIfNoSaltBytes false, missing salt bytes give null instead of an exception.
            byte[] certificateData = CryptographicUtilities.Unprotect(value, passPhrase, throwIfNoSaltBytes: false);
            if (!certificateData.IsNullOrEmpty())
            {
                using (var certificate = new X509Certificate2(certificateData, string.Empty, X509KeyStorageFlags.Exportable))
                {
                    certificateInfo = new CertificateInfo(certificate);
                    var key = certificateInfo.Thumbprint + ":" + passPhrase;
                    // Seeding the cache makes a later Serialise with this passphrase return
                    // exactly this input string.
                    SerialisedCertificates[key] = value;
                }
            }
            return certificateInfo;
        }

        public byte[] RawData { get; private set; }
        public string Thumbprint { get; private set; }
        public string Subject { get; private set; }
        public string FriendlyName { get; private set; }
        public DateTime NotBefore { get; private set; }
        public bool IsPending => DateTime.Now < NotBefore;
        public DateTime NotAfter { get; private set; }
        public bool HasExpired => DateTime.Now > NotAfter;

        private static ConcurrentDictionary<string, string> SerialisedCertificates = new ConcurrentDictionary<string, string>();
    }
}
