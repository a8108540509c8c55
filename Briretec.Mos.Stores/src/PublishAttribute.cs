using System;

namespace Briretec.Mos.Stores
{
    /// <summary>
    /// Marks a store class as published to clients, which list it among the store types they can
    /// create and edit.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class PublishAttribute : Attribute
    {
    }
}
