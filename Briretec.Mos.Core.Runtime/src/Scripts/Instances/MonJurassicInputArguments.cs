/*
 * Gives scripts a Map view of the input arguments. Every inherited Map operation is forwarded to
 * the shared execution context, so this object holds no entries of its own. Each read wraps the
 * stored argument info in a new MonJurassicInputArgument, so two gets of one key return different
 * script objects over the same info. Delete and clear come from MonJurassicArguments, which leaves
 * the arguments unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using Jurassic;
using Briretec.Mos.Core.Scripts.Runtime.Jint;
using Briretec.Mos.Core.Scripts.Runtime.Jint.Method;

namespace Briretec.Mos.Core.Runtime.Scripts.Instances
{
    /// <summary>
    /// Represents the javascript inputArguments that are available in scripts.
    /// </summary>
    public class MonJurassicInputArguments :
        MonJurassicArguments<MonJurassicInputArgumentPair, MonJurassicInputArgument>
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="engine">The Jurassic script engine.</param>
        /// <param name="executionContext">The related jurassic execution context.</param>
        public MonJurassicInputArguments(ScriptEngine engine, MonJintExecutionContext executionContext) : base(engine,
            executionContext)
        {           
            PopulateFunctions();
            PopulateFields();
        }

        /// <inheritdoc />
        protected override MonJurassicInputArgumentPair CreatePair(string key, MonJurassicInputArgument value)
        {
            // The inherited pairs() function calls this to turn each key and wrapper from
            // UnderlyingPairs into a script pair object.
            return new MonJurassicInputArgumentPair(Engine, key, value);
        }

        /// <inheritdoc />
        protected override void UnderlyingSet(string key, MonJurassicInputArgument value)
        {
            // Only the argument info is stored and the wrapper is dropped; a null value throws
            // NullReferenceException here.
            ExecutionContext.AddOrUpdateInputArgument(key, value.ArgumentInfo);
        }

        /// <inheritdoc />
        protected override bool UnderlyingGet(string key, out MonJurassicInputArgument value)
        {
            var result = ExecutionContext.GetInputArgument(key, out var argumentInfo);
            // The null-forgiving operator is used because argumentInfo is read only when the
            // lookup succeeded. A miss yields null, and the inherited get then returns null.
            value = result ? new MonJurassicInputArgument(Engine, argumentInfo!) : null;
            return result;
        }

        /// <inheritdoc />
        protected override bool UnderlyingHas(string key)
        {
            return ExecutionContext.ContainsInputArguments(key);
        }

        /// <inheritdoc />
        public override KeyValuePair<string, MonJurassicInputArgument>[] UnderlyingPairs()
        {
            // Each entry gets a new wrapper. For a context holding inputs "a" and "b", this
            // returns two pairs and size reports 2, because size calls GetInputsArguments again.
            var arguments = ExecutionContext.GetInputsArguments();
            return arguments.Select(k => new KeyValuePair<string, MonJurassicInputArgument>(k.Key,
                new MonJurassicInputArgument(Engine, k.Value))).ToArray();
        }

        /// <inheritdoc />
        protected override int UnderlyingSize => ExecutionContext.GetInputsArguments().Length;
    }
}
