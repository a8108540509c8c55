/*
 * Turns the text of a time-series store address into one of three address prototypes: hash, path
 * or custom. ThrowOrParseBase is the non-generic entry point and only calls ThrowOrParse.
 * ThrowOrParse checks for the hash form first, then the path form, and otherwise builds a custom
 * address that carries the input as its key. Subclasses supply the three factory methods that
 * create the store-specific prototypes.
 */
using System;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.Common.Addresses;
using Briretec.Mos.Stores.Properties;

namespace Briretec.Mos.Stores.Common
{ 
    public abstract class MonTimeSeriesDbStoreAddressParser<T>: MonTagsetStoreAddressParserBase
        where T: IMonTimeSeriesDbStoreAddressPrototype
    {
        protected abstract IMonTimeSeriesDbStoreCustomAddressPrototype CreateCustomAddress(
            MonPrototypeSettings settings);

        protected abstract IMonTimeSeriesDbStoreHashAddressPrototype CreateHashAddress(
            MonPrototypeSettings settings);

        protected abstract IMonTimeSeriesDbStorePathAddressPrototype CreatePathAddress(
            MonPrototypeSettings settings);

        public override IMonTimeSeriesDbStoreAddressPrototype ThrowOrParseBase(
            MonTimeSeries timeSeries, string input, MonPrototypeSettings settings)
        {
            return ThrowOrParse(
                timeSeries, input, settings);
        }

        public T ThrowOrParse(MonTimeSeries timeSeries, string input, 
            MonPrototypeSettings settings)
        {
            if (String.IsNullOrWhiteSpace(input))
            {
                throw new ArgumentException(
                    Resources.Error_MonMongoTimeSeriesStoreAddressParser_ThrowOrParse_Input_string_can_t_be_empty);
            }

            // Matching uses the trimmed text. For example, " {hash} " becomes "{hash}" and matches
            // the hash token ignoring case.
            string trimmedInput = input.Trim();

            string hashTagValue = MonMosUtils.GetUniqueObjectKey(timeSeries);

            // The hash form is tested before the path form, so text equal to both yields a hash
            // address.
            if (trimmedInput.Equals("{Hash}",
                StringComparison.OrdinalIgnoreCase)
                || trimmedInput.Equals(hashTagValue, StringComparison.Ordinal))
            {
                // Casting through object compiles for any T. If the factory's result does not
                // implement T, an InvalidCastException is thrown at run time.
                return (T)(object)CreateHashAddress(settings);
            }

            string pathTagValue = MonPathUtils.GetTimeSeriesObviousPath(timeSeries, ".");

            if (trimmedInput.Equals("{Path}",
                StringComparison.OrdinalIgnoreCase)
                || trimmedInput.Equals(pathTagValue, StringComparison.Ordinal))
            {
                return (T)(object)CreatePathAddress(settings);
            }

            var customAddress = (IMonCommonTimeSeriesDbStoreCustomAddress)
                CreateCustomAddress(settings);
            // The key is set from the untrimmed input, so any leading or trailing spaces are kept.
            customAddress.Key = input;
            return (T)(object)customAddress;
        }
    }

    /// <summary>
    /// Non-generic base, so a caller can invoke a parser without knowing its T.
    /// </summary>
    public abstract class MonTagsetStoreAddressParserBase
    {
        public abstract IMonTimeSeriesDbStoreAddressPrototype ThrowOrParseBase(
            MonTimeSeries timeSeries, string input, MonPrototypeSettings settings); 
    }
}
