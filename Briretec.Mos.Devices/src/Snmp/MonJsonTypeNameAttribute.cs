using System;

namespace Briretec.Mos.Devices.Snmp
{
    /// <summary>
    /// The type name that stands for the marked class in the JSON form of the configuration.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class MonJsonTypeNameAttribute : Attribute
    {
        public MonJsonTypeNameAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
