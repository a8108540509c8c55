// Plain in-process stand-in for the OPC UA stack: the Opc.Ua.Export namespace that the project
// imports. UANodeSet is the stack's exported node set (namespaces and nodes of an address space); the
// project reads or writes none, so the stand-in only holds the namespace URIs.
namespace Opc.Ua.Export
{
    public class UANodeSet
    {
        public string[] NamespaceUris { get; set; }
    }
}
