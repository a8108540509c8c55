/*
 * Reads a public instance property by name from any object through a compiled getter that is
 * cached per runtime type and property name, so reflection and expression compilation happen once
 * for each pair.
 */
using System;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Reflection;

namespace Briretec.Mos.Core.Utils
{
    public static class MonPropertyAccessorUtils
    {
        private static readonly ConcurrentDictionary<(Type, string), Func<object, object>> CachedGetters
            = new ConcurrentDictionary<(Type, string), Func<object, object>>();

        public static object GetPropertyValue(this object obj, string propertyName)
        {
            // The runtime type, not the static one, keys the cache. obj must not be null, since
            // GetType is called on it directly.
            Type objType = obj.GetType();
            (Type, string) prop = (objType, propertyName);
            if (!CachedGetters.TryGetValue(prop, out Func<object, object> getter))
            {
                var propInfo = objType.GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public);
                if (propInfo == null)
                {
                    // Missing properties are not cached, so each such call repeats the lookup and
                    // throws again.
                    throw new ArgumentException($"Property '{propertyName}' not found on type '{objType.Name}'.");
                }

                ParameterExpression instance = Expression.Parameter(typeof(object), "instance");
                getter = Expression.Lambda<Func<object, object>>(
                    Expression.Convert(
                        Expression.Property(
                            Expression.Convert(instance, objType),
                            propInfo
                        ),
                        typeof(object)
                    ),
                    instance
                ).Compile();

                // If another thread stored a getter for the same pair first, TryAdd keeps that one
                // and this call still uses its own.
                CachedGetters.TryAdd(prop, getter);
            }

            return getter(obj);
        }
    }
}
