/*
 * Lets a device controller expose its address blocks, typed as the base block interface.
 */
using Briretec.Mos.Core.Devices.Runtime.Blocks;
using System.Collections.Generic;

namespace Briretec.Mos.Core.Devices.Runtime.Dispatchers
{
    public interface IMonChunkInterrogator : IMonDeviceControllerBase
    {
        IEnumerable<IMonAddressBlockBase> GetChunks();
    }
}
