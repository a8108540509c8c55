// Plain in-process stand-in for the OPC UA stack: a path of browse names from a starting node.
namespace Opc.Ua
{
    public class RelativePath
    {
        public RelativePathElementCollection Elements { get; set; } = new RelativePathElementCollection();
    }
}
