/*
 * Holds the editable state of a custom Mongo store address, which is its Key, and turns it into a
 * MonMongoStoreCustomAddress attached to a time series. CreateObject builds the address and
 * registers it as the owner's store address. Fill then copies Key onto it after the base fill. Key
 * is validated with the same rules and constants as the address. Equality and hashing both include
 * Key, so two prototypes match only when their keys are ordinally equal.
 */
using System;
using Briretec.Common.Utils;
using Briretec.Mos.Core;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.StoreAddresses;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Core.Validation;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.Mongo.Addresses
{
    public sealed class MonMongoStoreCustomAddressPrototype : MonMongoStoreAddressPrototype<MonMongoStoreCustomAddress>
    {
        private string _key;

        /// <summary>
        /// Assigns through the Key setter, so a change notification for Key is raised with the
        /// default value.
        /// </summary>
        public MonMongoStoreCustomAddressPrototype(MonPrototypeSettings settings) : base(Array.Empty<IMonObjectPrototype>(), settings) =>
            Key = MonMongoStoreCustomAddress.DEFAULT_KEY;

        /// <summary>
        /// Copies the current Key of original; later edits to this prototype leave original
        /// untouched.
        /// </summary>
        internal MonMongoStoreCustomAddressPrototype(MonMongoStoreCustomAddress original, MonPrototypeSettings settings) : base(original, settings) =>
            Key = original.Key;

        /// <summary>
        /// Used by Json.NET; _key stays null here unless the serializer then assigns Key through
        /// its public setter.
        /// </summary>
        [JsonConstructor]
        private MonMongoStoreCustomAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings) : base(childPrototypes, settings)
        {
        }

        protected override MonMongoStoreCustomAddress CreateObject(MonTimeSeries owner, MonSingleId newId, MonInstanceOptions options)
        {
            // The new address takes the owner's context, and SetStoreAddressCore attaches it to
            // owner before it is returned.
            MonMongoStoreCustomAddress newObject = new MonMongoStoreCustomAddress(owner.Context, options);
            owner.SetStoreAddressCore(newObject);
            return newObject;
        }

        protected override void Fill(MonMongoStoreCustomAddress newObject)
        {
            base.Fill(newObject);
            // Key is set after base.Fill, and on the address this assignment only stores the
            // value.
            newObject.Key = Key;
        }

        public override string ToString() => MonMongoStoreCustomAddress.GetDisplayText(Key);

        [MonBlankValidation(FieldName = MonMongoStoreCustomAddress.KEY_PROPERTY_DISPLAY_NAME)]
        [MonNotBeginOrEndWithSpaceValidation(FieldName = MonMongoStoreCustomAddress.KEY_PROPERTY_DISPLAY_NAME, Mode = MonNotBeginOrEndWithSpaceValidator.ValidationMode.EndsWithSpace)]
        [MonIllegalCharactersValidation(FieldName = MonMongoStoreCustomAddress.KEY_PROPERTY_DISPLAY_NAME, IllegalCharacters = MonMongoStoreCustomAddress.ILLEGAL_CHARACTERS_WITHOUT_BASE64)]
        public string Key
        {
            get => _key;
            set
            {
                _key = value;
                RaisenPropertyChanged(nameof(Key));
            }
        }

        protected override sealed void GetHashCodeCore(System.Collections.Generic.IList<object> objects)
        {
            base.GetHashCodeCore(objects);
            // Adds Key to the values collected for the hash, matching the Key check in EqualsCore,
            // so equal prototypes give equal hashes.
            objects.Add(Key);
        }

        protected override sealed void EqualsCore(IMonStoreAddressPrototype prot, MonImmutableFalse trigger)
        {
            base.EqualsCore(prot, trigger);
            // A prototype of any other type turns the trigger off and skips the key check.
            if (!(prot is MonMongoStoreCustomAddressPrototype tmp))
            {
                trigger.TurnOff();
                return;
            }
            // The comparison is ordinal, so "abc" and "ABC" count as different and turn the
            // trigger off.
            trigger.TurnOffIf(() => !string.Equals(Key, tmp.Key, StringComparison.Ordinal));
        }
    }
}
