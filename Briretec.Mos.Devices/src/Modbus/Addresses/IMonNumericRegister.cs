/*
 * Combines the Modbus, byte-block and end-of-block address contracts into a numeric register,
 * adding a bindable MSB flag and a bit index.
 */
using Briretec.Mos.Core.Assembler;
using Briretec.Mos.Core.Misc;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.ComponentModel;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Devices.Common;

namespace Briretec.Mos.Devices.Modbus.Addresses
{
    [Contracts]
    public interface IMonNumericRegister : IMonCommonModbusAddress, IMonCommonByteBlockDataAddress, IMonCommonEobAddress
    {
        [BindableProperty(Index = 21001)]
        bool IsMsb { get; set; }

        /// <summary>
        /// Carries no attribute, so no binding index is declared for it.
        /// </summary>
        uint BitIndex { get; set; }
    }
}
