/*
 * Database connector settings: all database plugin and security members, plus a QueryTemplate
 * string.
 */
namespace Briretec.Mos.Stores.Connectors
{
   using Common;

   public interface IMonCommonDatabaseConnector : IMonCommonSecurityPlugin, IMonCommonDatabasePlugin
   {
      string QueryTemplate { get; set; }
   }
}
