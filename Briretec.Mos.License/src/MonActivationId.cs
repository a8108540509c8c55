using System;
using System.Globalization;

namespace Briretec.Mos.License
{
    /// <summary>
    ///   A class representing the id of an Briretec product activation.
    /// </summary>
    public sealed class MonActivationId : IEquatable<MonActivationId>
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="MonActivationId"/> class.
        /// </summary>
        /// <param name="id">
        ///   Id of the product activation.
        /// </param>
        public MonActivationId(string id)
        {
            // Null, empty and whitespace-only ids fail here with the same parse-error message used
            // when the GUID itself is malformed.
            if (String.IsNullOrWhiteSpace(id))
            {
                throw new ArgumentException(Properties.Resources.Error_MonProductActivationId_UnableToParseActivationId, "id");
            }

            // Lowercase letters are rejected rather than upper-cased, so callers must already
            // supply the uppercase form; "a1b2..." fails even though it is a valid GUID.
            foreach (var c in id)
            {
                if (Char.IsLower(c))
                {
                    throw new ArgumentException(Properties.Resources.Error_MonActivationId_IdMustBeSpecifiedInUppercase, "id");
                }
            }

            Guid guid;
            // Guid.TryParse also accepts braced, parenthesized and undashed forms, so any of these
            // in uppercase gets through.
            if (Guid.TryParse(id, out guid))
            {
                // Re-formatting to "D" makes every accepted form store the same text, e.g.
                // "{0A1B...}" becomes "0A1B...-..." with dashes and no braces, which lets equality
                // compare ordinally.
                Id = guid.ToString("D", CultureInfo.InvariantCulture).ToUpper();
            }
            else
            {
                throw new ArgumentException(Properties.Resources.Error_MonProductActivationId_UnableToParseActivationId, "id");
            }
        }

        /// <summary>
        ///   Gets the id of the product activation.
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        ///   Determines whether the current object is equal to another object of the same type.
        /// </summary>
        /// <returns>
        ///   true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
        /// </returns>
        /// <param name="other">
        ///   An object to compare with this object.
        /// </param>
        public bool Equals(MonActivationId other)
        {
            if ((object)other == null)
            {
                return false;
            }

            // The class is sealed, so this type check only matters if that ever changes.
            if (this.GetType() != other.GetType())
            {
                return false;
            }

            // Ordinal comparison is enough because Id is always the canonical uppercase "D"
            // string.
            return String.Equals(this.Id, other.Id, StringComparison.Ordinal);
        }

        /// <summary>
        ///   Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <returns>
        ///   true if the specified object is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="obj">
        ///   The object to compare with the current object.
        /// </param>
        public override bool Equals(object obj)
        {
            var other = obj as MonActivationId;
            if ((object)other == null)
            {
                return false;
            }

            return this.Equals(other);
        }

        /// <summary>
        ///   Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        ///   A hash code for the current <see cref=" System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // Hashes the same canonical string that Equals compares, keeping equal ids in the same
            // bucket.
            return this.Id.GetHashCode();
        }

        /// <summary>
        ///   Determines whether the specified objects are equal.
        /// </summary>
        /// <returns>
        ///   true if the specified objects are equal; otherwise, false.
        /// </returns>
        /// <param name="a">
        ///   The first object.
        /// </param>
        /// <param name="b">
        ///   The second object.
        /// </param>
        public static bool operator ==(MonActivationId a, MonActivationId b)
        {
            // Casting to object avoids calling this operator recursively; Object.Equals gives true
            // only when both sides are null.
            if ((object)a == null || (object)b == null)
            {
                return Object.Equals(a, b);
            }

            return a.Equals(b);
        }

        /// <summary>
        ///   Determines whether the specified objects are NOT equal.
        /// </summary>
        /// <returns>
        ///   true if the specified objects are NOT equal; otherwise, false.
        /// </returns>
        /// <param name="a">
        ///   The first object.
        /// </param>
        /// <param name="b">
        ///   The second object.
        /// </param>
        public static bool operator !=(MonActivationId a, MonActivationId b)
        {
            if ((object)a == null || (object)b == null)
            {
                return !Object.Equals(a, b);
            }

            return !a.Equals(b);
        }
    }
}
