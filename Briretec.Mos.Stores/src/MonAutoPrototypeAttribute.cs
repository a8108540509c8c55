using System;

namespace Briretec.Mos.Stores
{
    /// <summary>
    /// Marks a prototype class whose properties are copied from and written back to the object it
    /// stands for; the copying is written out in its constructor and Fill.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class MonAutoPrototypeAttribute : Attribute
    {
    }
}
