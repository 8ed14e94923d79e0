using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace DortaVik.CertificateProvider
{
    /// <summary>
    /// The CA that signs the client certificates and whose public certificate is installed. It is
    /// kept with its private key in the current user's My store and created there on first use.
    /// </summary>
    internal static class CertificateAuthority
    {
        internal const string Subject = "CN=CertificateManager CA";

        internal static X509Certificate2 Get()
        {
            using (var store = new X509Store(StoreName.My, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadWrite);
                var found = store.Certificates.Find(X509FindType.FindBySubjectDistinguishedName, Subject, false);
                if (found.Count > 0)
                    return found[0];

                using (var rsa = RSA.Create(2048))
                {
                    var request = new CertificateRequest(Subject, rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                    request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
                    request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign, true));
                    using (var created = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-7), DateTimeOffset.UtcNow.AddYears(100)))
                    {
                        // Loaded back with PersistKeySet so that the store keeps the private key.
                        var ca = X509CertificateLoader.LoadPkcs12(created.Export(X509ContentType.Pfx), null, X509KeyStorageFlags.PersistKeySet);
                        store.Add(ca);
                        return ca;
                    }
                }
            }
        }
    }
}
