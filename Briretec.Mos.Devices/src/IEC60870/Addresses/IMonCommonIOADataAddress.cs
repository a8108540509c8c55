/*
 * Adds an information object address to the common data address contract, bounded by a Range
 * attribute between two IecConst limits.
 */
using Briretec.Mos.Core.Assembler;
using Briretec.Mos.Core.Misc;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.ComponentModel;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Devices.IEC60870.Addresses
{
    using Briretec.Mos.Core.DataAddress;

    [Contracts]
    public interface IMonCommonIOADataAddress: IMonCommonDataAddress
    {
        [BindableProperty(Index = 20)]
        [Range(MinValue = IecConst.MinIoAddressValue, MaxValue = IecConst.Max3OctetsIoAddressValue)]
    uint IOA { get; set; }
    }
}
