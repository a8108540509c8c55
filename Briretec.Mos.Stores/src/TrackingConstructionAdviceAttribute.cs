using System;

namespace Briretec.Mos.Stores
{
    /// <summary>
    /// Marks a tracked class whose public constructors are called by its prototype, so the check
    /// that tracked classes have no public constructors does not apply to it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class TrackingConstructionAdviceAttribute : Attribute
    {
    }
}
