/*
 * ODBC channel runtime contract that adds SetupDatabase, which takes expression display options.
 */
namespace Briretec.Mos.Stores.DataConnectors
{
   using Briretec.Mos.Stores.DataConnectors.Addresses;

   public interface IMonOdbcChannel : IMonDatabaseChannel, IMonCommonOdbcChannel
   {
      void SetupDatabase(IMonExpressionDisplayOptions options);
   }
}
