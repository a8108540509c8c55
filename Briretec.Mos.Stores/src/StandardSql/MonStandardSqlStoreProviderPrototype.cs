/*
 * Extends the tagset prototype with the connection, schema, table and index settings of a standard
 * SQL store provider. Building from an original lets the tagset constructor take the tag switches
 * first, then reads the SQL settings. Fill runs the tagset Fill before assigning the SQL settings,
 * so one call sets the database, tagset and SQL layers on the new store, in that order.
 */
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Stores;
using Briretec.Mos.Stores.Common;

namespace Briretec.Mos.Stores.StandardSql {
	public abstract class MonStandardSqlStoreProviderPrototype<TStore>: MonTagsetStoreProviderPrototype<TStore>, IMonStandardSqlStoreProviderPrototype where TStore: IMonStandardSqlStoreProvider {
		
		#region CONSTRUCTION

		protected MonStandardSqlStoreProviderPrototype(TStore original, MonPrototypeSettings settings): base(original, settings) {
			TablePrefix = original.TablePrefix;
			AutoTableCreation = original.AutoTableCreation;
			ConnectionTimeout = original.ConnectionTimeout;
			AutoIndexCreation = original.AutoIndexCreation;
			AdditionalConnectionStringParameters = original.AdditionalConnectionStringParameters;
			Schema = original.Schema;
			AutoSchemaCreation = original.AutoSchemaCreation;
		}

		/// <summary>
		/// No original is read here, so TablePrefix, Schema and
		/// AdditionalConnectionStringParameters stay null and ConnectionTimeout stays 0 unless they
		/// are assigned later.
		/// </summary>
		protected MonStandardSqlStoreProviderPrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings): base(originalId, childPrototypes, settings) {
		}
		
		#endregion

		protected override void Fill(TStore newObject) {
			base.Fill(newObject);

			newObject.TablePrefix = TablePrefix;
			newObject.AutoTableCreation = AutoTableCreation;
			newObject.ConnectionTimeout = ConnectionTimeout;
			newObject.AutoIndexCreation = AutoIndexCreation;
			newObject.AdditionalConnectionStringParameters = AdditionalConnectionStringParameters;
			newObject.Schema = Schema;
			newObject.AutoSchemaCreation = AutoSchemaCreation;
		}
		
		#region IMPLEMENTATION

		public int ConnectionTimeout { get; set; }
		public string TablePrefix { get; set; }
		public bool AutoTableCreation { get; set; }
		public bool AutoIndexCreation { get; set; }
		public string AdditionalConnectionStringParameters { get; set; }
		public string Schema { get; set; }
		public bool AutoSchemaCreation { get; set; }
		#endregion		
  }
}
