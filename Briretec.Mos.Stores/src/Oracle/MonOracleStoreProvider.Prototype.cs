/*
 * Captures an Oracle store provider's connection settings in a serializable prototype and later
 * rebuilds a provider from it. The internal constructor copies DataSource, TnsAdminLocation and
 * WalletLocation from a live provider. The JSON constructor restores only the id, children and
 * settings; Json.NET then assigns the three public string properties. CreateObject asks the owning
 * store manager for a fresh provider under the new id, and Fill copies the inherited state and the
 * three strings onto it.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Stores;
using Briretec.Mos.Stores.StandardSql;
using Newtonsoft.Json;
using PostSharp.Patterns.Model;

namespace Briretec.Mos.Stores.Oracle
{
    [Publish]
    public class MonOracleStoreProviderPrototype : MonStandardSqlStoreProviderPrototype<MonOracleStoreProvider>, IMonOracleStoreProviderPrototype
    {
        /// <summary>
        /// Snapshots the three Oracle-specific strings; everything else is passed to the standard
        /// SQL base.
        /// </summary>
        internal MonOracleStoreProviderPrototype(MonOracleStoreProvider original, MonPrototypeSettings settings)
            : base(original, settings)
        {
            this.DataSource = original.DataSource;

            this.TnsAdminLocation = original.TnsAdminLocation;

            this.WalletLocation = original.WalletLocation;
        }

        /// <summary>
        /// Deserialization path: the strings are not constructor parameters, so they arrive later
        /// through their setters.
        /// </summary>
        [JsonConstructor]
        private MonOracleStoreProviderPrototype(
            MonTextId originalId,
            IMonObjectPrototype[] childPrototypes,
            MonPrototypeSettings settings
            ) : base(
                originalId, 
                childPrototypes, 
                settings
                )
        {
        }

        public string DataSource { get; set; }

        public string TnsAdminLocation { get; set; }

        public string WalletLocation { get; set; }

        /// <summary>
        /// The manager, not this prototype, constructs the provider, so it is created within that
        /// manager.
        /// </summary>
        protected override MonOracleStoreProvider CreateObject(
            MonStoreManager owner,
            MonTextId newId,
            MonInstanceOptions options
            )
        {
            return owner.CreateStoreProviderInternal<MonOracleStoreProvider>(newId, options);
        }

        protected override void Fill(MonOracleStoreProvider newObject)
        {
            // Inherited standard SQL values are filled first, then the Oracle-specific strings are
            // copied.
            base.Fill(newObject);

            // Plain copies: a null or empty value here is passed to the new provider unchanged.
            newObject.DataSource = this.DataSource;
            
            newObject.TnsAdminLocation = this.TnsAdminLocation;

            newObject.WalletLocation = this.WalletLocation;
        }
    }
}
