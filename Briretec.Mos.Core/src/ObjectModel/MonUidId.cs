using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// UniqueId
    /// </summary>
    public sealed class MonUidId : MonIdBase
    {
        /// <summary>The uid tail at the end of a base64 UID</summary>
        public const string UID_BASE64_TAIL = "==";

        #region Public Constructors and destructors

        /// <summary>Creates / Restores a UniqueId from a unique guid</summary>
        /// <param name="uid">The unique guid</param>
        [Newtonsoft.Json.JsonConstructor]
        public MonUidId(Guid uid)
        {
            Uid = uid;
        }

        /// <summary>Initializes a new instance of the <see cref="MonUidId" /> class.</summary>
        /// <param name="base64">The base64.</param>
        /// <exception cref="ArgumentNullException">base64</exception>
        public MonUidId([NotNull] string base64)
        {
            if (base64 == null) throw new ArgumentNullException(nameof(base64));

            Uid = FromBase64(base64);
        }



        #endregion

        #region Class Methods

        /// <summary>Determines whether the specified <see cref="System.Object" />, is equal to this instance.</summary>
        /// <param name="other">The other object.</param>
        /// <returns><c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.</returns>
        protected override bool EqualsCore(MonIdBase other)
        {
            var rhs = other as MonUidId;

            // Ids of other MonIdBase types are never equal to a MonUidId, even when their values
            // match.
            if (rhs == null) return false;

            return Uid == rhs.Uid;
        }

        /// <summary>When overridden generates a hash code, to avoid the problems with boxing on calling the GetHashCode of a value type.</summary>
        /// <returns>A hash code for the current <see cref="T:System.Object" />.</returns>
        protected override int GetHashCodeCore() => Uid.GetHashCode();



        #endregion

        #region Properties
        /// <summary>Gets the unique guid.</summary>
        /// <value>The unique guid.</value>
        [Newtonsoft.Json.JsonConverter(typeof(MonGuidToBase64JsonConverter))]
        public Guid Uid { get; private set; }

        /// <summary>Gets a value indicating whether this instance can be changed.</summary>
        /// <value><c>true</c> if this instance can be changed; otherwise, <c>false</c>.</value>
        public override bool CanBeChanged => false;

        #endregion

        #region Interface functions

        /// <summary>Returns a value that indicates the relative order of the objects being compared. The return value has these meanings: Value Less than zero This instance is less than <paramref name="other" />. Zero This instance is equal to <paramref name="other" />. Greater than zero This instance is greater than <paramref name="other" />.</summary>
        /// <param name="other">An object to compare with this instance.</param>
        /// <returns>A value that indicates the relative order of the objects being compared.</returns>
        protected override int CompareToCore(MonIdBase other)
        {
            // The cast throws InvalidCastException when other is a different MonIdBase type, so
            // only MonUidId instances are comparable, unlike EqualsCore, which returns false in
            // that case.
            var t = (MonUidId)other;

            return Uid.CompareTo(t.Uid);
        }
        #endregion

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            // Uses the Guid text form, not the 22-character base64 form from ToBase64, so the two
            // representations of the same id differ.
            return Uid.ToString();
        }

        /// <summary>Returns a Base64 representation of the uid.</summary>
        /// <returns>System.String.</returns>
        public string ToBase64()
        {
            // A Guid is 16 bytes, which always encodes to 24 base64 characters ending in "==". For
            // example, 16 bytes form 5 full 3-byte groups plus 1 leftover byte, and that leftover
            // byte yields the two padding characters.
            var encoded = Convert.ToBase64String(Uid.ToByteArray());

            // Dropping the constant padding leaves a 22-character id, and FromBase64 adds the
            // padding back before decoding.
            return encoded.Substring(0, encoded.Length - UID_BASE64_TAIL.Length);
        }

        /// <summary>Froms the base64.</summary>
        /// <param name="value">The value.</param>
        /// <returns>Guid.</returns>
        static Guid FromBase64(string value)
        {
            // The input is expected without padding; a string that already ends in "==" or has the
            // wrong length makes FromBase64String throw a FormatException. A decoded length other
            // than 16 bytes makes the Guid constructor throw an ArgumentException.
            byte[] guidAndTail = Convert.FromBase64String(value + UID_BASE64_TAIL);

            return new Guid(guidAndTail);
        }

        /// <summary>Creates a new UID.</summary>
        /// <returns>MonUidId.</returns>
        public static MonUidId CreateNew()
        {
            return new MonUidId(Guid.NewGuid());
        }
    }
}
