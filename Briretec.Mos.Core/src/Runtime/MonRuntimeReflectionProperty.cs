/*
 * Base for runtime properties backed by a CLR property through reflection: the name, value type
 * and read-only flag come from the PropertyInfo, and values pass through unchanged on read but are
 * converted to the property's type on write.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Briretec.Mos.Core.Runtime
{
    public abstract class MonRuntimeReflectionProperty : MonRuntimeObjectProperty
    {
        protected readonly PropertyInfo TargetProperty;

        protected MonRuntimeReflectionProperty(IMonRuntimeObject owner, PropertyInfo targetProperty) : base(owner)
        {
            if (targetProperty == null)
            {
                throw new ArgumentNullException(nameof(targetProperty));
            }

            TargetProperty = targetProperty;
        }

        protected MonRuntimeReflectionProperty(IMonRuntimeObject owner, PropertyInfo targetProperty,
            IEnumerable<Enum> accessPermissions, Func<object, object> convertTo, Func<object, object> convertBack)
            : base(owner, accessPermissions, convertTo, convertBack)
        {
            TargetProperty = targetProperty ?? throw new ArgumentNullException(nameof(targetProperty));
        }

        protected PropertyInfo _targetProperty => TargetProperty;


        public override string Name => TargetProperty.Name;

        /// <summary>
        /// GetSetMethod() returns only a public setter, so a property with a private or missing
        /// setter counts as read-only.
        /// </summary>
        public override bool IsReadOnly => TargetProperty.GetSetMethod() == null;

        public override Type ObjectType => TargetProperty.PropertyType;

        protected override object ConvertTo(object originValue)
        {
            return originValue;
        }

        protected override object ConvertBack(object value)
        {
            // For example, the string "42" written to an int property becomes 42, while for an
            // enum property the value is converted to Int64 rather than to the enum type.
            return TargetProperty.PropertyType.IsEnum
                ? Convert.ChangeType(value, TypeCode.Int64)
                : Convert.ChangeType(value, TargetProperty.PropertyType);
        }
    }
}
