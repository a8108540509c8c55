/*
 * Holds a named SQL parameter identified only by its raw name: equality, hashing and both
 * operators compare the name ordinally, so the mutable Value never affects matching.
 */
using System;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    public class MonScribanSqlParameter : IEquatable<MonScribanSqlParameter>
    {
        public MonScribanSqlParameter(string rawName)
        {
            // Whitespace-only names such as "  " are rejected as well as empty ones.
            if (string.IsNullOrWhiteSpace(rawName))
            {
                throw new ArgumentException("The name of parameter can't be empty");
            }
            RawName = rawName ?? throw new ArgumentNullException(nameof(rawName));
        }

        public bool Equals(MonScribanSqlParameter other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            // Ordinal comparison makes "Id" and "id" distinct parameters.
            return string.Equals(RawName, other.RawName, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type check keeps a derived instance from equalling a base one.
            if (obj.GetType() != GetType()) return false;
            return Equals((MonScribanSqlParameter)obj);
        }

        public override int GetHashCode()
        {
            return (RawName != null ? RawName.GetHashCode() : 0);
        }


        public static bool operator ==(MonScribanSqlParameter left, MonScribanSqlParameter right)
        {
            // object.Equals handles null on either side before calling the override, so two nulls
            // compare equal.
            return Equals(left, right);
        }

        public static bool operator !=(MonScribanSqlParameter left, MonScribanSqlParameter right)
        {
            return !Equals(left, right);
        }


        // --------------------
        // Instance Properties
        // --------------------
        #region Instance Properties

        public string RawName { get; }

        /// <summary>
        /// Settable after construction and ignored by equality and hashing.
        /// </summary>
        public object Value { get; set; }

        #endregion
    }
}
