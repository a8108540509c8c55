using System;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.Runtime.Influx.Driver.LP
{
    
    /// <summary>
    /// Holds a raw value and timestamp
    /// </summary>
    public sealed class MonInfluxLpSample: MonInfluxLpPoint
    {
        
        public const string INTEGER_POSTFIX = "i";
        
        /// <summary>
        /// Field name for value
        /// </summary>
        public const string VALUE_FIELD_NAME = "v";

        /// <summary>
        /// Field name for sample state
        /// we use int here since LP spec does not support 1 byte integer type
        /// </summary>
        public const string STATE_FIELD_NAME = "s";

        /// <summary>
        ///  field-key-value1, INT_FIELD_KEY=0i UTC
        /// </summary>
        public const string LINE_FORMAT = "v={0},s={1}i {2}";

        /// <summary>
        ///  field-key-value1, INT_FIELD_KEY=0i UTC
        /// </summary>
        public const string INVALID_VALUE_LINE_FORMAT = "s={0}i {1}";

        /// <summary>
        /// The reading is always wrapped as a double, so the value field is written in decimal
        /// form, never with the integer suffix.
        /// </summary>
        public MonInfluxLpSample(
            DateTime utcTime, 
            double value, 
            int state
            ): base(utcTime, new MonInfluxLpDouble(value))
        {
            State = state;
        }
        

        public int State { get; private set; }

        /// <summary>
        /// Yields "v=1.5,s=0i 1577836800000", or "s=0i 1577836800000" when the value cannot be
        /// written, so the state is kept even for NaN or infinity.
        /// </summary>
        public override string AsString()
        {
            var stateString = JsonConvert.SerializeObject(State);
            var epochString = GetEpochAsString();
            return Value.TryGetLpString(out var valueString)
                ? string.Format(LINE_FORMAT, valueString, stateString, epochString)
                : string.Format(INVALID_VALUE_LINE_FORMAT, stateString, epochString);
            
        }
    }
}
