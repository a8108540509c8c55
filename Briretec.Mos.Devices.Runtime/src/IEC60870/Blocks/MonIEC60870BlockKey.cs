/*
 * Value key that pairs an information object address with an ASDU type. Equality, hashing and both
 * operators rest only on these two fields, so separately built keys with the same numbers match
 * and hash alike.
 */
using System;
using Briretec.Common.Utils;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Blocks
{
    public sealed class MonIEC60870BlockKey : IEquatable<MonIEC60870BlockKey>
    {
        private readonly uint _ioa;
        private readonly int _asduType;

        public MonIEC60870BlockKey(uint ioa, int asduType)
        {
            _ioa = ioa;
            _asduType = asduType;
        }

        public bool Equals(MonIEC60870BlockKey other)
        {
            if (other == null)
                return false;

            if (GetType() != other.GetType())
                return false;

            return _ioa == other._ioa &&
                   _asduType == other._asduType;
        }

        public override bool Equals(object obj)
        {
            var other = obj as MonIEC60870BlockKey;

            if (other == null)
                return false;

            return Equals(other);
        }

        public override int GetHashCode()
        {
            // Hashes the same two fields that Equals compares, so equal keys give equal hash codes
            // in dictionaries and sets.
            return BriretecUtils.GetCustomHashCode(new object[] {
                _ioa,
                _asduType });
        }

        public static bool operator ==(MonIEC60870BlockKey a, MonIEC60870BlockKey b)
        {
            // Casting to object avoids calling this operator again; when a side is null,
            // object.Equals returns true only if both are null.
            if (((object)a == null) || ((object)b == null))
                return Equals(a, b);
            return a.Equals(b);
        }

        public static bool operator !=(MonIEC60870BlockKey a, MonIEC60870BlockKey b)
        {
            if (((object)a == null) || ((object)b == null))
                return !Equals(a, b);
            return !a.Equals(b);
        }
    }
}
