/*
 * Attribute that carries one sub-category name, stored exactly as passed.
 */
using System;

namespace Briretec.Mos.Core.Metadata
{
    public sealed class MonSubCategoryAttribute : Attribute
    {
        public MonSubCategoryAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
