using System;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// Aspect settings of a whole class: the prototype types that stand for it and the properties
    /// that change with it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class MonObjectAspectSettingsAttribute : Attribute
    {
        public Type[] PrototypeTypes { get; set; }

        public string[] RelatedProperties { get; set; }
    }
}
