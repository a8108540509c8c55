using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Briretec.Mos.Core.Utils
{
    /// <summary>
    /// Helpers for expressions.
    /// </summary>
    public static class MonLambdaUtils
    {
        /// <summary>
        /// The property that the selector reads, for example x => x.Enabled. Conversions in the
        /// selector (a boxing to object, a cast of x to an interface) are looked through. The
        /// source only gives the type.
        /// </summary>
        public static PropertyInfo GetPropertyInfo<T>(this T source, Expression<Func<T, object>> selector)
        {
            if (selector == null)
            {
                throw new ArgumentNullException(nameof(selector));
            }

            var body = selector.Body;
            while (body is UnaryExpression unary && (unary.NodeType == ExpressionType.Convert || unary.NodeType == ExpressionType.ConvertChecked))
            {
                body = unary.Operand;
            }

            if (body is MemberExpression member && member.Member is PropertyInfo property)
            {
                return property;
            }

            throw new ArgumentException($"The expression '{selector}' does not read a property", nameof(selector));
        }

        /// <summary>
        /// The same, for a source held under another type than the one the selector reads, as in
        /// creator.GetPropertyInfo&lt;MonModbusTcpDevice&gt;(x =&gt; x.Host) with creator an
        /// IMonModbusDevice.
        /// </summary>
        public static PropertyInfo GetPropertyInfo<T>(this object source, Expression<Func<T, object>> selector)
        {
            return GetPropertyInfo(default(T), selector);
        }
    }
}
