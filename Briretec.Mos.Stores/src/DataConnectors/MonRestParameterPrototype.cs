/*
 * Captures a REST parameter's Name, Value and Kind so it can be rebuilt. The first constructor
 * copies them from a live parameter, CreateObject has the owning requester add a new parameter
 * under the new id, and Fill copies the captured values onto it.
 */
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Stores.DataConnectors
{
    public sealed class MonRestParameterPrototype : MonObjectPrototype<MonRestRequester, MonRestParameter, MonUidId>, IMonRestParameterPrototype
    {
        public MonRestParameterPrototype(MonRestParameter original, MonPrototypeSettings settings) : base(original, settings)
        {
            this.Name = original.Name;
            this.Value = original.Value;
            this.Kind = original.Kind;
        }

        /// <summary>
        /// Json.NET calls this when deserialising, and the three properties are then filled through
        /// their public setters rather than in this body.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        private MonRestParameterPrototype(MonUidId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings) : base(originalId, childPrototypes, settings)
        {
        }

        public string Name { get; set; }

        public string Value { get; set; }

        public MonRestParameterKind Kind { get; set; }

        protected override MonRestParameter CreateObject(MonRestRequester owner, MonUidId newId, MonInstanceOptions options)
        {
            return owner.AddParameterInternal(newId, options);
        }

        protected override void Fill(MonRestParameter newObject)
        {
            // The base fill runs first, and then the captured values are written onto the new
            // parameter.
            base.Fill(newObject);

            newObject.Name = this.Name;
            newObject.Value = this.Value;
            newObject.Kind = this.Kind;
        }
    }
}
