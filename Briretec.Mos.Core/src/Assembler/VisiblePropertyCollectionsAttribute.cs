using System;
using Briretec.Mos.Core.ObjectModel.ComponentModel;

namespace Briretec.Mos.Core.Assembler
{
    /// <summary>
    /// Names the collection properties of the owner in which objects of the marked contract are
    /// shown.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class VisiblePropertyCollectionsAttribute : Attribute
    {
        public VisiblePropertyCollectionsAttribute(VisiblePropertyCollectionOptions options, params string[] propertyNames)
        {
            Options = options;
            PropertyNames = propertyNames ?? Array.Empty<string>();
        }

        public VisiblePropertyCollectionOptions Options { get; }

        public string[] PropertyNames { get; }
    }
}
