/*
 * One header shared by a REST channel: the header name and its text.
 */
namespace Briretec.Mos.Stores.DataConnectors
{
   public interface IMonCommonRestSharedHeader
   {
      string Header { get; set; }
      string Text { get; set; }
   }
}
