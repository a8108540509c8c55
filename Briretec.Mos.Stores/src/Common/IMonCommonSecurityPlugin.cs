/*
 * Gathers the security settings that database plugins, remote store providers and connectors
 * inherit: a credentials switch with user name and password, and an SSL switch with its
 * verification mode and a custom CA certificate bundle.
 */
namespace Briretec.Mos.Stores.Common
{
   using Newtonsoft.Json;
   using Briretec.Mos.Core;
   using Briretec.Mos.Core.ObjectModel;
   using Briretec.Mos.Core.Security;

   public interface IMonCommonSecurityPlugin
   {
      bool UseCredentials { get; set; }
      string Username { get; set; }
      string Password { get; set; }
      bool UseSsl { get; set; }
      MonSslVerificationMode SslVerificationMode { get; set; }
      MonX509Bundle CustomCaCertificate { get; set; }
   }
}
