/*
 * Declares only the credential settings, with the same names and types as the credential members
 * of IMonCommonSecurityPlugin.
 */
namespace Briretec.Mos.Stores.Common
{
   using Newtonsoft.Json;
   using Briretec.Mos.Core.ObjectModel;

   public interface IMonCommonSecureDriver
   {
      bool UseCredentials { get; set; }
      string Username { get; set; }
      string Password { get; set; }

   }
}
