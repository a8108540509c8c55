/*
 * Gives scripts a Map view of the output arguments held in the shared execution context, which
 * outputArguments in MonJurassicExecutionContext exposes. Reads, writes, key checks and
 * enumeration all go to the context, and each read builds a new MonJurassicOutputArgument wrapper
 * around the stored info. Unlike the input map, delete removes the entry from the context. Clear
 * stays the inherited no-op, so entries can only be removed one key at a time.
 */
using System.Collections.Generic;
using System.Linq;
using Jurassic;
using Briretec.Mos.Core.Scripts.Runtime.Jint;
using Briretec.Mos.Core.Scripts.Runtime.Jint.Method;

namespace Briretec.Mos.Core.Runtime.Scripts.Instances
{
    /// <summary>
    /// Represents the javascript outputArguments that are available in scripts.
    /// </summary>
    public class MonJurassicOutputArguments :
        MonJurassicArguments<MonJurassicOutputArgumentPair, MonJurassicOutputArgument>
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="engine">The Jurassic script engine.</param>
        /// <param name="executionContext">The related jurassic execution context.</param>
        public MonJurassicOutputArguments(ScriptEngine engine, MonJintExecutionContext executionContext) : base(
            engine, executionContext)
        {           
            PopulateFunctions();
            PopulateFields();
        }

        /// <inheritdoc />
        protected override MonJurassicOutputArgumentPair CreatePair(string key, MonJurassicOutputArgument value)
        {
            // The inherited pairs() function calls this to wrap each key and output argument as a
            // script pair object.
            return new MonJurassicOutputArgumentPair(Engine, key, value);
        }

        /// <inheritdoc />
        protected override void UnderlyingSet(string key, MonJurassicOutputArgument value)
        {
            // Only the argument info is stored in the context; a null value throws
            // NullReferenceException here.
            ExecutionContext.AddOrUpdateOutputArgument(key, value.ArgumentInfo);
        }

        /// <inheritdoc />
        protected override bool UnderlyingDelete(string key)
        {
            // RemoveOutputArgument is called and true is returned whether or not the key existed,
            // so a script's delete("missing") also reports true.
            ExecutionContext.RemoveOutputArgument(key);
            return true;
        }

        /// <inheritdoc />
        protected override bool UnderlyingGet(string key, out MonJurassicOutputArgument value)
        {
            var result = ExecutionContext.GetOutputArgument(key, out var argumentInfo);
            // On a miss the value is null, and the inherited get returns null to the script.
            value = result ? new MonJurassicOutputArgument(Engine, argumentInfo!) : null;
            return result;
        }

        /// <inheritdoc />
        protected override bool UnderlyingHas(string key)
        {
            return ExecutionContext.ContainsOutputArguments(key);
        }

        /// <inheritdoc />
        public override KeyValuePair<string, MonJurassicOutputArgument>[] UnderlyingPairs()
        {
            var arguments = ExecutionContext.GetOutputsArguments();
            // Each entry is wrapped anew. For outputs "x", "y" and "z", this returns three pairs,
            // and size separately reads the same array and reports 3.
            return arguments.Select(k => new KeyValuePair<string, MonJurassicOutputArgument>(k.Key,
                new MonJurassicOutputArgument(Engine, k.Value))).ToArray();
        }

        /// <inheritdoc />
        protected override int UnderlyingSize => ExecutionContext.GetOutputsArguments().Length;
    }
}
