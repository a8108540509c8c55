using System;

namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// Marks a member of the object model of its class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public sealed class MonModelMemberAttribute : Attribute
    {
    }
}
