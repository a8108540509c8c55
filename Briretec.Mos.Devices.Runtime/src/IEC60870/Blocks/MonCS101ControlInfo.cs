using Briretec.Mos.Devices.IEC60870.Addresses;
using Briretec.Mos.Devices.IEC60870.Addresses.Control;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Blocks
{
    /// <summary>
    /// The qualifier bytes that close a command or parameter object written to an address.
    /// </summary>
    public class MonCS101ControlInfo
    {
        public MonCS101ControlInfo(IMonIOADataAddressPrototype address)
        {
            Address = address;
        }

        public IMonIOADataAddressPrototype Address { get; }

        /// <summary>
        /// Qualifier of a set-point command (QOS): the select bit (0x80) for a select, 0 for an
        /// execute.
        /// </summary>
        public byte COI()
        {
            return (byte) (Address is IMonControlDataAddressPrototype control && control.Option == MonControlASDUOption.Select ? 0x80 : 0);
        }

        /// <summary>
        /// Qualifier of a parameter of measured values (QPM): kind 1, the threshold value.
        /// </summary>
        public byte QPM()
        {
            return 1;
        }
    }
}
