/*
 * Exposes a Jint execution context to Jurassic scripts as one object. The constructor builds the
 * expression, data, bundle, inputArguments and outputArguments wrappers once, and each wrapper
 * keeps the same execution context. Because they share it, a change made through one wrapper can
 * be read back through another. The currentTrigger and signalTime properties are not stored here;
 * they read through to the context on every access.
 */
using Jurassic;
using Jurassic.Library;
using Briretec.Mos.Core.Scripts.Runtime.Jint;

namespace Briretec.Mos.Core.Runtime.Scripts.Instances
{
    public sealed class MonJurassicExecutionContext : ObjectInstance
    {
        private readonly MonJintExecutionContext _executionContext;

        public MonJurassicExecutionContext(ScriptEngine engine, MonJintExecutionContext executionContext,
            MonRuntimeExpression expression) : base(engine)
        {
            _executionContext = executionContext;
            Expression = new MonJurassicExpression(engine, executionContext, expression);
            Data = new MonJurassicDataMap(engine, executionContext);
            Bundle = new MonJurassicBundle(Engine);
            InputArguments = new MonJurassicInputArguments(engine, _executionContext);
            OutputArguments = new MonJurassicOutputArguments(engine, _executionContext);
            // Registration runs after every wrapper property has been assigned, so the
            // script-facing members are set up on a fully built object.
            PopulateFunctions();
            PopulateFields();
        }

        [JSProperty(Name = "expression")]
        public MonJurassicExpression Expression { get; private set; }

        [JSProperty(Name = "currentTrigger")]
        public string CurrentTrigger => _executionContext.currentTrigger;

        [JSProperty(Name = "data")]
        public MonJurassicDataMap Data { get; private set; }

        [JSProperty(Name = "bundle")]
        public MonJurassicBundle Bundle { get; private set; }

        /// <summary>
        /// Token is plain storage: a script may assign any value to it, and that value lives only
        /// on this object and is never passed to the execution context.
        /// </summary>
        [JSProperty(Name = "token")]
        public object Token { get; set; }

        /// <summary>
        /// Each read builds a new date from the context's SignalTime. The cast to object selects
        /// the object overload of ToJurassic, and the cast to DateInstance throws if the conversion
        /// returns another type.
        /// </summary>
        [JSProperty(Name = "signalTime")]
        public DateInstance SignalTime => (DateInstance) MonJurassicUtils.ToJurassic(Engine, (object) _executionContext.SignalTime);

        [JSProperty(Name = "inputArguments")]
        public MonJurassicInputArguments InputArguments { get; private set; }

        [JSProperty(Name = "outputArguments")]
        public MonJurassicOutputArguments OutputArguments { get; private set; }
    }
}
