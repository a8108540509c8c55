// Plain in-process stand-in for the OPC UA stack: a value with its status and timestamps.
using System;

namespace Opc.Ua
{
    public class DataValue
    {
        public DataValue()
        {
        }

        public DataValue(Variant value) : this(value, StatusCodes.Good)
        {
        }

        public DataValue(Variant value, StatusCode statusCode)
        {
            WrappedValue = value;
            StatusCode = statusCode;
        }

        public DataValue(Variant value, StatusCode statusCode, DateTime sourceTimestamp) : this(value, statusCode)
        {
            SourceTimestamp = sourceTimestamp;
        }

        public DataValue(Variant value, StatusCode statusCode, DateTime sourceTimestamp, DateTime serverTimestamp)
            : this(value, statusCode, sourceTimestamp)
        {
            ServerTimestamp = serverTimestamp;
        }

        public Variant WrappedValue { get; set; }

        public object Value
        {
            get => WrappedValue.Value;
            set => WrappedValue = new Variant(value);
        }

        public StatusCode StatusCode { get; set; }

        public DateTime SourceTimestamp { get; set; }

        public DateTime ServerTimestamp { get; set; }

        internal DataValue Copy() => (DataValue)MemberwiseClone();

        public override string ToString() => string.Format("{0} [{1}] {2:o}", WrappedValue, StatusCode, SourceTimestamp);
    }
}
