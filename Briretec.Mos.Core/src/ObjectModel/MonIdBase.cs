/*
 * Abstract base for object identifiers. It fixes the rules for equality, hashing and ordering, and
 * leaves the value comparison itself to subclasses through EqualsCore, GetHashCodeCore and
 * CompareToCore. Ids of different runtime types are never equal; they are ordered by type name
 * before any values are compared. The == and != operators route through Equals, so null handling
 * is the same for the operators and for Equals.
 */
using System;
using Briretec.Mos.Core.Annotations;

namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    ///     Базовый класс идентификатора объекта
    /// </summary>
    public abstract class MonIdBase : IEquatable<MonIdBase>, IComparable<MonIdBase>
    {
        #region Окружение
        /***********************************************/

        protected MonIdBase() { }

        protected abstract bool EqualsCore(MonIdBase other);
        protected abstract int GetHashCodeCore();
        /// <summary>
        /// CompareTo only calls this with a non-null other of the same runtime type, so
        /// implementations may cast other without checks.
        /// </summary>
        protected abstract int CompareToCore([NotNull] MonIdBase other);

        public bool Equals(MonIdBase other)
        {
            if(other == null)
            {
                return false;
            }

            // This is an exact runtime type check, so EqualsCore can safely cast other to its own
            // type. Ids of two different subclasses never compare equal, even if their values
            // match.
            if(GetType() != other.GetType())
            {
                return false;
            }
            
            return EqualsCore(other);
        }

        public override bool Equals(object obj)
        {
            if(!(obj is MonIdBase otherId))
            {
                return false;
            }

            return Equals(otherId);
        }

        public override int GetHashCode()
        {
            return GetHashCodeCore();
        }

        public static bool operator ==(MonIdBase a, MonIdBase b)
        {
            // When either side is null, static object.Equals returns true only if both are null,
            // which avoids calling a method on a null reference.
            if(ReferenceEquals(null, a) || ReferenceEquals(null, b))
            {
                return Equals(a, b);
            }

            return a.Equals(b);
        }

        public static bool operator !=(MonIdBase a, MonIdBase b)
        {
            if(ReferenceEquals(null, a) || ReferenceEquals(null, b))
            {
                return !Equals(a, b);
            }

            return !a.Equals(b);
        }

        public int CompareTo(MonIdBase other)
        {
            if(ReferenceEquals(this, other))
            {
                return 0;
            }

            if(ReferenceEquals(null, other))
            {
                // A null id sorts before any non-null id.
                return 1;
            }

            if(GetType() != other.GetType())
            {
                // Ids of different types are ordered by an ordinal comparison of their simple type
                // names. CompareToCore only decides the order within a single type.
                return string.Compare(GetType().Name, other.GetType().Name, StringComparison.Ordinal);
            }

            return CompareToCore(other);
        }

        /***********************************************/
        #endregion

        #region Открытые свойства
        /***********************************************/

        [Newtonsoft.Json.JsonIgnoreAttribute]
        public abstract bool CanBeChanged { get; }

        /***********************************************/
        #endregion
    }
}
