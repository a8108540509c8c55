/*
 * Wraps a single object stamp as an identifier. Equality, hashing, ordering and text all defer to
 * that stamp, and CanBeChanged is always false. Instances come from a tracking object's stamp
 * through CreateFrom, from a stamp when JSON is read, or from the shared Fiction value.
 */
using System;
using Newtonsoft.Json;
using Briretec.Common.Infrastructure.Errors;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.ObjectModel
{
    public sealed class MonStampId : MonIdBase
    {
        public static readonly MonStampId Fiction = new MonStampId(MonObjectStamp.Fiction);
        
        /// <summary>
        /// Stamp starts as the Fiction stamp, never null.
        /// </summary>
        private MonStampId()
        {
            Stamp = MonObjectStamp.Fiction;
        }

        private MonStampId([NotNull] IMonTrackingObject obj)
        {
            if (obj == null)
                throw new ArgumentNullException(nameof(obj));
            Stamp = obj.Stamp;
        }

        [JsonConstructor]
        private MonStampId([NotNull] MonObjectStamp stamp)
        {
            if (stamp == null)
                throw new ArgumentNullException(nameof(stamp));
            Stamp = stamp;
        }

        #region Overrides of MonIdBase

        protected override bool EqualsCore(MonIdBase other)
        {
            // An ID of any other kind is unequal rather than an error.
            if (!(other is MonStampId castOther))
                return false;
            return Stamp.Equals(castOther.Stamp);
        }

        protected override int GetHashCodeCore() => Stamp.GetHashCode();

        public override string ToString() => Stamp.ToString();

        public override bool CanBeChanged => false;

        protected override int CompareToCore(MonIdBase other)
        {
            // Unlike EqualsCore, this cast throws InvalidCastException when other is not a
            // MonStampId.
            var castOther = (MonStampId)other;
            return Stamp.CompareTo(castOther.Stamp);
        }

        #endregion

        public static MonStampId CreateFrom(IMonTrackingObject obj) => new MonStampId(obj);

        public MonObjectStamp Stamp { get; private set; }
    }
}
