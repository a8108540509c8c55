/*
 * Captures six boolean settings of an existing time-series database store provider, keeps them as
 * editable properties, and writes them onto a new store object. One constructor copies the flags
 * from the original store. Fill then applies the base state and afterwards copies the same six
 * flags onto the new object, so edits made to the properties between the two steps carry over.
 */
using Briretec.Mos.Core.Stores;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Stores.Common;

namespace Briretec.Mos.Stores.Common
{
    public abstract class MonTimeSeriesDbStoreProviderPrototype<TStore> : MonDatabaseStoreProviderPrototype<TStore>, IMonTimeSeriesDbStoreProviderPrototype where TStore: IMonTimeSeriesDbStoreProvider
    {
        protected MonTimeSeriesDbStoreProviderPrototype(TStore original, MonPrototypeSettings settings) : base(original, settings)
        {
            // Each flag is read from the original, so a store later filled from this prototype
            // repeats its tagging and database-creation choices unless they are changed first.
            AddServerUidTag = original.AddServerUidTag;
            AddStoreUidTag = original.AddStoreUidTag;
            AddTimeSeriesUidTag = original.AddTimeSeriesUidTag;
            AddTimeSeriesPathTag = original.AddTimeSeriesPathTag;
            AddTimeSeriesCommentTag = original.AddTimeSeriesCommentTag;
            AutoDatabaseCreation = original.AutoDatabaseCreation;
        }

        /// <summary>
        /// With no original store, the base receives null settings and all six flags start as false
        /// until they are set.
        /// </summary>
        protected MonTimeSeriesDbStoreProviderPrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes) : base(originalId, childPrototypes, null)
        {
        }

        protected override void Fill(TStore newObject)
        {
            // The base state is applied first, then the six flags held here are copied onto the
            // new store.
            base.Fill(newObject);
            newObject.AddServerUidTag = AddServerUidTag;
            newObject.AddStoreUidTag = AddStoreUidTag;
            newObject.AddTimeSeriesUidTag = AddTimeSeriesUidTag;
            newObject.AddTimeSeriesPathTag = AddTimeSeriesPathTag;
            newObject.AddTimeSeriesCommentTag = AddTimeSeriesCommentTag;
            newObject.AutoDatabaseCreation = AutoDatabaseCreation;
        }

        public bool AddServerUidTag { get; set; }

        public bool AddStoreUidTag { get; set; }

        public bool AddTimeSeriesUidTag { get; set; }

        public bool AddTimeSeriesPathTag { get; set; }

        public bool AddTimeSeriesCommentTag { get; set; }

        public bool AutoDatabaseCreation { get; set; }
    }
}
