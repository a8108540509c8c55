using System;

namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// Marks a class whose object model members are chosen by MonModelMember attributes; SerializationMode
    /// tells which of them are stored.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class MonCustomClassModelMemberAttribute : Attribute
    {
        public MonModelMemberSerialization SerializationMode { get; set; }
    }
}
