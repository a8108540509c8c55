using Jurassic;
using Briretec.Mos.Core.Scripts.Runtime.Jint;
using Briretec.Mos.Core.Scripts.Runtime.Jint.Method;

namespace Briretec.Mos.Core.Runtime.Scripts.Instances
{
    /// <typeparam name="TPair">The pair type of <see cref="MonJurassicMap{TPair, TKey, TValue}"/>.</typeparam>
    /// <typeparam name="TArgument">The value type of argument.</typeparam>
    public abstract class MonJurassicArguments<TPair, TArgument> : MonJurassicMap<TPair, string, TArgument>
        where TPair : MonJurassicArgumentPair<TArgument>
    {
        /// <summary>
        /// Shared by input and output maps; every read and write goes straight to this context, so
        /// the map holds no state of its own.
        /// </summary>
        protected MonJintExecutionContext ExecutionContext;

        /// <summary>
        /// Initialize new instance.
        /// </summary>
        /// <param name="engine">The Jurassic script engine.</param>
        /// <param name="executionContext">The related jurassic execution context.</param>
        protected MonJurassicArguments(ScriptEngine engine, MonJintExecutionContext executionContext) : base(engine)
        {
            ExecutionContext = executionContext;
            // Populates the members declared on the most derived type; the base map constructor
            // has already registered set, get, has, pairs and size.
            PopulateFunctions();
            PopulateFields();
        }

        /// <summary>
        /// Deleting is not supported; always returns false.
        /// </summary>
        /// <param name="key">The key to delete.</param>
        /// <returns>Always false.</returns>
        protected override bool UnderlyingDelete(string key)
        {
            // Arguments are removed only where a subclass overrides this; scripts calling delete
            // otherwise get false and the entry stays.
            return false;
        }

        /// <summary>
        /// Clearing is not supported; does nothing.
        /// </summary>
        protected override void UnderlyingClear()
        {
        }
    }
}
