/*
 * An abstract base for objects that carry an IP address range, kept both as text in Range and as a
 * parsed IPAddressRange in AddressRange. Setting Range parses first and stores the text only after
 * the parse returns, so a throwing parse leaves both values unchanged. Assigning the current value
 * again returns early without parsing. Both values start as the single-address IPv4 localhost
 * range.
 */
using System;
using Briretec.Common;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Validation;
using NetTools;
using Newtonsoft.Json;
using PostSharp.Patterns.Contracts;
using PostSharp.Patterns.Model;

namespace Briretec.Mos.Core.Network
{
    [NotifyPropertyChanged]
    public abstract class
        MonIPAddressRange<T, TPrototype> : MonUidIdObject<T, IMonRuntimeObject, TPrototype>
        where T : class, IMonContextDependent, IMonTrackingObject
        where TPrototype : IMonObjectPrototype
    {
        /// <summary>
        /// The /32 and /128 prefixes each cover exactly one address.
        /// </summary>
        public const string LOCALHOST_IPV4_RANGE = "127.0.0.1/32";
        public const string LOCALHOST_IPV6_RANGE = "::1/128";

        /// <summary>
        /// Field initializers run for both constructors, so whichever one builds the object, this
        /// parsed value starts out matching the default text of _range.
        /// </summary>
        internal IPAddressRange AddressRange = IPAddressRange.Parse(LOCALHOST_IPV4_RANGE);

        protected MonIPAddressRange(
            IMonContext context,
            MonUidId id,
            MonInstanceOptions options
        ) : base(context, id, options)
        {
        }

        [JsonConstructor]
        protected MonIPAddressRange(
            MonUidId id,
            MonObjectStamp stamp
        ) : base(id, stamp)
        {
        }

        public override string ToString()
        {
            return Range;
        }

        [MonIPAddressRangeValidation]
        [MonAspectSettings(SkipWarning = true)]
        public virtual string Range
        {
            get => _range;
            set => _setRange(value);
        }

        [MonAspectSettings(RelatedProperties = new[] {nameof(Range)})]
        private string _range { get; set; } = LOCALHOST_IPV4_RANGE;

        private void _setRange(string value)
        {
            if (Equals(Range, value))
            {
                return;
            }

            AddressRange = IPAddressRange.Parse(value);
            _range = value;
        }
    }
}
