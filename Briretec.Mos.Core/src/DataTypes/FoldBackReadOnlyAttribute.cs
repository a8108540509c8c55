using System;

namespace Briretec.Mos.Core.DataTypes
{
    /// <summary>
    /// Names the method (for example Clone) whose result keeps the members of the given types as
    /// read-only parts folded back from the original.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
    public sealed class FoldBackReadOnlyAttribute : Attribute
    {
        public FoldBackReadOnlyAttribute(string methodName, params Type[] readOnlyTypes)
        {
            MethodName = methodName;
            ReadOnlyTypes = readOnlyTypes ?? Array.Empty<Type>();
        }

        public string MethodName { get; }

        public Type[] ReadOnlyTypes { get; }
    }
}
