using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Briretec.Common.Utils;
using Briretec.Mos.License;
using Xunit;

namespace Briretec.Mos.Tests.License
{
    /// <summary>
    /// A license applies only when it verifies against the public key the product holds.
    /// </summary>
    [Collection(MonLicenseCollection.Name)]
    public class MonLicenseFileTests
    {
        [Fact]
        public void LicenseSignedWithAnotherKeyIsRefused()
        {
            using var manager = new MonLicenseManager();
            manager.CollectDeviceInfo();
            string xml = MakeLicense("Standard", DateTime.UtcNow.AddYears(1), manager.CurrentDeviceId);

            var error = Assert.Throws<InvalidOperationException>(() => manager.AddToStore(xml));

            Assert.Contains("signature", error.Message);
            Assert.Empty(manager.Licenses);
        }

        [Fact]
        public void StoredLicenseSignedWithAnotherKeyIsRefused()
        {
            using var manager = new MonLicenseManager();
            manager.CollectDeviceInfo();
            string folder = Path.Combine(MonFileUtils.EntryDirectory, MonLicenseManager.StoreFolderName);
            string path = Path.Combine(folder, "test" + MonLicenseFile2.FileExtension);
            Directory.CreateDirectory(folder);
            File.WriteAllText(path, MakeLicense("Standard", DateTime.UtcNow.AddYears(1), manager.CurrentDeviceId));
            try
            {
                var error = Assert.Throws<AggregateException>(() => manager.RefreshLicenses());

                Assert.Contains("signature", Assert.Single(error.InnerExceptions).Message);
                Assert.Empty(manager.Licenses);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ExpiredTrialLicenseIsRefused()
        {
            string xml = MakeLicense("Trial", DateTime.UtcNow.AddDays(-1), null);

            var error = Assert.Throws<InvalidOperationException>(() => MonLicenseFile2.Parse(xml).Validate(Array.Empty<MonDeviceId>()));

            Assert.Equal("Licensing for this product has already expired.", error.Message);
        }

        /// <summary>
        /// A well-formed license for this device, signed with a key made for the test alone.
        /// </summary>
        internal static string MakeLicense(string type, DateTime expiration, MonDeviceId deviceId)
        {
            var license = new XElement("License",
                new XElement("Id", Guid.NewGuid()),
                new XElement("Type", type),
                new XElement("Expiration", expiration.ToString("r", CultureInfo.InvariantCulture)),
                new XElement("Quantity", 1),
                new XElement("Customer", new XElement("Name", "Test"), new XElement("Email", "test@example.com")),
                new XElement("LicenseAttributes",
                    Attribute(MonLicenseFile2.CategoryTag, "Connectivity"),
                    Attribute(MonLicenseFile2.ProductTag, MonProducts.PRODUCT_MODBUS_CONNECTIVITY),
                    Attribute(MonLicenseFile2.ActivationDateTag, "2026-01-01"),
                    Attribute(MonLicenseFile2.ActivationIdTag, Guid.NewGuid().ToString().ToUpperInvariant()),
                    Attribute(MonLicenseFile2.DeviceIdTag, (deviceId ?? new MonDeviceId("0123456789ABCDEF0123456789ABCDEF")).Hash),
                    Attribute(MonLicenseFile2.EndOfSupportKey, "2099-01-01"),
                    Attribute(MonLicenseFile2.FlagsKey, "Feature")),
                new XElement("ProductFeatures",
                    new XElement("Feature", new XAttribute("name", "modbus"), "Devices = '[Devices] <= 1000', Priority = 'Type-1'")));

            using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            byte[] data = Encoding.UTF8.GetBytes(license.ToString(SaveOptions.DisableFormatting));
            license.Add(new XElement("Signature", Convert.ToBase64String(key.SignData(data, HashAlgorithmName.SHA512, DSASignatureFormat.Rfc3279DerSequence))));
            return license.ToString();
        }

        private static XElement Attribute(string name, string value)
        {
            return new XElement("Attribute", new XAttribute("name", name), value);
        }
    }
}
