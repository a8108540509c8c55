using System;
using System.Collections.Concurrent;
using System.Reflection;
using PostSharp.Aspects;

namespace Briretec.Mos.Core.Aspects
{
    /// <summary>
    /// Runs the <see cref="MonSetterValidationAspectAttribute"/> around a property setter, as the
    /// weaver did (nothing weaves it): a value the property's rules refuse throws
    /// MonValidationException and is not set.
    /// </summary>
    public static class MonSetterValidationInvoker
    {
        /// <summary>
        /// One aspect a setter, initialized once as the weaver did (null where it weaves none).
        /// </summary>
        private static readonly ConcurrentDictionary<MethodInfo, MonSetterValidationAspectAttribute> Aspects =
            new ConcurrentDictionary<MethodInfo, MonSetterValidationAspectAttribute>();

        public static void Set(object instance, MethodInfo setter, object value, Action body)
        {
            var aspect = Aspects.GetOrAdd(setter, CreateAspect);
            if (aspect == null)
            {
                body();
                return;
            }

            var args = new MethodExecutionArgs(instance, new Arguments(value)) { Method = setter };
            aspect.OnEntry(args);
            try
            {
                body();
            }
            finally
            {
                aspect.OnExit(args);
            }
        }

        private static MonSetterValidationAspectAttribute CreateAspect(MethodInfo setter)
        {
            var aspect = new MonSetterValidationAspectAttribute();
            if (!aspect.CompileTimeValidate(setter))
            {
                return null;
            }

            aspect.RuntimeInitialize(setter);
            return aspect;
        }
    }
}
