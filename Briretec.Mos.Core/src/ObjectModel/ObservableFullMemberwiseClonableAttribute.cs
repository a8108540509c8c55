using System;

namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// Marks a class of tracked objects whose copies take every member of the original.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class ObservableFullMemberwiseClonableAttribute : Attribute
    {
    }
}
