using System.Collections.Generic;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Security.Auth;

namespace Briretec.Mos.Core.DataModel
{
    public interface IMonDeviceManagerInfo : IMonObjectTreeManagerInfo, IMonSlotIndexHolder
    {
        IEnumerable<IMonDeviceGroup> Groups { get; }

        IEnumerable<IMonPrimaryDevice> Devices { get; }
    }
}
