/*
 * Resume marker for a history read: a UTC time and the stage to continue from, with value equality
 * and a fixed 9-byte encoding. ToBytes and FromBytes round-trip, and because ToBinary keeps the
 * UTC kind, a decoded point passes the constructor's UTC check.
 */
using System;
using System.Buffers.Binary;

namespace Briretec.Mos.Core.Runtime.History
{
    public class MonHistoryContinuePoint
    {
        public MonHistoryContinuePoint(DateTime nextTime, MonReadHistoryStage nextStage)
        {
            // Rejecting Local and Unspecified kinds keeps every NextTime comparable with the
            // others and keeps the encoded form in UTC.
            if (nextTime.Kind != DateTimeKind.Utc)
            {
                throw new ArgumentException("Need specify time in UTC", nameof(nextTime));
            }
            
            NextTime = nextTime;
            NextStage = nextStage;
        }

        public bool FirstChance => NextStage == MonReadHistoryStage.Left;
        
        public MonReadHistoryStage NextStage { get; }
        public DateTime NextTime { get; }
        
        public bool Equals(MonHistoryContinuePoint other)
        {
            if ((object)other == null)
            {
                return false;
            }

            // The exact runtime type must match, so a subclass instance never equals a base
            // instance even when time and stage agree.
            if (GetType() != other.GetType())
            {
                return false;
            }

            return EqualsCore(other);
        }

        public override bool Equals(object obj)
        {
            // The is test admits subclasses here; the typed Equals then applies the exact-type
            // check.
            if (!(obj is MonHistoryContinuePoint other))
            {
                return false;
            }

            return Equals(other);
        }
        
        public override int GetHashCode()
        {
            return GetHashCodeCore();
        }
        
        public static bool operator ==(MonHistoryContinuePoint a, MonHistoryContinuePoint b)
        {
            if (!(a is null) && !(b is null))
            {
                return a.Equals(b);
            }

            // Reached when at least one side is null: object.Equals returns true only if both are
            // null.
            return object.Equals(a, b);
        }
        
        public static bool operator !=(MonHistoryContinuePoint a, MonHistoryContinuePoint b)
        {
            if (!(a is null) && !(b is null))
            {
                return !a.Equals(b);
            }

            return !object.Equals(a, b);
        }
        
        protected virtual bool EqualsCore(MonHistoryContinuePoint other)
        {
            if ((object)other == null)
            {
                return false;
            }
            
            return NextTime == other.NextTime &&
                   NextStage == other.NextStage;
        }
        
        protected virtual int GetHashCodeCore()
        {
            // The stage is hashed as its byte value, the same single byte that ToBytes stores.
            return HashCode.Combine(NextTime, (byte)NextStage);
        }
        
        public byte[] ToBytes()
        {
            // Layout: bytes 0 to 7 hold ToBinary big-endian and byte 8 holds the stage, so stage
            // values must fit in one byte.
            var bin = new byte[9];
            BinaryPrimitives.WriteInt64BigEndian(bin, NextTime.ToBinary());
            bin[8] = (byte)NextStage;
            return bin;
        }

        public static MonHistoryContinuePoint FromBytes(byte[] bytes)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException(nameof(bytes));
            }

            // Needs at least nine bytes: a shorter array throws from ReadInt64BigEndian or from
            // the bytes[8] index, and any bytes after index 8 are ignored.
            var time = DateTime.FromBinary(BinaryPrimitives.ReadInt64BigEndian(bytes));
            var stage = (MonReadHistoryStage)bytes[8];
            return new MonHistoryContinuePoint(time, stage);
        }
    }
}
