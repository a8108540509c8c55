// Plain in-process stand-in for the OPC UA stack: one step of a relative path: a reference type and a target browse name.
namespace Opc.Ua
{
    public class RelativePathElement
    {
        public NodeId ReferenceTypeId { get; set; }

        public bool IsInverse { get; set; }

        public bool IncludeSubtypes { get; set; }

        public QualifiedName TargetName { get; set; }
    }
}
