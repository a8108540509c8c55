using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.CompilerServices;
using Briretec.Mos.Core.Aspects;
using PostSharp.Aspects;

namespace Briretec.Mos.Administrator.Mvvm.Tags.Addresses.Model
{
    /// <summary>
    /// Runs the <see cref="MonSetterValidationAspectAttribute"/> of a model property around its setter.
    /// Nothing weaves the aspect in, so the setters marked with it hand their body to <see cref="Set"/>:
    /// a value the property's rules refuse throws MonValidationException and is not set.
    /// </summary>
    internal static class MonSetterValidation
    {
        /// <summary>
        /// One aspect a setter, initialized once as the weaver did (null where the property has none).
        /// </summary>
        private static readonly ConcurrentDictionary<MethodInfo, MonSetterValidationAspectAttribute> Aspects =
            new ConcurrentDictionary<MethodInfo, MonSetterValidationAspectAttribute>();

        public static void Set(object instance, object value, Action body, [CallerMemberName] string propertyName = null)
        {
            // The setter as its declaring type sees it: the aspect finds its property by that method.
            var declaringType = instance.GetType().GetProperty(propertyName).DeclaringType;
            var setter = declaringType.GetProperty(propertyName).GetSetMethod();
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
            var property = setter.DeclaringType.GetProperty(setter.Name.Substring("set_".Length));
            var aspect = property.GetCustomAttribute<MonSetterValidationAspectAttribute>();
            if (aspect == null || !aspect.CompileTimeValidate(setter))
            {
                return null;
            }

            aspect.RuntimeInitialize(setter);
            return aspect;
        }
    }
}
