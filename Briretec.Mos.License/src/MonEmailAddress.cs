using System;
using System.Net.Mail;

namespace Briretec.Mos.License 
{
    /// <summary>
    ///   A class representing an email address.
    /// </summary>
    public class MonEmailAddress : IEquatable<MonEmailAddress>
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="Briretec.Mos.License.MonEmailAddress"/> class.
        /// </summary>
        /// <param name="address">
        ///   The email address as a string.
        /// </param>
        public MonEmailAddress(string address)
        {
            // MailAddress throws for null, empty or malformed input, so those failures surface as
            // its exceptions rather than the message below.
            var a = new MailAddress(address);
            if (a.Address != address)
            {
                throw new ArgumentException(Briretec.Mos.License.Properties.Resources.Error_MonEmailAddress_UnableToParseEmailAddress);
            }

            Address = address.ToLowerInvariant();
        }

        /// <summary>
        ///   Gets the email address.
        /// </summary>
        public string Address { get; private set; }

        /// <summary>
        ///   Determines whether the specified <see cref="Briretec.Mos.License.MonEmailAddress"/> is equal to the
        ///   current <see cref="Briretec.Mos.License.MonEmailAddress"/>.
        /// </summary>
        /// <param name="other">
        ///   The <see cref="Briretec.Mos.License.MonEmailAddress"/> to compare with the current instance.
        /// </param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="Briretec.Mos.License.MonEmailAddress"/> is equal to the current
        ///   instance; otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(MonEmailAddress other)
        {
            if ((object)other == null) 
            {
                return false;
            }

            if (this.GetType() != other.GetType())
            {
                return false;
            }

            // Ordinal comparison relies on Address already being lower-cased in the constructor.
            return String.Equals(this.Address, other.Address, StringComparison.Ordinal);
        }

        /// <summary>
        ///   Serves as a hash function for a <see cref="Briretec.Mos.License.MonEmailAddress"/> object.
        /// </summary>
        /// <returns>
        ///   A hash code for this instance that is suitable for use in hashing algorithms and data structures such
        ///   as a hash table.
        /// </returns>
        public override int GetHashCode()
        {
            // Consistent with Equals because both use the normalized Address.
            return this.Address.GetHashCode();   
        }

        /// <summary>
        ///   Determines whether the specified <see cref="System.Object"/> is equal to the
        ///   current <see cref="Briretec.Mos.License.MonEmailAddress"/>.
        /// </summary>
        /// <param name="obj">
        ///   The other item to compare with.
        /// </param>
        /// <returns>
        ///   <c>true</c> if the specified <c>obj</c> is equal to the current
        ///   <see cref="Briretec.Mos.License.MonEmailAddress"/>; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            var other = obj as MonEmailAddress;
            if ((object)other == null) 
            {
                return false;
            }

            return this.Equals(other);
        }

        /// <summary>
        ///   Determines whether the specified <see cref="MonEmailAddress"/>s are equal.
        /// </summary>
        /// <returns>
        ///   True if the specified objects are equal; otherwise, false.
        /// </returns>
        /// <param name="a">
        ///   The first <see cref="MonEmailAddress"/>.
        /// </param>
        /// <param name="b">
        ///   The second <see cref="MonEmailAddress"/>
        /// </param>
        public static bool operator ==(MonEmailAddress a, MonEmailAddress b)
        {
            // Object casts keep the operator from calling itself; two nulls compare equal, one
            // null does not.
            if ((object)a == null || (object)b == null)
            {
                return Object.Equals(a, b);
            }

            return a.Equals(b);
        }

        /// <summary>
        ///   Determines whether the specified <see cref="MonEmailAddress"/>s are not equal.
        /// </summary>
        /// <returns>
        ///   True if the specified objects are not equal; otherwise, false.
        /// </returns>
        /// <param name="a">
        ///   The first <see cref="MonEmailAddress"/>.
        /// </param>
        /// <param name="b">
        ///   The second <see cref="MonEmailAddress"/>
        /// </param>
        public static bool operator !=(MonEmailAddress a, MonEmailAddress b)
        {
            if ((object)a == null || (object)b == null)
            {
                return !Object.Equals(a, b);
            }

            return !a.Equals(b);
        }
    }
}
