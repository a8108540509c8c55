/*
 * Adds no state of its own, and both constructors pass straight through to the typed-value
 * prototype. Json.NET uses the id-based constructor during deserialization, rebuilding the
 * prototype from its original id, child prototypes and settings.
 */
using Briretec.Mos.Core.Common;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.Security
{
    public abstract class MonLocalClientAccessObjectPrototype<TOwner, TObject, TID> : MonTypedValueObjectPrototype<TOwner, TObject, TID>, IMonLocalClientAccessObjectPrototype
        where TOwner : IMonTrackingObject, IMonContextDependent
        where TObject : IMonUniqueObject<TID>, IMonLocalClientAccessObject, IMonTypedValueObject
        where TID : MonIdBase
    {
        protected MonLocalClientAccessObjectPrototype(TObject original, MonPrototypeSettings settings) : base(original, settings) {}

        [JsonConstructor]
        protected MonLocalClientAccessObjectPrototype(TID originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings) : base(originalId, childPrototypes, settings) {}
    }
}
