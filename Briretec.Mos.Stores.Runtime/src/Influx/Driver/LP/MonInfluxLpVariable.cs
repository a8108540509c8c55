/*
 * Holds one named field value with its time and renders it as key=value followed by the epoch,
 * with the field key escaped once at construction.
 */
using System;

namespace Briretec.Mos.Stores.Runtime.Influx.Driver.LP
{

    public sealed class MonInfluxLpVariable : MonInfluxLpPoint
    {
        public const string LINE_FORMAT = "{0}={1} {2}";

        public const string INVALID_VALUE_LINE_FORMAT = " {0}";



        private readonly string _escapedFieldKey;

        public MonInfluxLpVariable(DateTime utcTime, string fieldKey, IMonInfluxLpValue value) : base(utcTime, value)
        {
            _escapedFieldKey = MonInfluxUtils.EscapeChars(
                fieldKey,
                true,
                true,
                false,
                true,
                false,
                false);
        }

        public override string AsString()
        {
            var epochString = GetEpochAsString();

            // When the value cannot be rendered, the output is only a space followed by the epoch,
            // with no field at all.
            return Value.TryGetLpString(out var valueString)
                ? String.Format(LINE_FORMAT, _escapedFieldKey, valueString, epochString)
                : String.Format(INVALID_VALUE_LINE_FORMAT, epochString);
        }
    }
}
