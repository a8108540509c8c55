/*
 * One REST parameter: a name, a value and its kind.
 */
namespace Briretec.Mos.Stores.DataConnectors
{
   public interface IMonCommonRestParameter
   {
      string Name { get; set; }
      string Value { get; set; }
      MonRestParameterKind Kind { get; set; }
   }
}
