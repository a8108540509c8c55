/*
 * Gives read-only access to a device manager's groups and primary devices; no member here adds,
 * removes or changes one.
 */
using System.Collections.Generic;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.Devices;

namespace Briretec.Mos.Core.DataModel
{
    public interface IMonDeviceManagerInfo : IMonObjectTreeManagerInfo, IMonSlotIndexHolder
    {
        IEnumerable<IMonDeviceGroup> Groups { get; }

        IEnumerable<IMonPrimaryDevice> Devices { get; }
    }
}
