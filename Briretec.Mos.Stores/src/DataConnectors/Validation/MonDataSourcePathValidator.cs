/*
 * Checks that a path string is syntactically valid for the owner's `PathType`. An XPath is
 * compiled, and a JSON path is run against an empty JSON object. Any exception from either check
 * becomes an `ArgumentException` with a generic message. Null or empty paths are accepted.
 */
using System;
using System.Xml.XPath;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Core.Validation;
using Newtonsoft.Json.Linq;

namespace Briretec.Mos.Stores.DataConnectors.Validation
{
    /// <summary>
    /// JSONPath or XPath validator for resource path.
    /// </summary>
    public sealed class MonPathValidator : MonPropertyValidator<IMonCommonPathDataAddress, string>
    {
        /// <summary>
        /// One shared empty object is parsed once. With Newtonsoft's default settings,
        /// `SelectToken` on it returns null for a well-formed path, so only syntax errors throw.
        /// </summary>
        private static readonly JObject Json = JObject.Parse("{}");

        /// <inheritdoc />
        protected override void ValidateTypedValueCore(IMonCommonPathDataAddress owner, string newValue)
        {
            // Empty paths return before `PathType` is read, so an unknown `PathType` only fails
            // for non-empty paths.
            if (string.IsNullOrEmpty(newValue))
            {
                return;
            }

            switch (owner.PathType)
            {
                case MonPathAddressType.XPath:
                    try
                    {
                        // The compiled expression is discarded, because only the compile step's
                        // syntax check is needed.
                        _ = XPathExpression.Compile(newValue);
                    }
                    catch
                    {
                        // The exception details are dropped, so the caller sees only this message.
                        throw new ArgumentException("The XPath has an invalid format");
                    }

                    break;
                case MonPathAddressType.JPath:
                    try
                    {
                        // The result is unused; the call exists only so that a malformed path
                        // throws.
                        var unused = Json.SelectToken(newValue);
                    }
                    catch
                    {
                        throw new ArgumentException("The JSON path has an invalid format");
                    }

                    break;
                default:
                    // Any `PathType` other than XPath or JPath is rejected for a non-empty path.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    /// <summary>
    /// Validates resource path.
    /// </summary>
    public class MonPathValidationAttribute : MonPropertyValidationAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MonPathValidationAttribute"/> class.
        /// </summary>
        /// <param name="fieldName">Name of the field to validate.</param>
        public MonPathValidationAttribute(string fieldName) : base(typeof(MonPathValidator))
        {
            FieldName = fieldName;
        }

        /// <inheritdoc />
        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            // The validator gets the attribute's field name, matching the other validation
            // attributes.
            return new MonPathValidator
            {
                FieldName = FieldName
            };
        }
    }
}
