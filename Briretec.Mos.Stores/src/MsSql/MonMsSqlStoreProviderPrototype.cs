/*
 * Holds a detached copy of an MS SQL provider's settings and can build a new provider from it. The
 * public constructor snapshots a live provider, including DataSource. The JSON constructor
 * rebuilds a snapshot from an id and child prototypes. CreateObject asks the store manager for a
 * new provider, then Fill copies the base settings followed by DataSource onto it.
 */
namespace Briretec.Mos.Stores.MsSql
{
    using Briretec.Mos.Core.ObjectModel;
    using Briretec.Mos.Core.Metadata;
    using Briretec.Mos.Core.Stores;
    using Briretec.Mos.Core.Transactions;
    using Briretec.Mos.Stores.StandardSql;
    using Briretec.Mos.Stores.Metadata;
    using System.ComponentModel.DataAnnotations;
    using Briretec.Mos.Core.Infrastructure;
    using Briretec.Mos.Core.Permissions;
    using Briretec.Mos.Stores.MsSql.Validation;

    public sealed class MonMsSqlStoreProviderPrototype
        : MonStandardSqlStoreProviderPrototype<MonMsSqlStoreProvider>,
        IMonMsSqlStoreProviderPrototype
    { 
        #region Ctor

        public MonMsSqlStoreProviderPrototype(MonMsSqlStoreProvider original, MonPrototypeSettings settings)
            : base(original, settings)
        {
            // Runs after the base constructor, which handles the settings shared with other
            // standard SQL providers.
            DataSource = original.DataSource;
        }

        /// <summary>
        /// DataSource is not a constructor parameter, so Newtonsoft.Json fills it through the
        /// public setter after construction.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        private MonMsSqlStoreProviderPrototype(
            MonTextId originalId, 
            IMonObjectPrototype[] childPrototypes, 
            MonPrototypeSettings settings)
            : base(originalId, childPrototypes, settings)
        {
        }

        #endregion // Ctor

        #region Overrides

        protected override MonMsSqlStoreProvider CreateObject(MonStoreManager owner, MonTextId newId, MonInstanceOptions options)
        {
            // The owning store manager creates the instance with the new id and options; settings
            // are applied later by Fill.
            return owner.CreateStoreProviderInternal<MonMsSqlStoreProvider>(newId, options);
        }

        protected override void Fill(MonMsSqlStoreProvider newObject)
        {
            // The base settings are applied first, then the MS SQL-specific DataSource.
            base.Fill(newObject);
            newObject.DataSource = DataSource;
        }

        #endregion // Overrides

        #region Properties

        /// <summary>
        /// No check on assignment, so null is kept and passed to the provider by Fill.
        /// </summary>
        public string DataSource { get => _dataSource; set
            {
                _dataSource = value;
            }
        }

        private string _dataSource;

        #endregion  // Properties
    }
}
