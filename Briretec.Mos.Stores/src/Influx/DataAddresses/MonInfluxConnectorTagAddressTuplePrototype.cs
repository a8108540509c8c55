/*
 * Defines the editable, JSON-serializable prototype of an Influx connector tag address tuple. It
 * can be built from an existing tuple, from settings alone, or by Newtonsoft.Json from stored
 * data. When it is applied, CreateObject gets the new tuple from the owning address, and the tuple
 * type stays fixed.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Stores.Common;
using Briretec.Mos.Stores.Connectors;
using Briretec.Mos.Stores.Metadata;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.Influx.DataAddresses
{
    /// <summary>
    /// <para lang="en">Influx connector tuple prototype</para>
    /// <para lang="tr">Influx connector tuple prototype</para>
    /// </summary>
    [MonObjectMetadata(typeof(MonDataStoreMetadata), "InfluxConnectorTagAddressTuplePrototypeProperties", "InfluxConnectorTagAddressTuplePrototypePropertiesOrder")]
    public sealed class MonInfluxConnectorTagAddressTuplePrototype : MonDatabaseConnectorTagAddressTuplePrototype<MonInfluxConnectorTagAddress, MonInfluxConnectorTagAddressTuple>,
                                                                      IMonCommonInfluxConnectorTagAddressTuple
    {
        /// <summary>
        /// Builds a prototype from an existing tuple, which the tuple's GetKnownPrototype calls.
        /// </summary>
        internal MonInfluxConnectorTagAddressTuplePrototype(MonInfluxConnectorTagAddressTuple original, MonPrototypeSettings settings)
            : base(original, settings)
        {

        }

        /// <inheritdoc />
        public MonInfluxConnectorTagAddressTuplePrototype(MonPrototypeSettings settings)
            : base(settings)
        {

        }

        /// <summary>
        /// Newtonsoft.Json calls this private constructor when deserializing, matching JSON
        /// properties to the parameters by name.
        /// </summary>
        [JsonConstructor]
        private MonInfluxConnectorTagAddressTuplePrototype(MonUidId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings)
            : base(originalId, childPrototypes, settings)
        {
        }


        /// <inheritdoc />
        protected override MonInfluxConnectorTagAddressTuple CreateObject(MonInfluxConnectorTagAddress owner, MonUidId newId, MonInstanceOptions options)
        {
            // The new tuple comes from the owner's AddTupleInternal, not from a direct constructor
            // call, so the owning address makes it.
            return owner.AddTupleInternal(newId, options);
        }

        /// <inheritdoc />
        public override bool CanEditTupleType => false;

    }
}
