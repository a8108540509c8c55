using Jurassic;

namespace Briretec.Mos.Core.Runtime.Scripts.Instances
{
    /// <summary>
    /// Represents a pair that stores strings.
    /// </summary>
    public sealed class MonJurassicStringPair : MonJurassicPair<string, string>
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="engine">The Jurassic script engine.</param>
        /// <param name="key">The <see cref="MonJurassicPair{TKey,TValue}.Key"/> property.</param>
        /// <param name="value">The <see cref="MonJurassicPair{TKey,TValue}.Value"/> property.</param>
        public MonJurassicStringPair(ScriptEngine engine, string key, string value) : base(engine, key, value)
        {
        }
    }
}
