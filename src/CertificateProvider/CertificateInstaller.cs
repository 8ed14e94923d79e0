/*
 * Adds the CA certificate to the current user's trusted root store and removes it again. Install
 * goes through CertificateAuthority.Get, which first creates the CA in the My store if it is not
 * there.
 */
using System.Security.Cryptography.X509Certificates;

namespace DortaVik.CertificateProvider
{
    /// <summary>
    /// Installs and uninstalls the CA's public certificate in the current user's trusted root store.
    /// </summary>
    public class CertificateInstaller
    {
        public CertificateInstaller(string licenseFilePath, string licenseKey)
        {
            LicenseValidator.Validate(GetType(), licenseFilePath, licenseKey);
        }

        public void Install()
        {
            // Reloading from RawData drops the private key, so the Root store receives only the
            // public certificate.
            using (var ca = CertificateAuthority.Get())
            using (var publicCertificate = X509CertificateLoader.LoadCertificate(ca.RawData))
            using (var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadWrite);
                store.Add(publicCertificate);
            }
        }

        public void Uninstall()
        {
            using (var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadWrite);
                // Removes every Root entry whose subject matches the CA's name, and leaves the
                // copy in the My store untouched.
                store.RemoveRange(store.Certificates.Find(X509FindType.FindBySubjectDistinguishedName, CertificateAuthority.Subject, false));
            }
        }
    }
}
