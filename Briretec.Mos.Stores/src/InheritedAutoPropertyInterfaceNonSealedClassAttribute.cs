using System;

namespace Briretec.Mos.Stores
{
    /// <summary>
    /// Marks a prototype class whose properties are written out as plain properties over fields,
    /// generated from the interfaces it implements.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class InheritedAutoPropertyInterfaceNonSealedClassAttribute : Attribute
    {
        public InheritedAutoPropertyInterfaceNonSealedClassAttribute(bool inherited)
        {
            Inherited = inherited;
        }

        /// <summary>
        /// Whether the properties of the base interfaces were generated as well.
        /// </summary>
        public bool Inherited { get; }
    }
}
