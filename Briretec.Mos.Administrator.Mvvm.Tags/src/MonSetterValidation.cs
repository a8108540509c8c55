using System;
using System.Runtime.CompilerServices;
using Briretec.Mos.Core.Aspects;

namespace Briretec.Mos.Administrator.Mvvm.Tags.Addresses.Model
{
    /// <summary>
    /// Runs the <see cref="MonSetterValidationAspectAttribute"/> of a model property around its setter.
    /// Nothing weaves the aspect in, so the setters marked with it hand their body to <see cref="Set"/>:
    /// a value the property's rules refuse throws MonValidationException and is not set.
    /// </summary>
    internal static class MonSetterValidation
    {
        public static void Set(object instance, object value, Action body, [CallerMemberName] string propertyName = null)
        {
            // The setter as its declaring type sees it: the aspect finds its property by that method.
            var declaringType = instance.GetType().GetProperty(propertyName).DeclaringType;
            var setter = declaringType.GetProperty(propertyName).GetSetMethod();
            MonSetterValidationInvoker.Set(instance, setter, value, body);
        }
    }
}
