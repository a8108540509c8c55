/*
 * Declares an attribute, applicable only to properties, that stores a name given at construction.
 */
using System;

namespace Briretec.Mos.Server.Files
{
    [AttributeUsage(AttributeTargets.Property)]
    public class MonIniSectionAttribute : Attribute
    {
        public MonIniSectionAttribute(string name)
        {
            // The name is stored unchecked, so null or empty values are kept.
            Name = name;
        }

        public string Name { get; set; }
    }
}
