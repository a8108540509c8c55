/*
 * Provides a Scriban template context configured from runtime options. It sets loop and recursion
 * limits, enables strict variables, and adds its own rules for rendering enums and data types. It
 * also converts strings to enums case-insensitively and converts script arrays into typed .NET
 * arrays. Contexts are handed out through one lazily created static object pool, whose policy
 * resets each context on return. GetScriban reaches the context object exposed by the current
 * global object.
 */
using Microsoft.Extensions.ObjectPool;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;
using Scriban;
using Scriban.Runtime;
using System;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    public class MonTemplateContext : TemplateContext
    {
        /// <summary>
        /// Shared by every caller. The pool is built with the options of the first GetContextPool
        /// call, and options passed on later calls are not used.
        /// </summary>
        private static ObjectPool<MonTemplateContext> _contextPool;

        public MonTemplateContext(MonRuntimeOptions options)
        {
            if (null == options)
            {
                throw new ArgumentNullException(nameof(options));
            }

            TemplateLoader = MonScribanDefaultTemplateLoader.Instance;

            // Zero or negative option values leave Scriban's own limits in place.
            if (options.ScribanLoopLimit > 0)
            {
                LoopLimit = options.ScribanLoopLimit;
            }

            if (options.ScribanRecursiveLimit > 0)
            {
                RecursiveLimit = options.ScribanRecursiveLimit;
            }

            // With strict variables, Scriban reports an error on an undefined variable instead of
            // treating it as empty.
            StrictVariables = true;
        }

        public override string ObjectToString(object value, bool nested = false)
        {
            if (value is Enum enumValue)
            {
                // Enums are rendered through ToLowerFirstChar on their name, and data types as
                // their lower-cased Name, instead of with Scriban's default text.
                return enumValue.ToString().ToLowerFirstChar();
            }

            if (value is MonDataType dataType)
            {
                return dataType.Name.ToLower();
            }

            return base.ObjectToString(value, nested);
        }
        public override object ToObject(Scriban.Parsing.SourceSpan span, object value, Type destinationType)
        {
            if (value is String valueText)
            {
                if (destinationType.IsEnum)
                {
                    // Parsing ignores case, so "readonly" matches a member named ReadOnly. A
                    // string that matches no member throws instead of falling back to the base
                    // conversion.
                    if (Enum.TryParse(destinationType, valueText, true, out var result))
                    {
                        return result;
                    }

                    throw new ArgumentException($"Can't convert {value} to {destinationType.Name}");
                }

                // Nullable enums get the same case-insensitive parse. Strings bound for any other
                // type go on to the base conversion.
                var typeOfNullable = Nullable.GetUnderlyingType(destinationType);

                if (null != typeOfNullable && typeOfNullable.IsEnum)
                {
                    if (Enum.TryParse(typeOfNullable, valueText, true, out var result))
                    {
                        return result;
                    }

                    throw new ArgumentException($"Can't convert {value} to {destinationType.Name}");
                }
            }
            else if(value is ScriptArray arrayValue && destinationType.IsArray)
            {
                // Only the listed element types are handled here; other array types fall through
                // to the base conversion. The Convert delegates keep their own range checks:
                // Convert.ToByte throws OverflowException for 300.
                if (destinationType == typeof(String[]))
                {
                    return arrayValue.ToDotNetArray(Convert.ToString);
                }
                else if (destinationType == typeof(Byte[]))
                {
                    return arrayValue.ToDotNetArray(Convert.ToByte);
                }
                else if (destinationType == typeof(Int16[]))
                {
                    return arrayValue.ToDotNetArray(Convert.ToInt16);
                }
                else if (destinationType == typeof(UInt16[]))
                {
                    return arrayValue.ToDotNetArray(Convert.ToUInt16);
                }
                else if (destinationType == typeof(Int32[]))
                {
                    return arrayValue.ToDotNetArray(Convert.ToInt32);
                }
                else if (destinationType == typeof(UInt32[]))
                {
                    return arrayValue.ToDotNetArray(Convert.ToUInt32);
                }
                else if (destinationType == typeof(Single[]))
                {
                    return arrayValue.ToDotNetArray(Convert.ToSingle);
                }
                else if (destinationType == typeof(Double[]))
                {
                    return arrayValue.ToDotNetArray(Convert.ToDouble);
                }
                else if (destinationType == typeof(Int64[]))
                {
                    return arrayValue.ToDotNetArray(Convert.ToInt64);
                }
                else if (destinationType == typeof(UInt64[]))
                {
                    return arrayValue.ToDotNetArray(Convert.ToUInt64);
                }
            }

            return base.ToObject(span, value, destinationType);
        }

        public MonScribanContextBase GetScriban()
        {
            // The current global object must implement IMonScribanEntryBase of
            // MonScribanContextBase for this call to reach a context.
            var context = (CurrentGlobal as IMonScribanEntryBase<MonScribanContextBase>).GetContext();

            return context;
        }
        public T GetScriban<T>() where T : MonScribanContextBase
        {
            // The "as" cast yields null when the context is not a T, and that null is turned into
            // an InvalidOperationException here.
            var context = GetScriban() as T;

            if (null == context)
            {
                throw new InvalidOperationException("Can't convert scriban context to target");
            }

            return context;
        }

        private class MonTemplateContextPolicy : PooledObjectPolicy<MonTemplateContext>
        {
            private readonly MonRuntimeOptions _options;

            public MonTemplateContextPolicy(MonRuntimeOptions options)
            {
                _options = options ?? throw new ArgumentNullException(nameof(options));
            }

            public override MonTemplateContext Create()
            {
                return new MonTemplateContext(_options);
            }
            public override bool Return(MonTemplateContext obj)
            {
                // Reset clears the context's state before reuse. Returning true makes every
                // returned context eligible to go back into the pool.
                obj.Reset();

                return true;
            }
        }

        public static ObjectPool<MonTemplateContext> GetContextPool(MonRuntimeOptions options)
        {
            if (null == _contextPool)
            {
                var pool = new DefaultObjectPoolProvider().Create(new MonTemplateContext.MonTemplateContextPolicy(options));

                // If two threads race, each may build a pool, but only the first is stored, and
                // every caller receives that stored instance.
                _ = System.Threading.Interlocked.CompareExchange(ref _contextPool, pool, null);
            }

            return _contextPool;
        }
    }
}
