/*
 * Parses command-line switches and requires a license file path and a license key before doing
 * anything. It then runs up to three independent actions in a fixed order: installing the CA
 * public certificate, uninstalling it, and generating a password-protected client .pfx file. Each
 * action pauses for a key press. ArgumentParser's indexer returns null for an absent switch and
 * "true" for a bare flag.
 */
using System;
using System.IO;
using System.Reflection;
using DortaVik.CertificateProvider;

namespace DortaVik
{
    class Program
    {
        private const string LicenseFile = "LicenseFile";
        private const string LicenseKey = "LicenseKey";

        private const string Uninstall = "Uninstall";
        private const string Install = "Install";

        private const string CertPath = "CertPath";
        private const string CertSubject = "CertSubject";
        private const string CertLife = "CertLife";
        private const string CertPassword = "CertPassword";
        static void Main(string[] args)
        {
            Console.WriteLine("CertificateManager 1.0, Copyright © DortaVik LLC 2016");
            Console.WriteLine();

            var arguments = new ArgumentParser(args);
            var licenseFilePath = arguments[LicenseFile];
            var licenseKey = arguments[LicenseKey];

            // Missing or empty license values show usage and exit before any CertificateInstaller
            // is created.
            if (string.IsNullOrEmpty(licenseFilePath) || string.IsNullOrEmpty(licenseKey))
            {
                PrintUsage();
                return;
            }

            var certificateInstaller = new CertificateInstaller(licenseFilePath, licenseKey);

            // A bare -Install is stored as "true", so only presence is tested, and any value also
            // triggers the install.
            if (arguments[Install] != null)
            {
                Console.WriteLine("Installing CA public certificate ...");
                certificateInstaller.Install();
                Console.WriteLine("CA installed.");

                Console.WriteLine();
                Console.WriteLine("Hit any key to continue ...");
                Console.ReadKey();
            }
            // This is not an else branch: -Install and -Uninstall can both run in one invocation,
            // with install first.
            if (arguments[Uninstall] != null)
            {
                Console.WriteLine("Uninstalling CA public certificate ...");
                certificateInstaller.Uninstall();
                Console.WriteLine("CA uninstalled.");

                Console.WriteLine();
                Console.WriteLine("Hit any key to continue ...");
                Console.ReadKey();
            }

            // Generation needs both subject and password, while CertPath and CertLife fall back to
            // defaults.
            if (!string.IsNullOrEmpty(arguments[CertSubject]) && !string.IsNullOrEmpty(arguments[CertPassword]))
            {
                //default to 2 years
                int certLifeSpan = 2;
                // TryParse sets certLifeSpan to 0 on failure, so the reset is needed: both
                // -CertLife=abc and -CertLife=-3 end up as 2 years.
                if (!int.TryParse(arguments[CertLife], out certLifeSpan) || certLifeSpan <= 0)
                    certLifeSpan = 2;

                // Because ?? binds looser than +, the whole concatenation is the fallback, so
                // subject "client1" with no CertPath gives client1.pfx beside the executable.
                var path = arguments[CertPath] ?? Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + arguments[CertSubject] + ".pfx";
                Console.WriteLine("Generating client certificate ...");

                var service = new ClientCertificateService(licenseFilePath, licenseKey);

                // Validity runs from one day before the current UTC time to certLifeSpan years
                // after it.
                service.CreatePfxFile(DateTime.UtcNow.AddDays(-1), DateTime.UtcNow.AddYears(certLifeSpan), arguments[CertSubject], arguments[CertPassword], path);

                Console.WriteLine("Client certificate is saved in the file located at " + path);

                Console.WriteLine("Hit any key to continue ...");
                Console.ReadKey();
            }
        }

        /// <summary>
        /// Main returns right after this, so the key press is the last step of a usage run.
        /// </summary>
        private static void PrintUsage()
        {
            Console.WriteLine("CertificateManager Required Arguments:");
            Console.WriteLine(string.Format("-{0}=\"the license file path\"", LicenseFile));
            Console.WriteLine(string.Format("-{0}=\"the license key from dortavik\"", LicenseKey));
            Console.WriteLine();

            Console.WriteLine("Optional Arguments:");
            Console.WriteLine(string.Format("-{0}=\"File path to save client certificate\"", CertPath));
            Console.WriteLine(string.Format("-{0}=\"certificate subject\"", CertSubject));
            Console.WriteLine(string.Format("-{0}=\"secret to protect the certificate\"", CertPassword));
            Console.WriteLine(string.Format("-{0}=\"# of years of certificate life span\"", CertLife));
            Console.Write("-Install");
            Console.WriteLine("\t\t#Install CA public key");
            Console.Write("-Uninstall");
            Console.WriteLine("\t\t#Uninstall CA public key");

            Console.WriteLine();

            Console.WriteLine("Hit any key to exit");
            Console.ReadKey();
        }
    }
}
