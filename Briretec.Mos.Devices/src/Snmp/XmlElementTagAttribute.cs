using System;

namespace Briretec.Mos.Devices.Snmp
{
    /// <summary>
    /// The name of the element that stands for the marked class in the XML form of the configuration.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class XmlElementTagAttribute : Attribute
    {
        public XmlElementTagAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
