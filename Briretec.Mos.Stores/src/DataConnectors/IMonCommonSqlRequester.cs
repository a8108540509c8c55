/*
 * SQL requester settings: schema, table name, a Limit count, sort order and write method, on top
 * of the common requester settings.
 */
namespace Briretec.Mos.Stores.DataConnectors
{
   using Briretec.Mos.Core.Common;

   public interface IMonCommonSqlRequester : IMonCommonAbstractRequester
   {
      string Schema { get; set; }
      string TableName { get; set; }
      int Limit { get; set; }
      MonSortOrder SortOrder { get; set; }
      MonSqlWriteMethod WriteMethod { get; set; }
   }
}
