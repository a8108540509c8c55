using Jurassic;
using Jurassic.Library;

namespace Briretec.Mos.Core.Runtime.Scripts.Instances
{
    /// <summary>
    /// Base of the script objects that answer reads of properties they do not hold (maps, data,
    /// bundle): the engine asks GetMissingPropertyValue when neither the object nor its prototypes
    /// have the property.
    /// </summary>
    public abstract class MonJurassicObjectInstance : ObjectInstance
    {
        protected MonJurassicObjectInstance(ScriptEngine engine) : base(engine)
        {
        }

        /// <summary>
        /// Value of a property that the object does not hold; undefined unless a subclass knows
        /// the key.
        /// </summary>
        protected virtual object GetMissingPropertyValue(object key)
        {
            return Undefined.Value;
        }

        public override object GetPropertyValue(object key, object thisValue)
        {
            var value = base.GetPropertyValue(key, thisValue);
            return value is Undefined ? GetMissingPropertyValue(key) : value;
        }

        public override object GetPropertyValue(PropertyReference propertyReference)
        {
            var value = base.GetPropertyValue(propertyReference);
            return value is Undefined ? GetMissingPropertyValue(propertyReference.Name) : value;
        }
    }
}
