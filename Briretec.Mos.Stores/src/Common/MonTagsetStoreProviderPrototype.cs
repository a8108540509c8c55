/*
 * Snapshots the tag and database-creation switches of an existing tagset store provider into a
 * prototype and writes them back onto a newly built store. The copying constructor reads each
 * switch from the original. Fill first lets the base class fill its own settings, then assigns the
 * same switches to the new object. Any values edited on the prototype in between are what the new
 * store receives.
 */
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Stores.Common {
	public abstract class MonTagsetStoreProviderPrototype<TStore>: MonDatabaseStoreProviderPrototype<TStore>, IMonTagsetStoreProviderPrototype where TStore: IMonTagsetStoreProvider {
		
		#region CONSTRUCTION

		protected MonTagsetStoreProviderPrototype(TStore original, MonPrototypeSettings settings): base(original, settings) {
            AddServerUidTag = original.AddServerUidTag;
            AddStoreUidTag = original.AddStoreUidTag;
            AddTimeSeriesUidTag = original.AddTimeSeriesUidTag;
            AddTimeSeriesPathTag = original.AddTimeSeriesPathTag;
            AddTimeSeriesCommentTag = original.AddTimeSeriesCommentTag;
            AutoDatabaseCreation = original.AutoDatabaseCreation;
            AddHostnameTag = original.AddHostnameTag;
		}

		/// <summary>
		/// No original is read here, so every switch keeps the bool default of false until it is
		/// set through the properties below.
		/// </summary>
		protected MonTagsetStoreProviderPrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings): base(originalId, childPrototypes, settings) {
		}
		
		#endregion

		protected override void Fill(TStore newObject) {
			base.Fill(newObject);

			newObject.AddServerUidTag = AddServerUidTag;
			newObject.AddStoreUidTag = AddStoreUidTag;
			newObject.AddTimeSeriesUidTag = AddTimeSeriesUidTag;
			newObject.AddTimeSeriesPathTag = AddTimeSeriesPathTag;
			newObject.AddTimeSeriesCommentTag = AddTimeSeriesCommentTag;
			newObject.AutoDatabaseCreation = AutoDatabaseCreation;
			newObject.AddHostnameTag = AddHostnameTag;
		}
		
		#region IMPLEMENTATION

		public bool AddServerUidTag { get; set; }
		public bool AddStoreUidTag { get; set; }
		public bool AddTimeSeriesUidTag { get; set; }
		public bool AddTimeSeriesPathTag { get; set; }
		public bool AddTimeSeriesCommentTag { get; set; }
		public bool AutoDatabaseCreation { get; set; }
		public bool AddHostnameTag { get; set; }
		#endregion		
  }
}
