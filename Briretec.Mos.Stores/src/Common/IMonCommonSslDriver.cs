/*
 * Declares only the SSL settings of IMonCommonSecurityPlugin with identical names and types, so
 * one implicit property in a class can satisfy both interfaces.
 */
namespace Briretec.Mos.Stores.Common
{
   using Briretec.Mos.Core.Security;
   using Newtonsoft.Json;

   public interface IMonCommonSslDriver
   {
      bool UseSsl { get; set; }
      MonSslVerificationMode SslVerificationMode { get; set; }
      MonX509Bundle CustomCaCertificate { get; set; }
   }
}
