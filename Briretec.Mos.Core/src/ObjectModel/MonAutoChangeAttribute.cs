using System;

namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// Marks a class of tracked objects whose settings raise PropertyChanged themselves when their
    /// value changes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class MonAutoChangeAttribute : Attribute
    {
    }
}
