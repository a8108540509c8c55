/*
 * Extends the credential and SSL settings of IMonCommonSecurityPlugin with the host, port and
 * database name of a database server.
 */
namespace Briretec.Mos.Stores.Common
{
   using Newtonsoft.Json;
   using Briretec.Mos.Core;
   using Briretec.Mos.Core.ObjectModel;

   public interface IMonCommonDatabasePlugin : IMonCommonSecurityPlugin
   {
      string Host { get; set; }
      int Port { get; set; }
      string Database { get; set; }
   }
}
