// Plain in-process stand-in for the OPC UA stack: the details of a raw (or modified) history read.
using System;
namespace Opc.Ua
{
    public class ReadRawModifiedDetails : HistoryReadDetails
    {
        public bool IsReadModified { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public uint NumValuesPerNode { get; set; }

        public bool ReturnBounds { get; set; }
    }
}
