// Plain in-process stand-in for the OPC UA stack: a variable node holding a value with its status and
// timestamp. OnReadValue/OnWriteValue let the application serve and take the value.
using System;

namespace Opc.Ua
{
    public abstract class BaseVariableState : BaseInstanceState
    {
        private object _value;
        private StatusCode _statusCode;
        private DateTime _timestamp;
        private NodeId _dataType;
        private int _valueRank = ValueRanks.Scalar;
        private uint[] _arrayDimensions;
        private byte _accessLevel = AccessLevels.CurrentRead;
        private byte _userAccessLevel = AccessLevels.CurrentRead;
        private double _minimumSamplingInterval;
        private bool _historizing;

        protected BaseVariableState(NodeState parent) : base(NodeClass.Variable, parent)
        {
        }

        public object Value
        {
            get => _value;
            set
            {
                _value = value;
                ChangeMasks |= NodeStateChangeMasks.Value;
            }
        }

        public StatusCode StatusCode
        {
            get => _statusCode;
            set
            {
                _statusCode = value;
                ChangeMasks |= NodeStateChangeMasks.Value;
            }
        }

        public DateTime Timestamp
        {
            get => _timestamp;
            set
            {
                _timestamp = value;
                ChangeMasks |= NodeStateChangeMasks.Value;
            }
        }

        public NodeId DataType
        {
            get => _dataType;
            set
            {
                _dataType = value;
                ChangeMasks |= NodeStateChangeMasks.NonValue;
            }
        }

        public int ValueRank
        {
            get => _valueRank;
            set
            {
                _valueRank = value;
                ChangeMasks |= NodeStateChangeMasks.NonValue;
            }
        }

        public uint[] ArrayDimensions
        {
            get => _arrayDimensions;
            set
            {
                _arrayDimensions = value;
                ChangeMasks |= NodeStateChangeMasks.NonValue;
            }
        }

        public byte AccessLevel
        {
            get => _accessLevel;
            set
            {
                _accessLevel = value;
                ChangeMasks |= NodeStateChangeMasks.NonValue;
            }
        }

        public byte UserAccessLevel
        {
            get => _userAccessLevel;
            set
            {
                _userAccessLevel = value;
                ChangeMasks |= NodeStateChangeMasks.NonValue;
            }
        }

        public double MinimumSamplingInterval
        {
            get => _minimumSamplingInterval;
            set
            {
                _minimumSamplingInterval = value;
                ChangeMasks |= NodeStateChangeMasks.NonValue;
            }
        }

        public bool Historizing
        {
            get => _historizing;
            set
            {
                _historizing = value;
                ChangeMasks |= NodeStateChangeMasks.NonValue;
            }
        }

        /// <summary>Called to read the value; it gets the stored value, status and timestamp to change.</summary>
        public NodeValueEventHandler OnReadValue { get; set; }

        /// <summary>Called to write the value; the value, status and timestamp it leaves are stored.</summary>
        public NodeValueEventHandler OnWriteValue { get; set; }

        protected override ServiceResult ReadNonValueAttribute(ISystemContext context, uint attributeId, ref object value)
        {
            switch (attributeId)
            {
                case Attributes.DataType: value = DataType; return ServiceResult.Good;
                case Attributes.ValueRank: value = ValueRank; return ServiceResult.Good;
                case Attributes.ArrayDimensions: value = ArrayDimensions; return ServiceResult.Good;
                case Attributes.AccessLevel: value = AccessLevel; return ServiceResult.Good;
                case Attributes.UserAccessLevel: value = UserAccessLevel; return ServiceResult.Good;
                case Attributes.MinimumSamplingInterval: value = MinimumSamplingInterval; return ServiceResult.Good;
                case Attributes.Historizing: value = Historizing; return ServiceResult.Good;
                default: return base.ReadNonValueAttribute(context, attributeId, ref value);
            }
        }

        protected override ServiceResult ReadValueAttribute(ISystemContext context, NumericRange indexRange,
            QualifiedName dataEncoding, ref object value, ref StatusCode statusCode, ref DateTime timestamp)
        {
            if ((AccessLevel & AccessLevels.CurrentRead) == 0)
            {
                return StatusCodes.BadNotReadable;
            }

            if (!QualifiedName.IsNull(dataEncoding))
            {
                return StatusCodes.BadDataEncodingUnsupported;
            }

            value = _value;
            statusCode = _statusCode;
            timestamp = _timestamp;

            if (OnReadValue != null)
            {
                var result = OnReadValue(context, this, indexRange, dataEncoding, ref value, ref statusCode, ref timestamp);

                if (ServiceResult.IsBad(result))
                {
                    return result;
                }

                return ServiceResult.Good;
            }

            var rangeResult = indexRange.ApplyRange(ref value);

            return StatusCode.IsBad(rangeResult) ? new ServiceResult(rangeResult) : ServiceResult.Good;
        }

        protected override ServiceResult WriteValueAttribute(ISystemContext context, NumericRange indexRange, DataValue value)
        {
            if ((AccessLevel & AccessLevels.CurrentWrite) == 0)
            {
                return StatusCodes.BadNotWritable;
            }

            if ((UserAccessLevel & AccessLevels.CurrentWrite) == 0)
            {
                return StatusCodes.BadUserAccessDenied;
            }

            if (!indexRange.IsNull)
            {
                return StatusCodes.BadIndexRangeInvalid;
            }

            var newValue = value.Value;
            var statusCode = value.StatusCode;
            var timestamp = value.SourceTimestamp == DateTime.MinValue ? DateTime.UtcNow : value.SourceTimestamp;

            if (OnWriteValue != null)
            {
                var result = OnWriteValue(context, this, indexRange, null, ref newValue, ref statusCode, ref timestamp);

                if (ServiceResult.IsBad(result))
                {
                    return result;
                }
            }

            Value = newValue;
            StatusCode = statusCode;
            Timestamp = timestamp;

            return ServiceResult.Good;
        }

        public override void SetStatusCode(ISystemContext context, StatusCode statusCode, DateTime timestamp)
        {
            StatusCode = statusCode;

            if (timestamp != DateTime.MinValue)
            {
                Timestamp = timestamp;
            }

            base.SetStatusCode(context, statusCode, timestamp);
        }
    }
}
