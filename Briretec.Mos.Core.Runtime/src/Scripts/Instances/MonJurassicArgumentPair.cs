using Jurassic;

namespace Briretec.Mos.Core.Runtime.Scripts.Instances
{
    /// <summary>
    /// Represents a pair in <see cref="MonJurassicArguments{TPair,TArgument}"/>.
    /// </summary>
    /// <typeparam name="TArgument">The Jurassic type of argument.</typeparam>
    public abstract class MonJurassicArgumentPair<TArgument> : MonJurassicPair<string, TArgument>
    {
        /// <summary>
        /// Initialize new instance.
        /// </summary>
        /// <param name="engine">The Jurassic script engine</param>
        /// <param name="key">The <see cref="MonJurassicPair{TKey,TValue}.Key"/> property.</param>
        /// <param name="value">The <see cref="MonJurassicPair{TKey,TValue}.Value"/> property.</param>
        protected MonJurassicArgumentPair(ScriptEngine engine, string key, TArgument value) : base(engine, key, value)
        {
            // Jurassic only registers members of the type passed in, so each level of the
            // hierarchy populates its own JSProperty and JSFunction members; key and value come
            // from the base pair.
            PopulateFunctions(typeof(MonJurassicArgumentPair<TArgument>));
            PopulateFields(typeof(MonJurassicArgumentPair<TArgument>));
        }
    }
}
