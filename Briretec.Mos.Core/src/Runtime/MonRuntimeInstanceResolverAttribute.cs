/*
 * Assembly-level attribute that names an instance resolver type for the runtime.
 */
using System;

namespace Briretec.Mos.Core.Runtime
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class MonRuntimeInstanceResolverAttribute : Attribute
    {
        public Type InstanceResolverType { get; set; }
    }
}
