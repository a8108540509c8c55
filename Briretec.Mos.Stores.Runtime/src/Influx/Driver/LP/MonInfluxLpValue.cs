/*
 * Generic base that stores the raw source value once; each subclass decides how, and whether, it
 * renders to line protocol.
 */
namespace Briretec.Mos.Stores.Runtime.Influx.Driver.LP
{
    public abstract class MonInfluxLpValue<T> : IMonInfluxLpValue
    {
        public T SourceValue { get; private set; }

        protected MonInfluxLpValue(T sourceValue)
        {
            SourceValue = sourceValue;
        }
        
        public abstract bool TryGetLpString(out string result);
    }
}
