using System;

namespace Briretec.Mos.Devices.Snmp
{
    /// <summary>
    /// The name of the element that stands for the marked setting in the XML form of the configuration.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public sealed class XmlPropertyTagAttribute : Attribute
    {
        public XmlPropertyTagAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
