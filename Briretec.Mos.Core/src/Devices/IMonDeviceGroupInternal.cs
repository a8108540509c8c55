/*
 * Internal group contract whose CreateDeviceInternal, unlike the public CreateDevice, also takes
 * instance options and requires a non-null id.
 */
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.Devices
{
    internal interface IMonDeviceGroupInternal : IMonDeviceGroup, IMonHierarchicalNodeInternal<MonTextId, IMonPrimaryDevice>
    {
        T CreateDeviceInternal<T>([NotNull] MonTextId id, MonInstanceOptions options) where T : IMonPrimaryDevice;
    }
}
