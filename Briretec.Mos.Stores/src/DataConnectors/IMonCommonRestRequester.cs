/*
 * REST requester that combines custom query template and file requester settings and adds an
 * endpoint and an HTTP method.
 */
namespace Briretec.Mos.Stores.DataConnectors
{
   using System.ComponentModel;
   using Briretec.Mos.Core.Devices.SubDevice;
   using Briretec.Mos.Core.Validation;

   public interface IMonCommonRestRequester : IMonCommonCustomQueryTemplate, IMonCommonAbstractFileRequester
   {
      public const string ENDPOINT_DISPLAY_NAME = "Endpoint";

      /// <summary>
      /// Passes UriKind.Relative, the framework's kind for a URI without scheme or host, to the
      /// endpoint check.
      /// </summary>
      [MonUriValidation(ENDPOINT_DISPLAY_NAME, System.UriKind.Relative)]
      string Endpoint { get; set; }

      [DisplayName("HTTP Method")]
      MonRestRequestMethod HttpMethod { get; set; }
   }
}
