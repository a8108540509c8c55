/*
 * REST channel holding shared headers: AddHeader returns an IMonRestSharedHeader, and
 * RemoveHeaders takes either an index and count or an array of headers.
 */
namespace Briretec.Mos.Stores.DataConnectors
{
   public interface IMonRestChannel : IMonTcpConnectorChannel, IMonCommonRestChannel
   {
      IMonRestSharedHeader AddHeader(string header, string text);
      void RemoveHeaders(int index, int count);
      void RemoveHeaders(IMonRestSharedHeader[] headers);
      IMonRestSharedHeader[] Headers { get; }
   }
}
