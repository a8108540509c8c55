/*
 * ODBC channel settings: identifier start and end quotes, a text quote, a date-time format, and a
 * limit clause format with its location.
 */
using System.ComponentModel;
using Briretec.Mos.Stores.DataConnectors.Validation;

namespace Briretec.Mos.Stores.DataConnectors
{
   public interface IMonCommonOdbcChannel : IMonCommonDatabaseChannel
   {
      /// <summary>
      /// One constant feeds both DisplayName and the validation attribute, so both show the same
      /// text; it must be const to be an attribute argument.
      /// </summary>
      public const string LimitClauseFormatDisplayName = "Limit Clause Format";

      string StartIdentQuote { get; set; }
      string EndIdentQuote { get; set; }
      string TextQuote { get; set; }
      string DateTimeFormat { get; set; }

      [DisplayName(LimitClauseFormatDisplayName)]
      [MonLimitClauseFormatValidation(LimitClauseFormatDisplayName)]
      string LimitClauseFormat { get; set; }

      MonLimitLocation LimitClauseLocation { get; set; }
   }
}
