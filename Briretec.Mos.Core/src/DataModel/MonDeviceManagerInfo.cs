using System;
using System.Collections.Generic;

using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices;

namespace Briretec.Mos.Core.DataModel
{
    /// <summary>
    /// Device section; groups and devices are references to the manager's collections.
    /// </summary>
    public class MonDeviceManagerInfo : MonObjectTreeManagerInfo, IMonDeviceManagerInfo
    {
        public IEnumerable<IMonDeviceGroup> Groups { get; set; }
        public IEnumerable<IMonPrimaryDevice> Devices { get; set; }

        /// <summary>
        /// Throws ArgumentNullException on a null context before reading the device manager.
        /// </summary>
        public override void Configure([NotNull] IMonContext context)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));

            Groups = context.DeviceManager.Groups;
            Devices = context.DeviceManager.Devices;
        }
    }
}
