// Plain in-process stand-in for the OPC UA stack: a structure passed by reference in its body
// (no encoding in-process).
namespace Opc.Ua
{
    public class ExtensionObject
    {
        public ExtensionObject()
        {
        }

        public ExtensionObject(object body)
        {
            Body = body;
        }

        public object Body { get; set; }

        public static bool IsNull(ExtensionObject extension) => extension == null || extension.Body == null;
    }
}
