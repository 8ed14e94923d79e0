// Stand-in for the maker's licence validation, which can't be had here: it refuses every licence.
using System;
using System.ComponentModel;

namespace DortaVik.CertificateProvider
{
    internal static class LicenseValidator
    {
        internal static void Validate(Type type, string licenseFilePath, string licenseKey)
        {
            throw new LicenseException(type);
        }
    }
}
