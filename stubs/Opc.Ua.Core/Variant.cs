// Plain in-process stand-in for the OPC UA stack: a value of any OPC UA built-in type.
namespace Opc.Ua
{
    public struct Variant
    {
        public static readonly Variant Null = new Variant(null);

        public Variant(object value)
        {
            Value = value;
        }

        public object Value { get; set; }

        public override string ToString() => Value?.ToString() ?? "(null)";
    }
}
