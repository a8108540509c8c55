using System;

namespace Briretec.Mos.Stores
{
    /// <summary>
    /// Names the object type that a prototype class builds, so the pair can be found from either
    /// side.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class MonKnownAttribute : Attribute
    {
        public MonKnownAttribute(Type knownType)
        {
            KnownType = knownType ?? throw new ArgumentNullException(nameof(knownType));
        }

        /// <summary>
        /// The object type that the marked prototype builds.
        /// </summary>
        public Type KnownType { get; }
    }
}
