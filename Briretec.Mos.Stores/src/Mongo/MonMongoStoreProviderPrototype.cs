/*
 * Prototype for the Mongo store provider that copies connection, index, metadata and storage
 * settings from a live provider and writes them back onto a new one. The internal constructor
 * snapshots the original, CreateObject asks the owning store manager for a fresh provider under a
 * new id, and Fill copies the same settings onto it after the base class fills its part.
 */
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Stores;
using Briretec.Mos.Stores.Common;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.Mongo
{
    public sealed class MonMongoStoreProviderPrototype :
        MonDatabaseStoreProviderPrototype<MonMongoStoreProvider>, IMonCommonMongoStoreProvider
    {
        #region Constructors

        /// <summary>
        /// Used when deserializing from JSON, where Newtonsoft.Json sets the public settings
        /// properties after construction instead of copying them from an original.
        /// </summary>
        [JsonConstructor]
        MonMongoStoreProviderPrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes,
            MonPrototypeSettings settings) : base(originalId, childPrototypes, settings)
        {
        }

        internal MonMongoStoreProviderPrototype(MonMongoStoreProvider original, MonPrototypeSettings settings) :
            base(original, settings)
        {
            // This list must match Fill property for property; a setting copied here but not in
            // Fill is captured yet never reaches the new provider.
            ConnectionTimeout = original.ConnectionTimeout;
            ServerSelectionTimeout = original.ServerSelectionTimeout;
            MaxConnectionIdleTime = original.MaxConnectionIdleTime;
            DocumentTtl = original.DocumentTtl;

            AuthDatabase = original.AuthDatabase;

            CreateMetadataIndexes = original.CreateMetadataIndexes;
            CreateDataIndexes = original.CreateDataIndexes;
            CreateMetadata = original.CreateMetadata;

            NoSqlType = original.NoSqlType;

            SamplesPerDocument = original.SamplesPerDocument;

            ReplicaSet = original.ReplicaSet;
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// The owning store manager supplies the instance under the new id; Fill then sets its
        /// values.
        /// </summary>
        protected override MonMongoStoreProvider CreateObject(MonStoreManager owner, MonTextId newId,
            MonInstanceOptions options)
            => owner.CreateStoreProviderInternal<MonMongoStoreProvider>(newId, options);

        protected override void Fill(MonMongoStoreProvider newObject)
        {
            // The base fill runs first, so the Mongo-specific values are applied on top.
            base.Fill(newObject);

            newObject.ConnectionTimeout = ConnectionTimeout;
            newObject.ServerSelectionTimeout = ServerSelectionTimeout;
            newObject.MaxConnectionIdleTime = MaxConnectionIdleTime;
            newObject.DocumentTtl = DocumentTtl;

            newObject.AuthDatabase = AuthDatabase;

            newObject.CreateMetadataIndexes = CreateMetadataIndexes;
            newObject.CreateDataIndexes = CreateDataIndexes;
            newObject.CreateMetadata = CreateMetadata;

            newObject.NoSqlType = NoSqlType;

            newObject.SamplesPerDocument = SamplesPerDocument;

            newObject.ReplicaSet = ReplicaSet;
        }

        #endregion

        #region Properties

        public int ConnectionTimeout { get; set; }

        public string ReplicaSet { get; set; }

        public string AuthDatabase { get; set; }

        public int ServerSelectionTimeout { get; set; }

        public int MaxConnectionIdleTime { get; set; }

        public int DocumentTtl { get; set; }

        public bool CreateMetadataIndexes { get; set; }

        public bool CreateDataIndexes { get; set; }

        public MonNoSqlType NoSqlType { get; set; }

        public int SamplesPerDocument { get; set; }

        public bool CreateMetadata { get;set; }

        #endregion
    }
}
