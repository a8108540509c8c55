using Jurassic;

namespace Briretec.Mos.Core.Runtime.Scripts.Instances
{
    /// <summary>
    /// Represents the pair of an output argument.
    /// </summary>
    public sealed class MonJurassicOutputArgumentPair : MonJurassicArgumentPair<MonJurassicOutputArgument>
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="engine">The Jurassic script engine.</param>
        /// <param name="key">The <see cref="MonJurassicPair{TKey,TValue}.Key"/> property.</param>
        /// <param name="value">The <see cref="MonJurassicPair{TKey,TValue}.Value"/> property.</param>
        public MonJurassicOutputArgumentPair(ScriptEngine engine, string key, MonJurassicOutputArgument value) :
            base(engine, key, value)
        {
            // Registers any members on this sealed pair; key and value were already registered by
            // the base types.
            PopulateFunctions();
            PopulateFields();
        }
    }
}
