/*
 * Device contract built on the common device settings and the device tree. It checks which
 * subdevice types, addresses and polling modes it accepts, and parses address text into
 * prototypes. It also creates, copies, moves, deletes and clears its subdevices.
 */
using System;
using System.Collections.Generic;
using Briretec.Mos.Core.Common.Runtime;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataSources.Runtime;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.DataModel.Composer;
using Briretec.Mos.Core.Transactions;
using Newtonsoft.Json;
using NLog;

namespace Briretec.Mos.Core.Devices
{
    public interface IMonDeviceBase : IMonCommonDevice, IMonDeviceTreeObject
    {
        // -------------------- Helpers

        bool IsSupportedSubDeviceType(Type subDeviceType);

        /// <summary>
        /// Turns address text into a prototype using the given settings; the two checks below judge
        /// full addresses, not prototypes.
        /// </summary>
        IMonDataAddressPrototype ParseAddress(string input, MonPrototypeSettings settings);

        bool IsSupportedAddress(IMonDataAddressBase address);

        bool IsProhibitedAddress(IMonDataAddressBase address);

        /// <summary>
        /// Besides the yes or no answer, the out string returns a hint to the caller.
        /// </summary>
        bool IsSupportedPollingMode(MonPollingMode mode, out string hint);

        // -------------------- SubDevice

        void MoveSubDevice(IMonSubDevice subDeviceBase);

        void DeleteSubDevice(IMonSubDevice subDeviceBase);

        void ClearSubDevices();

        IMonSubDevice CreateSubDevice(MonTextId id, Type subDeviceType);

        IMonSubDevice CopySubDevice(MonTextId newId, MonStrongPath path);

        /// <summary>
        /// Batch form of CopySubDevice that takes a list of new ids and a list of source paths and
        /// returns the copies as an array.
        /// </summary>
        IMonSubDevice[] CopySubDevices(IList<MonTextId> newIds, IList<MonStrongPath> paths);

        [JsonIgnore]
        [Metadata.MonIgnoreMetadata]
        bool CanBeLinked { get; }

        IMonSubDevice[] SubDevices { get; }

        /// <summary>
        /// The subdevice types this device offers, kept out of JSON like CanBeLinked.
        /// </summary>
        [JsonIgnore]
        Type[] SubDeviceTypes { get; }
    }
}
