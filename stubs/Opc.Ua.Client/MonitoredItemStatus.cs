// Plain in-process stand-in for the OPC UA client library: what the server made of a monitored item
// (its id and error).
namespace Opc.Ua.Client
{
    public class MonitoredItemStatus
    {
        /// <summary>The server's id of the item; 0 while it is not created.</summary>
        public uint Id { get; private set; }

        public bool Created => Id != 0;

        /// <summary>The error of the last create or modify; null when it succeeded.</summary>
        public ServiceResult Error { get; private set; }

        /// <summary>The client handle sent with the create request; 0 before one was sent.</summary>
        public uint ClientHandle { get; private set; }

        internal void SetCreateResult(MonitoredItemCreateRequest request, MonitoredItemCreateResult result)
        {
            ClientHandle = request.RequestedParameters.ClientHandle;

            if (StatusCode.IsBad(result.StatusCode))
            {
                Id = 0;
                Error = new ServiceResult(result.StatusCode);
                return;
            }

            Id = result.MonitoredItemId;
            Error = null;
        }

        internal void SetModifyResult(MonitoredItemModifyRequest request, MonitoredItemModifyResult result)
        {
            if (StatusCode.IsBad(result.StatusCode))
            {
                Error = new ServiceResult(result.StatusCode);
                return;
            }

            Error = null;
            ClientHandle = request.RequestedParameters.ClientHandle;
        }

        internal void SetDeleted()
        {
            Id = 0;
        }
    }
}
