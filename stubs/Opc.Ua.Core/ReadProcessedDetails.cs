// Plain in-process stand-in for the OPC UA stack: the details of a processed (aggregated) history read.
using System;
namespace Opc.Ua
{
    public class ReadProcessedDetails : HistoryReadDetails
    {
        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public double ProcessingInterval { get; set; }

        public NodeIdCollection AggregateType { get; set; } = new NodeIdCollection();

        public AggregateConfiguration AggregateConfiguration { get; set; } = new AggregateConfiguration();
    }
}
