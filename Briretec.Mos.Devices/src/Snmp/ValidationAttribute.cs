using System;

namespace Briretec.Mos.Devices.Snmp
{
    /// <summary>
    /// Rules a contract setting of an SNMP device must keep; UseNotEmpty asks for a text that is
    /// not empty.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class ValidationAttribute : Attribute
    {
        public bool UseNotEmpty { get; set; }
    }
}
