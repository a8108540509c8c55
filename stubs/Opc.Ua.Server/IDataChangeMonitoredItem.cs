// Plain in-process stand-in for the OPC UA server library: a monitored item that reports the changes
// of one attribute.
namespace Opc.Ua.Server
{
    public interface IDataChangeMonitoredItem : IMonitoredItem
    {
        uint AttributeId { get; }

        NumericRange IndexRange { get; }

        QualifiedName DataEncoding { get; }

        void QueueValue(DataValue value, ServiceResult error);
    }
}
