/*
 * Carries a database store provider's Host, Port, Database and UseServerUidInHashAddresses through
 * an editable prototype, on top of the remote connection settings handled by the base class. The
 * constructor taking an original lets the base copy its settings first, then reads these four
 * values. Fill sets the base settings on the new object first, then writes the same four values
 * back.
 */
using Briretec.Mos.Stores.Common;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Stores;
using Briretec.Mos.Stores.Annotations;
using PostSharp.Patterns.Model;

#pragma warning disable 1591

namespace Briretec.Mos.Stores.Common {
	[NotifyPropertyChanged]
	public abstract class MonDatabaseStoreProviderPrototype<T> : MonRemoteStoreProviderPrototype<T>, IMonDatabaseStoreProviderPrototype where T : IMonRemoteStoreProvider, IMonCommonDatabaseStoreProvider {
		public string Host {
			get; set;
		}

		public int Port {
			get; set;
		}

		public string Database {
			get; set;
		}

		public bool UseServerUidInHashAddresses {
			get; set;
		}

		protected MonDatabaseStoreProviderPrototype([NotNull] T original, [NotNull] MonPrototypeSettings settings) : base(original, settings) {
			Host = original.Host;
			Port = original.Port;
			Database = original.Database;
			UseServerUidInHashAddresses = original.UseServerUidInHashAddresses;
		}

		/// <summary>
		/// Builds the prototype from an id and child prototypes only, so Host, Database, Port and
		/// the flag keep their defaults (null, 0 and false).
		/// </summary>
		protected MonDatabaseStoreProviderPrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings) : base(originalId, childPrototypes, settings) {

		}

		protected override void Fill([NotNull] T newObject) {
			base.Fill(newObject);

			newObject.Host = Host;
			newObject.Port = Port;
			newObject.Database = Database;
			newObject.UseServerUidInHashAddresses = UseServerUidInHashAddresses;
		}
	}
}
