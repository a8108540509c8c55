/*
 * Extends requester prototypes for database channels with the SQL table settings: schema, table
 * name, row limit, sort order and write method. The values are read from an existing requester
 * when the prototype is made. Fill writes them back after every inherited setting.
 */
using Briretec.Mos.Core.Common;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Stores.DataConnectors
{
    [MonAutoPrototype]
    public abstract class MonSqlRequesterPrototype<TOrigin> : MonAbstractRequesterPrototype<IMonDatabaseChannel, TOrigin>, IMonSqlRequesterPrototype
        where TOrigin : IMonSqlRequester
    {
        protected MonSqlRequesterPrototype(TOrigin original, MonPrototypeSettings settings)
          : base(original, settings)
        {
            // These assignments run after the base constructor, so the inherited settings are
            // already copied.
            Schema = original.Schema;
            TableName = original.TableName;
            Limit = original.Limit;
            SortOrder = original.SortOrder;
            WriteMethod = original.WriteMethod;
        }

        protected MonSqlRequesterPrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings)
          : base(originalId, childPrototypes, settings)
        {

        }

        protected override void Fill(TOrigin newObject)
        {
            base.Fill(newObject);
            newObject.Schema = Schema;
            newObject.TableName = TableName;
            newObject.Limit = Limit;
            newObject.SortOrder = SortOrder;
            newObject.WriteMethod = WriteMethod;
        }

        public string Schema { get; set; }
        public string TableName { get; set; }
        /// <summary>
        /// Limit is copied as is; no range is checked here.
        /// </summary>
        public int Limit { get; set; }
        public MonSortOrder SortOrder { get; set; }
        public MonSqlWriteMethod WriteMethod { get; set; }
    }
}
