/*
 * Creates a certificate for the given subject and validity period and signs it with the CA from
 * CertificateAuthority.Get. It then writes the certificate, together with its newly generated
 * private key, as a password-protected PFX file at the given path.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace DortaVik.CertificateProvider
{
    /// <summary>
    /// Issues client certificates signed by the CA as password-protected PFX files.
    /// </summary>
    public class ClientCertificateService
    {
        public ClientCertificateService(string licenseFilePath, string licenseKey)
        {
            LicenseValidator.Validate(GetType(), licenseFilePath, licenseKey);
        }

        public void CreatePfxFile(DateTime notBefore, DateTime notAfter, string subject, string password, string path)
        {
            using (var ca = CertificateAuthority.Get())
            using (var rsa = RSA.Create(2048))
            {
                var request = new CertificateRequest("CN=" + subject, rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                // This OID is the standard client authentication purpose, marked here as
                // non-critical.
                request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.2") }, false));
                var serialNumber = RandomNumberGenerator.GetBytes(16);
                serialNumber[0] &= 0x7F; // keeps the serial number positive
                // Create needs the CA's private key, and notBefore and notAfter must lie within
                // the CA's own validity. The result carries no private key, so CopyWithPrivateKey
                // attaches the client's RSA key before the export.
                using (var signed = request.Create(ca, notBefore, notAfter, serialNumber))
                using (var withKey = signed.CopyWithPrivateKey(rsa))
                {
                    File.WriteAllBytes(path, withKey.Export(X509ContentType.Pfx, password));
                }
            }
        }
    }
}
