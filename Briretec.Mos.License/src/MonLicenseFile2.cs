/*
 * Wraps a Standard.Licensing license loaded from XML and turns its additional attributes into
 * typed properties: category, product, activation data, device and customer identity, hint, flags,
 * end of support and per-feature MonFeatureRules parsed from the product features. Parse only
 * loads and reads these values. Validate must then be called to check trial expiry, the signature
 * against the embedded public key, end of support against the assembly's build month and, unless
 * AssignHasp supplied an id first, that the licensed device id is among those given. AssignHasp
 * and Validate return the same instance so they can be chained.
 */
using Briretec.Common.Utils;
using Briretec.Mos.License.Properties;
using Standard.Licensing;
using Standard.Licensing.Validation;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Briretec.Mos.License
{
   public class MonLicenseFile2
   {
      #region Fields

      /// <summary>
      /// Verification key passed to the signature check in Validate.
      /// </summary>
      public const string PublicKey = "MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAET/KUCrCbVbuf7llpm/WlO2vXcZffSiYbTx9VQhjvAoUW+dQBFBhqXtw++ZjWXXqAXHtHeaQMD0TOvf3Tl9bzlA==";
      public const string CategoryTag = "Category";
      public const string ProductTag = "Product";
      public const string ActivationDateTag = "Activation Date";
      public const string ActivationIdTag = "Activation Id";
      public const string DeviceIdTag = "Device Id";
      public const string FileExtensionWithoutDot = "lx2";
      public const string FileExtension = ".lx2";
      public const string ActivationDateFormat = "yyyy-MM-dd";

      public const string HintKey = "Hint";
      public const string EndOfSupportKey = "EndOfSupport";
      public const string FlagsKey = "Flags";
      /// <summary>
      /// A license without a Flags attribute is read as Feature only.
      /// </summary>
      public const MonLicenseFlags DefaultFlags = MonLicenseFlags.Feature; /* backward compatibility defaults to MonLicenseFlags.Feature */

      /// <summary>
      /// Set only by AssignHasp; while non-null, Validate skips the device-id match.
      /// </summary>
      private string _haspId;
      private readonly MonLicenseFlags _flags;
      private readonly Standard.Licensing.License _license;

      #endregion Fields

      #region Constructors

      private MonLicenseFile2(Standard.Licensing.License license)
      {
         _license = license ?? throw new ArgumentNullException(nameof(license));

         Category = license.AdditionalAttributes.Get(CategoryTag);
         Product = license.AdditionalAttributes.Get(ProductTag);
         string activationDateStr = license.AdditionalAttributes.Get(ActivationDateTag);
         // Throws if the attribute is missing or not in yyyy-MM-dd form; the null provider means
         // the current culture is used.
         ActivationDate = DateTime.ParseExact(activationDateStr, ActivationDateFormat, null);
         ActivationId = new MonActivationId(license.AdditionalAttributes.Get(ActivationIdTag));
         DeviceId = new MonDeviceId(license.AdditionalAttributes.Get(DeviceIdTag));
         Customer = license.Customer.Name;
         Email = new MonEmailAddress(license.Customer.Email);
         Hint = license.AdditionalAttributes.Get(HintKey);
         string flagsStr = license.AdditionalAttributes.Get(FlagsKey);
         // Enum.Parse throws on an unknown name and accepts combined names such as "Feature,
         // AddOn".
         _flags = flagsStr == null ? DefaultFlags : Enum.Parse<MonLicenseFlags>(flagsStr); /* backward compatibility defaults to MonLicenseFlags.Feature */
         bool isFeature = _flags.HasFlag(MonLicenseFlags.Feature);
         bool isAddOn = _flags.HasFlag(MonLicenseFlags.AddOn);
         // Exactly one of Feature or AddOn must be set: "Feature, AddOn", or a value with neither
         // bit, both throw.
         if (isFeature && isAddOn || !isFeature && !isAddOn)
         {
            throw new ArgumentException("Invalid flags");
         }
         // Parsed with the current culture, then labelled UTC without shifting the clock value.
         DateTime endOfSupport = DateTime.Parse(license.AdditionalAttributes.Get(EndOfSupportKey));
         EndOfSupport = DateTime.SpecifyKind(endOfSupport, DateTimeKind.Utc);

         // Only the Standard license type counts as perpetual.
         IsPerpetual = license.Type == LicenseType.Standard;

         Dictionary<string, MonFeatureRules> dic = new Dictionary<string, MonFeatureRules>();
         if (license.ProductFeatures != null)
         {
            foreach ((var key, var value) in license.ProductFeatures.GetAll())
            {
               // Each feature value must contain a Priority entry or Parse throws; a repeated
               // feature key makes Add throw.
               MonFeatureRules r = MonFeatureRules.Parse(value);
               dic.Add(key, r);
            }
         }

         Rules = dic.ToImmutableDictionary();
      }

      #endregion Constructors

      #region Public methods

      public static MonLicenseFile2 Parse(string xml)
      {
         // Loads the XML without any validation; call Validate before trusting the result.
         return new MonLicenseFile2(Standard.Licensing.License.Load(xml));
      }

      /// <summary>
      /// When you calculated haspId uses AssignHasp to correctly initialize the object
      /// </summary>
      public MonLicenseFile2 AssignHasp(string haspId)
      {
         // Calling this before Validate makes Validate skip the device-id comparison.
         if (haspId == null)
         {
            throw new ArgumentNullException(nameof(haspId));
         }
         _haspId = haspId;
         return this;
      }

      public MonLicenseFile2 Validate(IEnumerable<MonDeviceId> deviceIds)
      {
         // Expiration is checked only for Trial licenses, and before the signature.
         if (_license.Type == LicenseType.Trial)
         {
            //Check expiration
            if (DateTime.UtcNow > _license.Expiration)
            {
               throw new InvalidOperationException(Resources.Error_MonLicenseFile_ParseAndValidate_Licensing_for_this_product_has_expired);
            }
         }
         //Check license validity
         IValidationFailure[] failures = _license.Validate().Signature(PublicKey).AssertValidLicense().ToArray();
         if (failures.Any())
         {
            throw new InvalidOperationException(failures.First().HowToResolve);
         }

         // Reads the BuildDate assembly metadata, using a fixed fallback date when it is absent;
         // the value is parsed with the current culture.
         AssemblyMetadataAttribute buildDateAttr = GetType().Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().FirstOrDefault(a => a.Key == "BuildDate");
         DateTime limit = buildDateAttr?.Value == null ? new DateTime(2026, 1, 1, 0, 0, 0, DateTimeKind.Utc) : DateTime.Parse(buildDateAttr.Value);
         // Truncated to the first of its month. Example: a build on the 15th of March gives a
         // limit of 1 March, so a license supported to 28 February is rejected and one to 1 March
         // or later passes.
         limit = new DateTime(limit.Year, limit.Month, 1, 0, 0, 0, DateTimeKind.Utc);
         if (limit > EndOfSupport)
         {
            throw new InvalidOperationException("The license cannot be applied to the current version of the software (end of support). " + string.Format(CultureInfo.InvariantCulture, "The license is available for software released before {0:MMMM} {1}.", EndOfSupport, EndOfSupport.Year));
         }

         //Check that licence device id and the device's device Id match
         if (HaspId == null)
         {
            string devIdLic = _license.AdditionalAttributes.Get(DeviceIdTag);
            MonDeviceId target = new MonDeviceId(devIdLic);
            // A null deviceIds sequence counts as no match; ids are compared with MonDeviceId's ==
            // operator.
            if (!(deviceIds?.Any(x => x == target) ?? false))
            {
               throw new ArgumentException(Briretec.Mos.License.Properties.Resources.Error_MonLicenseStore_SpecifiedDeviceIdDoesNotMatchTheIdOfTheTargetDevice);
            }
         }

         return this;
      }

      #endregion Public methods

      #region Properties

      public bool IsPerpetual { get; private set; }

      public string Category { get; private set; }

      public string Product { get; private set; }

      public DateTime ActivationDate { get; private set; }

      public MonActivationId ActivationId { get; private set; }

      public MonDeviceId DeviceId { get; private set; }

      public string Customer { get; private set; }

      public MonEmailAddress Email { get; private set; }

      public string Hint { get; private set; }

      public string HaspId => _haspId;

      public DateTime EndOfSupport { get; private set; }

      public LicenseType Type => _license.Type;

      /// <summary>
      /// The raw expiration from the loaded license; Validate checks it only for Trial licenses.
      /// </summary>
      public DateTime ExpirationUtc => _license.Expiration;

      public bool IsAddOn => _flags.HasFlag(MonLicenseFlags.AddOn);

      /// <summary>
      /// Maps each product feature name to the rules parsed from its value.
      /// </summary>
      public IDictionary<string, MonFeatureRules> Rules { get; private set; }

      public MonLicenseFlags Flags => _flags;

      #endregion Properties
   }
}
