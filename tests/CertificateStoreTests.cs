/*
 * Exercises Install, Uninstall and CreatePfxFile against the real current-user stores. The first
 * test checks that Root holds a copy of the CA without its private key until Uninstall runs. The
 * second reads back an issued PFX and checks its password, fields, key usage and chain to the CA.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using DortaVik.CertificateProvider;
using Xunit;

namespace DortaVik.Tests
{
    // The tests that touch the certificate stores stay in this one class, so they don't run in parallel.
    // Both constructors hold only the licence check, which the stand-in always refuses, so the tests
    // begin behind it with uninitialized objects and call the real methods.
    public class CertificateStoreTests
    {
        /// <summary>
        /// This must equal CertificateAuthority.Subject, because both tests find the CA by this
        /// exact name.
        /// </summary>
        private const string CaSubject = "CN=CertificateManager CA";

        private static X509Certificate2Collection Find(StoreName storeName)
        {
            using (var store = new X509Store(storeName, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadOnly);
                // Matches on the exact subject name, and false means the search does not filter on
                // validity, so expired copies are counted as well.
                return store.Certificates.Find(X509FindType.FindBySubjectDistinguishedName, CaSubject, false);
            }
        }

        [Fact]
        public void InstallAddsThePublicCaToRootAndUninstallRemovesIt()
        {
            var installer = (CertificateInstaller)RuntimeHelpers.GetUninitializedObject(typeof(CertificateInstaller));

            installer.Install();
            try
            {
                var installed = Find(StoreName.Root);
                Assert.NotEmpty(installed);
                // The installer adds a copy built from RawData, so no entry found here should
                // carry a private key.
                Assert.All(installed, certificate => Assert.False(certificate.HasPrivateKey));
            }
            finally
            {
                installer.Uninstall();
            }
            // This runs after the finally block, so it confirms that Uninstall removed every
            // match, including any left over from earlier runs.
            Assert.Empty(Find(StoreName.Root));
        }

        [Fact]
        public void CreatePfxFileWritesAClientCertificateThatChainsToTheCa()
        {
            var service = (ClientCertificateService)RuntimeHelpers.GetUninitializedObject(typeof(ClientCertificateService));
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pfx");
            // Midnight UTC values avoid sub-second precision, which certificate times cannot hold.
            // The times are read back in local time, so the asserts below convert them with
            // ToUniversalTime before comparing.
            var notBefore = DateTime.UtcNow.Date.AddDays(-1);
            var notAfter = notBefore.AddYears(3);
            try
            {
                service.CreatePfxFile(notBefore, notAfter, "client1", "secret", path);

                // A wrong password must make loading fail, which shows that the export used the
                // password it was given.
                Assert.ThrowsAny<CryptographicException>(() => X509CertificateLoader.LoadPkcs12FromFile(path, "wrong"));
                using (var certificate = X509CertificateLoader.LoadPkcs12FromFile(path, "secret"))
                using (var chain = new X509Chain())
                {
                    Assert.True(certificate.HasPrivateKey);
                    Assert.Equal("CN=client1", certificate.Subject);
                    Assert.Equal(notBefore, certificate.NotBefore.ToUniversalTime());
                    Assert.Equal(notAfter, certificate.NotAfter.ToUniversalTime());

                    var usages = (X509EnhancedKeyUsageExtension)certificate.Extensions["2.5.29.37"];
                    Assert.Equal("1.3.6.1.5.5.7.3.2", usages.EnhancedKeyUsages[0].Value);

                    chain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
                    chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                    // Trusts only the CA copies in the My store, so the chain builds whether or
                    // not the CA is installed in Root.
                    chain.ChainPolicy.CustomTrustStore.AddRange(Find(StoreName.My));
                    Assert.True(chain.Build(certificate));
                }
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
