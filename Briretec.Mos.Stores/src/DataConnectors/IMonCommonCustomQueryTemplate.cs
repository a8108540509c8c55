/*
 * Requester whose Template string is checked by a Scriban query template validation attribute.
 */
using Briretec.Mos.Stores.DataConnectors.Validation;

namespace Briretec.Mos.Stores.DataConnectors
{
   public interface IMonCommonCustomQueryTemplate : IMonCommonAbstractRequester
   {
      /// <summary>
      /// Const because attribute arguments must be compile-time constants in C#.
      /// </summary>
      public const string TEMPLATE_DISPLAY_NAME = "Template";

      [MonScribanQueryTemplateValidation(TEMPLATE_DISPLAY_NAME)]
      string Template { get; set; }
   }
}
