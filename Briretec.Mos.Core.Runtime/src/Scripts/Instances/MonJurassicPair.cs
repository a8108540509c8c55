using Jurassic;
using Jurassic.Library;

namespace Briretec.Mos.Core.Runtime.Scripts.Instances
{
    /// <summary>
    /// Represents a pair in a map.
    /// </summary>
    /// <typeparam name="TKey">The key type.</typeparam>
    /// <typeparam name="TValue">The value type.</typeparam>
    public abstract class MonJurassicPair<TKey, TValue> : ObjectInstance
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="engine">The Jurassic script engine.</param>
        /// <param name="key">The <see cref="Key"/> property.</param>
        /// <param name="value">The <see cref="Value"/> property.</param>
        protected MonJurassicPair(ScriptEngine engine, TKey key, TValue value) : base(engine)
        {
            // Assigned once here; the private setters keep a pair from changing after it is built.
            Key = key;
            Value = value;
            // Only the members of this generic base are registered here; derived pairs register
            // their own.
            PopulateFunctions(typeof(MonJurassicPair<TKey, TValue>));
            PopulateFields(typeof(MonJurassicPair<TKey, TValue>));
        }

        /// <summary>
        /// The key of the pair.
        /// </summary>
        [JSProperty(Name = "key")]
        public TKey Key { get; private set; }

        /// <summary>
        /// The value of the pair.
        /// </summary>
        [JSProperty(Name = "value")]
        public TValue Value { get; private set; }
    }
}
