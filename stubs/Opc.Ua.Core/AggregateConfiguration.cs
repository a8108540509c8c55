// Plain in-process stand-in for the OPC UA stack: the settings aggregate calculations use.
namespace Opc.Ua
{
    public class AggregateConfiguration
    {
        public bool UseServerCapabilitiesDefaults { get; set; }

        public bool TreatUncertainAsBad { get; set; }

        public byte PercentDataBad { get; set; }

        public byte PercentDataGood { get; set; }

        public bool UseSlopedExtrapolation { get; set; }
    }
}
