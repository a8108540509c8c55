using System;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.DataSources
{
    /// <summary>
    /// The status of a runtime value: a status code in the OPC UA layout (top two bits give the
    /// severity: 00 good, 01 uncertain, 10 bad), with its meaning as a <see cref="MonValueStatus"/>.
    /// Two statuses are equal when their codes are.
    /// </summary>
    public sealed class MonRuntimeValueStatus : IEquatable<MonRuntimeValueStatus>
    {
        private const uint SEVERITY_MASK = 0xC0000000;
        private const uint SEVERITY_UNCERTAIN = 0x40000000;
        private const uint SEVERITY_BAD = 0x80000000;

        public static readonly MonRuntimeValueStatus Okay = new MonRuntimeValueStatus(MonValueStatus.Good);

        [JsonConstructor]
        public MonRuntimeValueStatus(uint code)
        {
            Code = code;
        }

        public MonRuntimeValueStatus(int code)
            : this(unchecked((uint)code))
        {
        }

        public MonRuntimeValueStatus(MonValueStatus meaning)
            : this((int)meaning)
        {
        }

        /// <summary>
        /// The status code.
        /// </summary>
        [JsonProperty("code")]
        public uint Code { get; }

        /// <summary>
        /// The status code as a <see cref="MonValueStatus"/>.
        /// </summary>
        [JsonIgnore]
        public MonValueStatus Meaning => unchecked((MonValueStatus)(int)Code);

        public bool IsGood() => (Code & SEVERITY_MASK) == 0;

        public bool IsUncertain() => (Code & SEVERITY_MASK) == SEVERITY_UNCERTAIN;

        public bool IsBad() => (Code & SEVERITY_BAD) != 0;

        /// <summary>
        /// The status code in the OPC UA layout, which it already has.
        /// </summary>
        public uint ToOpcUaStatus() => Code;

        public static implicit operator MonRuntimeValueStatus(MonValueStatus meaning)
        {
            return new MonRuntimeValueStatus(meaning);
        }

        public static explicit operator MonValueStatus(MonRuntimeValueStatus status)
        {
            if (status == null)
                throw new ArgumentNullException(nameof(status));

            return status.Meaning;
        }

        /// <summary>
        /// The status code as a signed number, as scripts see it.
        /// </summary>
        public static explicit operator int(MonRuntimeValueStatus status)
        {
            if (status == null)
                throw new ArgumentNullException(nameof(status));

            return unchecked((int)status.Code);
        }

        public bool Equals(MonRuntimeValueStatus other)
        {
            return !ReferenceEquals(other, null) && Code == other.Code;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as MonRuntimeValueStatus);
        }

        public override int GetHashCode()
        {
            return Code.GetHashCode();
        }

        public static bool operator ==(MonRuntimeValueStatus left, MonRuntimeValueStatus right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(MonRuntimeValueStatus left, MonRuntimeValueStatus right)
        {
            return !(left == right);
        }

        public override string ToString()
        {
            return Enum.IsDefined(typeof(MonValueStatus), Meaning) ? Meaning.ToString() : "0x" + Code.ToString("X8");
        }
    }
}
