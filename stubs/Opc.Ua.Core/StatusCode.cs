// Plain in-process stand-in for the OPC UA stack: the 32-bit OPC UA status code.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Opc.Ua
{
    /// <summary>A 32-bit OPC UA status code: the two top bits give its severity.</summary>
    public struct StatusCode : IEquatable<StatusCode>
    {
        private const uint SeverityMask = 0xC0000000;
        private const uint SeverityUncertain = 0x40000000;
        private const uint SeverityBad = 0x80000000;

        private static readonly Dictionary<uint, string> s_names = LoadNames();

        public StatusCode(uint code)
        {
            Code = code;
        }

        public uint Code { get; set; }

        public static bool IsGood(StatusCode code) => (code.Code & SeverityMask) == 0;

        public static bool IsBad(StatusCode code) => (code.Code & SeverityBad) != 0;

        public static bool IsUncertain(StatusCode code) => (code.Code & SeverityMask) == SeverityUncertain;

        public static bool IsNotGood(StatusCode code) => !IsGood(code);

        public static bool IsNotBad(StatusCode code) => !IsBad(code);

        public static bool IsNotUncertain(StatusCode code) => !IsUncertain(code);

        public static implicit operator StatusCode(uint code) => new StatusCode(code);

        public static bool operator ==(StatusCode a, StatusCode b) => a.Code == b.Code;

        public static bool operator !=(StatusCode a, StatusCode b) => a.Code != b.Code;

        public static bool operator ==(StatusCode a, uint b) => a.Code == b;

        public static bool operator !=(StatusCode a, uint b) => a.Code != b;

        public static bool operator ==(uint a, StatusCode b) => a == b.Code;

        public static bool operator !=(uint a, StatusCode b) => a != b.Code;

        public bool Equals(StatusCode other) => Code == other.Code;

        public override bool Equals(object obj)
        {
            switch (obj)
            {
                case StatusCode s: return s.Code == Code;
                case uint u: return u == Code;
                default: return false;
            }
        }

        public override int GetHashCode() => Code.GetHashCode();

        /// <summary>The symbolic name of the code (its sub-code bits cleared), or its hex value.</summary>
        public override string ToString()
        {
            if (s_names.TryGetValue(Code & 0xFFFF0000, out var name))
            {
                return (Code & 0x0000FFFF) == 0 ? name : string.Format("{0} [0x{1:X8}]", name, Code);
            }

            return string.Format("0x{0:X8}", Code);
        }

        private static Dictionary<uint, string> LoadNames()
        {
            var names = new Dictionary<uint, string>();

            foreach (var field in typeof(StatusCodes).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (field.IsLiteral && field.FieldType == typeof(uint))
                {
                    names[(uint)field.GetRawConstantValue()] = field.Name;
                }
            }

            return names;
        }
    }
}
