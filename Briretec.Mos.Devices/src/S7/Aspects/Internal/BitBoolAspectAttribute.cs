using System;

namespace Briretec.Mos.Devices.S7.Aspects.Internal
{
    /// <summary>
    /// Marks the field that holds the bit index of an S7 address, which counts only where the
    /// address holds a single bit (BOOL).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class BitBoolAspectAttribute : Attribute
    {
    }
}
