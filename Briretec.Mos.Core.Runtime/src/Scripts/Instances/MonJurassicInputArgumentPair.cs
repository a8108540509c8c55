using Jurassic;

namespace Briretec.Mos.Core.Runtime.Scripts.Instances
{
    /// <summary>
    /// Represents the pair of an input argument.
    /// </summary>
    public sealed class MonJurassicInputArgumentPair : MonJurassicArgumentPair<MonJurassicInputArgument>
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="engine">The Jurassic script engine.</param>
        /// <param name="key">The <see cref="MonJurassicPair{TKey,TValue}.Key"/> property.</param>
        /// <param name="value">The <see cref="MonJurassicPair{TKey,TValue}.Value"/> property.</param>
        public MonJurassicInputArgumentPair(ScriptEngine engine, string key, MonJurassicInputArgument value) :
            base(engine, key, value)
        {            
            // Registers any members on this sealed pair; key and value were already registered by
            // the base types.
            PopulateFunctions();
            PopulateFields();
        }
    }
}
