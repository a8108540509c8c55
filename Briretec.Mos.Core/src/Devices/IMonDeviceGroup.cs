/*
 * Public contract for a group of primary devices: it creates devices by id and type, copies them
 * from prototype paths, deletes, clears and moves them, and lists them through Devices.
 */
using System;
using System.Collections.Generic;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Devices
{
    public interface IMonDeviceGroup : IMonDeviceTreeObject, IMonHierarchicalNode<IMonPrimaryDevice>
    {
        TDevice CreateDevice<TDevice>(MonTextId id) where TDevice : IMonPrimaryDevice;

        IMonPrimaryDevice CreateDevice(MonTextId id, Type deviceType);

        IMonPrimaryDevice CopyDevice(MonTextId id, MonStrongPath devicePrototype);

        /// <summary>
        /// CopyDevices is the batch form of CopyDevice, with ids and prototype paths passed as two
        /// separate non-null lists.
        /// </summary>
        IMonPrimaryDevice[] CopyDevices([NotNull] IList<MonTextId> deviceIds, [NotNull] IList<MonStrongPath> devicePaths);

        void DeleteDevice([NotNull] IMonPrimaryDevice device);

        void DeleteDevices([NotNull] IList<IMonPrimaryDevice> devices);

        void ClearDevices();

        void MoveDevice([NotNull] IMonPrimaryDevice targetDevice);

        IMonPrimaryDevice[] Devices { get; }
    }
}
