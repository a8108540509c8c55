// Plain in-process stand-in for the OPC UA stack: one node to browse and the references wanted.
namespace Opc.Ua
{
    internal class BrowseDescription
    {
        public NodeId NodeId { get; set; }

        public BrowseDirection BrowseDirection { get; set; }

        public NodeId ReferenceTypeId { get; set; }

        public bool IncludeSubtypes { get; set; }

        /// <summary>A NodeClass mask; 0 means all classes.</summary>
        public uint NodeClassMask { get; set; }
    }
}
