/*
 * Internal device contract adding CreateSubDevice, which takes a non-null text id and non-null
 * instance options and returns T.
 */
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Devices
{
    internal interface IMonDeviceBaseInternal : IMonDeviceBase, IMonHierarchicalNodeInternal<MonTextId, IMonSubDevice>
    {
        T CreateSubDevice<T>([NotNull] MonTextId id, [NotNull] MonInstanceOptions options);
    }
}
