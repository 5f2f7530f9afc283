/*
 * Checks that the encrypted license provider on the nested Licensed class refuses validation. It
 * does so through LicenseManager, once with no license file and once with a 64-byte file beside
 * the test assembly, and through a subclass that calls the provider's protected data check
 * directly.
 */
using System;
using System.ComponentModel;
using System.IO;
using SELTATIX.ServerControls;
using Xunit;

namespace ZenreNo.Tests
{
    public class LicenseTests
    {
        [LicenseProvider(typeof(TELVELOREncryptedLicenseProvider))]
        public class Licensed { }

        class Provider : TELVELOREncryptedLicenseProvider
        {
            /// <summary>
            /// Exposes the protected check to the tests, always passing Licensed as the type.
            /// </summary>
            public bool Data(string key) { return ValidateLicenseData(typeof(Licensed), key); }
        }

        [Fact]
        public void ValidateRefusedWithoutLicenceAndWithAnUnreadableOne()
        {
            Assert.Throws<LicenseException>(() => LicenseManager.Validate(typeof(Licensed)));
            string lic = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, typeof(Licensed).FullName + ".lic");
            File.WriteAllBytes(lic, new byte[64]);
            // The finally block deletes the file even when the assertion fails, so later
            // validations don't find it.
            try { Assert.Throws<LicenseException>(() => LicenseManager.Validate(typeof(Licensed))); }
            finally { File.Delete(lic); }
        }

        [Fact]
        public void KeyRefusedWithoutConfiguredPinEvenForDemo()
        {
            Assert.False(new Provider().Data("1;Licensed;ZenreNo.Tests;1.0;Demo;fixed;2020-01-01;Any;1234;12"));
            Assert.False(new Provider().Data("1;Licensed;Other;1.0;Demo;fixed;2020-01-01;Any;1234;12"));
        }
    }
}
