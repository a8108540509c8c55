using System;

namespace Briretec.Mos.Devices.Common
{
    /// <summary>
    /// Marks an address prototype whose public settings make up its stored form.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class MonDataContractAttribute : Attribute
    {
    }
}
