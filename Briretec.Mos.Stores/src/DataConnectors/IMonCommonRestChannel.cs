/*
 * REST channel settings over TCP that add an operation mode.
 */
namespace Briretec.Mos.Stores.DataConnectors
{
   public interface IMonCommonRestChannel : IMonCommonTcpConnectorChannel
   {
      MonRestChannelOperationMode OperationMode { get; set; }
   }
}
