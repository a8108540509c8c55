/*
 * Defines a Mongo store address that is identified by a free-form string Key, which starts as
 * DEFAULT_KEY. The Key property carries permission and validation attributes that reject blank
 * values, trailing spaces and any character listed in ILLEGAL_CHARACTERS_WITHOUT_BASE64. Its
 * prototype reuses these constants. Addresses of this type order among themselves by ordinal Key
 * comparison, and each one shows its Key unchanged as display text.
 */
using System;
using System.ComponentModel;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.StoreAddresses;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Validation;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.Mongo.Addresses
{
    public sealed partial class MonMongoStoreCustomAddress : MonMongoStoreAddress<MonMongoStoreCustomAddressPrototype>
    {
        internal MonMongoStoreCustomAddress(Briretec.Mos.Core.IMonContext context, MonInstanceOptions options)
            : base(context, options)
        {
        }

        private MonMongoStoreCustomAddress(MonObjectStamp stamp)
            : base(stamp)
        {
        }

        /// <summary>
        /// Starting value of _key, and the key given to a prototype built with its public
        /// constructor.
        /// </summary>
        public const string DEFAULT_KEY        = "bWdc9L0HpUi+9yN8GHXBpw==";
        public const string KEY_PROPERTY_DISPLAY_NAME = "ID";
        /// <summary>
        /// Every character in this string is rejected in Key, both here and on the prototype.
        /// </summary>
        public const string ILLEGAL_CHARACTERS_WITHOUT_BASE64 = "%!@#$%^&*?><,:;'\\|}]{[~`.";

        // Property Implementation
        [MonCallerAccess]
        [MonPermission(MonTimeSeriesPermissions.UpdateTimeSeries)]
        [DisplayName(KEY_PROPERTY_DISPLAY_NAME)]
        [MonBlankValidation(FieldName = KEY_PROPERTY_DISPLAY_NAME)]
        [MonNotBeginOrEndWithSpaceValidation(FieldName = KEY_PROPERTY_DISPLAY_NAME, Mode = MonNotBeginOrEndWithSpaceValidator.ValidationMode.EndsWithSpace)]
        [MonIllegalCharactersValidation(FieldName = KEY_PROPERTY_DISPLAY_NAME, IllegalCharacters = ILLEGAL_CHARACTERS_WITHOUT_BASE64)]
        public string Key
        {
            get => _key;
            // The setter only stores the value and, unlike the prototype's Key, raises no change
            // notification.
            set => _key = value;
        }

        [MonAspectSettings(RelatedProperties = new []{nameof(Key)})]
        private string _key = DEFAULT_KEY;

        /// <summary>
        /// Changes to child items are refused by throwing NotSupportedException.
        /// </summary>
        protected override void ChildItemsChangedCoreHandler(
            object sender, IMonCollectionChangedArgs<IMonTrackingObject> args) =>
            throw new NotSupportedException();

        public override MonMongoStoreCustomAddressPrototype GetKnownPrototype(MonPrototypeSettings settings) =>
            new MonMongoStoreCustomAddressPrototype(this, settings);

        /// <summary>
        /// Ordinal comparison is case-sensitive and ignores culture, so "B" sorts before "a"
        /// because 0x42 &lt; 0x61. Any other address type falls back to the base comparison.
        /// </summary>
        public override int CompareTo(IMonStoreAddress other) =>
            other is MonMongoStoreCustomAddress p ? string.Compare(Key, p.Key, StringComparison.Ordinal) : base.CompareTo(other);

        public override string DisplayText => GetDisplayText(Key);

        public override string SortingString => "MonMongoStoreCustomAddress";

        /// <summary>
        /// Shared with the prototype's ToString, so the address and its prototype show the key the
        /// same way; a null key gives null.
        /// </summary>
        internal static string GetDisplayText(string key) => key;
    }
}
