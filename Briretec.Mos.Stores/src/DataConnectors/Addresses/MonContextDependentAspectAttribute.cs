using System;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// Marks a class whose instances work only inside the context they were created in.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class MonContextDependentAspectAttribute : Attribute
    {
    }
}
