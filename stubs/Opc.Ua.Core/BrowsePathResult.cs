// Plain in-process stand-in for the OPC UA stack: the targets of one browse path.
namespace Opc.Ua
{
    public class BrowsePathResult
    {
        public StatusCode StatusCode { get; set; }

        public BrowsePathTargetCollection Targets { get; set; } = new BrowsePathTargetCollection();
    }
}
