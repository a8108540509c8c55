// Plain in-process stand-in for the OPC UA stack: a starting node and a relative path to translate into node ids.
namespace Opc.Ua
{
    public class BrowsePath
    {
        public NodeId StartingNode { get; set; }

        public RelativePath RelativePath { get; set; } = new RelativePath();
    }
}
