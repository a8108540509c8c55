/*
 * Tag write block that also exposes the data addresses it covers.
 */
using System.Collections.Generic;
using Briretec.Mos.Core.DataAddress;

namespace Briretec.Mos.Core.Devices.Runtime
{
    public interface IMonTagWriteBlock : IMonWriteBlock, IMonAwaitingItemData
    {
        IEnumerable<IMonDataAddressPrototype> Addresses { get; }
    }
}
