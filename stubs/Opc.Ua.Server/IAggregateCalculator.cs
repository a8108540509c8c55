// Plain in-process stand-in for the OPC UA server library: computes one aggregate over the processing
// intervals of a history read from the raw values queued into it.
namespace Opc.Ua.Server
{
    public interface IAggregateCalculator
    {
        /// <summary>Queues a raw value (in the time order of the read); false when it lies outside the read.</summary>
        bool QueueRawValue(DataValue value);

        /// <summary>The next finished interval's value; returnPartial also finishes the open intervals.</summary>
        DataValue GetProcessedValue(bool returnPartial);
    }
}
