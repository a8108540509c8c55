// Plain in-process stand-in for the OPC UA server library: creates the aggregate calculators of
// processed history reads (Average, Minimum, Maximum, Range, Count, Start, End, Delta).
using System;

namespace Opc.Ua.Server
{
    public class AggregateManager
    {
        internal AggregateManager(IServerInternal server)
        {
        }

        public AggregateConfiguration GetDefaultConfiguration(NodeId variableId)
        {
            return new AggregateConfiguration
            {
                UseServerCapabilitiesDefaults = true,
                TreatUncertainAsBad = true,
                PercentDataBad = 100,
                PercentDataGood = 100,
                UseSlopedExtrapolation = false
            };
        }

        /// <summary>A calculator for the aggregate, or null when the aggregate is not supported.</summary>
        public IAggregateCalculator CreateCalculator(NodeId aggregateId, DateTime startTime, DateTime endTime,
            double processingInterval, bool stepped, AggregateConfiguration configuration)
        {
            if (aggregateId == null || aggregateId.NamespaceIndex != 0 || aggregateId.IdType != IdType.Numeric)
            {
                return null;
            }

            AggregateCalculator.Kind kind;

            switch ((uint)aggregateId.Identifier)
            {
                case 2342: kind = AggregateCalculator.Kind.Average; break;
                case 2346: kind = AggregateCalculator.Kind.Minimum; break;
                case 2347: kind = AggregateCalculator.Kind.Maximum; break;
                case 2350: kind = AggregateCalculator.Kind.Range; break;
                case 2352: kind = AggregateCalculator.Kind.Count; break;
                case 2357: kind = AggregateCalculator.Kind.Start; break;
                case 2358: kind = AggregateCalculator.Kind.End; break;
                case 2359: kind = AggregateCalculator.Kind.Delta; break;
                default: return null;
            }

            return new AggregateCalculator(kind, startTime, endTime, processingInterval,
                configuration ?? GetDefaultConfiguration(null));
        }
    }
}
