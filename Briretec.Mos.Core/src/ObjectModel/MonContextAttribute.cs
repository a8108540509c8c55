using System;

namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// Names the prototype type that goes with the marked class of tracked objects.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class MonContextAttribute : Attribute
    {
        public MonContextAttribute(Type prototypeType)
        {
            PrototypeType = prototypeType ?? throw new ArgumentNullException(nameof(prototypeType));
        }

        public Type PrototypeType { get; }
    }
}
