using Briretec.Mos.Stores.Influx.DataAddresses;

namespace Briretec.Mos.Stores.Runtime.Influx.Driver.LP
{
    /// <summary>
    /// A tag of a line-protocol point: key and value, escaped for the line protocol. A tag without
    /// a value is left out of the line.
    /// </summary>
    public abstract class MonInfluxLpTag
    {
        protected MonInfluxLpTag(string key, string value)
        {
            RawKey = key;
            RawValue = value;
            EscapedKey = MonInfluxUtils.EscapeChars(key, true, true, false, true, false, false);
            EscapedValue = MonInfluxUtils.EscapeChars(value, true, true, false, true, false, false);
        }

        public string RawKey { get; }

        public string RawValue { get; }

        public string EscapedKey { get; }

        public string EscapedValue { get; }

        /// <summary>
        /// The line protocol has no empty tag values.
        /// </summary>
        public bool IsValid => !string.IsNullOrEmpty(RawKey) && !string.IsNullOrEmpty(RawValue);

        public string AsString()
        {
            return EscapedKey + "=" + EscapedValue;
        }

        /// <summary>
        /// The tag as the key-value pair that selects its series in a query.
        /// </summary>
        public MonInfluxTagPair ToPair()
        {
            return new MonInfluxTagPair(RawKey, RawValue ?? string.Empty);
        }
    }
}
