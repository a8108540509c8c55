using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Briretec.Mos.Core.Utils
{
    /// <summary>
    /// Reflection helpers.
    /// </summary>
    public static class MonReflectionUtils
    {
        /// <summary>
        /// "Namespace.Type, Assembly": the assembly-qualified name without version, culture and key,
        /// which Type.GetType resolves back to the type.
        /// </summary>
        public static string GetShortQualifiedName(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            return $"{type.FullName}, {type.Assembly.GetName().Name}";
        }

        /// <summary>
        /// The generic definition of a generic type, the type itself otherwise.
        /// </summary>
        public static Type GetGenericTypeDefinition(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            return type.IsGenericType ? type.GetGenericTypeDefinition() : type;
        }

        /// <summary>
        /// True when toCheck is, or derives from, a type made from the open generic type.
        /// </summary>
        public static bool IsSubclassOfRawGeneric(Type generic, Type toCheck)
        {
            if (generic == null)
            {
                throw new ArgumentNullException(nameof(generic));
            }

            while (toCheck != null && toCheck != typeof(object))
            {
                var current = toCheck.IsGenericType ? toCheck.GetGenericTypeDefinition() : toCheck;
                if (current == generic)
                {
                    return true;
                }

                toCheck = toCheck.BaseType;
            }

            return false;
        }

        /// <summary>
        /// True for values shown as a single field: primitives, enums, strings, decimals, times,
        /// GUIDs, and nullable forms of these.
        /// </summary>
        public static bool IsSimple(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            var underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
            {
                return IsSimple(underlying);
            }

            return type.IsPrimitive
                   || type.IsEnum
                   || type == typeof(string)
                   || type == typeof(decimal)
                   || type == typeof(DateTime)
                   || type == typeof(DateTimeOffset)
                   || type == typeof(TimeSpan)
                   || type == typeof(Guid);
        }

        /// <summary>
        /// Reads a value of the attribute put on an enum member; the default of TValue when the
        /// member has no such attribute.
        /// </summary>
        public static TValue GetAttributeValue<TAttribute, TValue>(Enum value, Func<TAttribute, TValue> selector)
            where TAttribute : Attribute
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            if (selector == null)
            {
                throw new ArgumentNullException(nameof(selector));
            }

            var field = value.GetType().GetField(value.ToString());
            var attribute = field?.GetCustomAttribute<TAttribute>();
            return attribute == null ? default : selector(attribute);
        }
        /// <summary>
        /// The base classes of the type, nearest first, without object.
        /// </summary>
        public static IEnumerable<Type> GetParentTypes(this Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            for (var parent = type.BaseType; parent != null && parent != typeof(object); parent = parent.BaseType)
            {
                yield return parent;
            }
        }

        /// <summary>
        /// The first attribute of the given type put on the member; with inherit, the attributes
        /// of overridden members (properties and events too) count as well. Null when there is none.
        /// </summary>
        public static TAttribute GetMemberAttributeEx<TAttribute>(this MemberInfo member, bool inherit)
            where TAttribute : Attribute
        {
            if (member == null)
            {
                throw new ArgumentNullException(nameof(member));
            }

            return Attribute.GetCustomAttributes(member, typeof(TAttribute), inherit).OfType<TAttribute>().FirstOrDefault();
        }
        /// <summary>
        /// The attributes of the given type put on the named property of the type and, with
        /// inherit, on the properties it overrides and on the same property of the interfaces the
        /// type implements (where common settings such as validations are declared).
        /// </summary>
        public static IEnumerable<TAttribute> GetPropertyAttributesEx<TAttribute>(this Type type, string propertyName, bool inherit)
            where TAttribute : Attribute
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            var result = new List<TAttribute>();
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var property = type.GetProperties(flags).FirstOrDefault(p => p.Name == propertyName);
            if (property != null)
            {
                result.AddRange(Attribute.GetCustomAttributes(property, typeof(TAttribute), inherit).OfType<TAttribute>());
            }

            if (inherit)
            {
                foreach (var @interface in type.GetInterfaces())
                {
                    var interfaceProperty = @interface.GetProperty(propertyName, flags);
                    if (interfaceProperty != null)
                    {
                        result.AddRange(interfaceProperty.GetCustomAttributes(typeof(TAttribute), false).OfType<TAttribute>());
                    }
                }
            }

            return result;
        }
    }
}
