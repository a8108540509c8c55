// Plain in-process stand-in for the OPC UA stack: the low and high limit of a value (engineering units range).
namespace Opc.Ua
{
    public class Range
    {
        public double Low { get; set; }

        public double High { get; set; }
    }
}
