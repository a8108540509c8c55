// Plain in-process stand-in for the OPC UA stack: the node ids of standard objects the address space
// and the history aggregates use.
namespace Opc.Ua
{
    public static class ObjectIds
    {
        public static readonly NodeId RootFolder = new NodeId(84);
        public static readonly NodeId ObjectsFolder = new NodeId(85);
        public static readonly NodeId TypesFolder = new NodeId(86);
        public static readonly NodeId ViewsFolder = new NodeId(87);
        public static readonly NodeId Server = new NodeId(2253);

        public static readonly NodeId AggregateFunction_Average = new NodeId(2342);
        public static readonly NodeId AggregateFunction_Minimum = new NodeId(2346);
        public static readonly NodeId AggregateFunction_Maximum = new NodeId(2347);
        public static readonly NodeId AggregateFunction_Range = new NodeId(2350);
        public static readonly NodeId AggregateFunction_Count = new NodeId(2352);
        public static readonly NodeId AggregateFunction_Start = new NodeId(2357);
        public static readonly NodeId AggregateFunction_End = new NodeId(2358);
        public static readonly NodeId AggregateFunction_Delta = new NodeId(2359);
    }
}
