/*
 * Defines a connector address part that holds a tag key and value, together with the data type of
 * that value.
 */
namespace Briretec.Mos.Stores.Connectors
{
   using Newtonsoft.Json;
   using Core.DataAddress;

   /// <summary>
   /// The enum is backed by long, and implicit numbering gives String 0 and Number 1, so reordering
   /// the members changes the stored numbers.
   /// </summary>
   public enum MonDatabaseConnectorTupleDataType : long
   {
      String,
      Number,
   }

   public interface IMonCommonDatabaseConnectorTagAddressTuple : IMonCommonDataAddressPart
   {
      string TagKey { get; set; }
      string TagValue { get; set; }
      MonDatabaseConnectorTupleDataType TupleType { get; set; }

      /// <summary>
      /// Get-only and ignored by JSON, so it is never written to or read from serialized data.
      /// </summary>
      [JsonIgnore] bool CanEditTupleType { get; }
   }
}
