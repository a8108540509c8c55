using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Stores.Metadata;

namespace Briretec.Mos.Stores.Connectors
{
    /// <summary>
    /// Editable copy of one tag pair of a database connector address.
    /// </summary>
    [MonObjectMetadata(typeof(MonDataStoreMetadata), "DatabaseConnectorTagAddressTuplePrototypeGeneric2Properties")]
    public abstract class MonDatabaseConnectorTagAddressTuplePrototype<TOwner, TTuple> : MonObjectPrototype<TOwner, TTuple, MonUidId>,
        IMonDatabaseConnectorTagAddressTuplePrototype
        where TOwner : IMonDatabaseConnectorAddress
        where TTuple : IMonDatabaseConnectorTagAddressTuple
    {
        protected MonDatabaseConnectorTagAddressTuplePrototype(TTuple original, MonPrototypeSettings settings)
            : base(original, settings)
        {
            TagKey = original.TagKey;
            TagValue = original.TagValue;
            TupleType = original.TupleType;
        }

        /// <summary>
        /// A pair that no tuple stands behind yet, for addresses read from text.
        /// </summary>
        protected MonDatabaseConnectorTagAddressTuplePrototype(MonPrototypeSettings settings)
            : base(MonUidId.CreateNew(), null, settings)
        {
        }

        protected MonDatabaseConnectorTagAddressTuplePrototype(MonUidId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings)
            : base(originalId, childPrototypes, settings)
        {
        }

        protected override void Fill(TTuple newObject)
        {
            base.Fill(newObject);
            newObject.TagKey = TagKey;
            newObject.TagValue = TagValue;
            newObject.TupleType = TupleType;
        }

        public string TagKey { get; set; }

        public string TagValue { get; set; }

        public MonDatabaseConnectorTupleDataType TupleType { get; set; }

        public abstract bool CanEditTupleType { get; }
    }
}
