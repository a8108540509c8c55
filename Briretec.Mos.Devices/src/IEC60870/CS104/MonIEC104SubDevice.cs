/*
 * Defines the sealed IEC 60870-5-104 sub-device object, which fits into the generic IEC 60870
 * sub-device base by supplying three hooks: the prototype it snapshots to, the runtime object that
 * does its work, and its default for reads. Its two protected constructors cover fresh creation in
 * a context and rebuilding from an id, a stamp and child sub-devices.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Devices.IEC60870.Runtime;
using Briretec.Mos.Devices.Metadata;
using System.ComponentModel;

namespace Briretec.Mos.Devices.IEC60870.CS104
{
    /// <summary>Субустройство, работающее по протоколу IEC 60870-5-104.</summary>
    [DisplayName("IEC 60870-5-104 Sub Device"), MonObjectMetadata(typeof(MonDeviceMetadata), null, "FullIec60870PPropertiesOrder")]
    public sealed class MonIEC104SubDevice : MonIEC60870SubDevice<MonIEC104PrimaryDevice, MonIEC104SubDevicePrototype, IMonRuntimeIEC104SubDevice>, IMonIEC104SubDevice, IMonIEC104Device, IMonIEC60870Device, IMonEventDevice, IMonDeviceBase, IMonCommonDevice, IMonDeviceTreeObject, IMonSummaryTrackingObject, IMonProvideObjectMetaInfo, IMonContextDependent, IMonTrackingHelper, IMonTrackingObject, INotifyPropertyChanged, IMonHierarchicalNode<IMonTrackingObject>, IMonHierarchicalNode<IMonPropertyReferenceInfo>, IMonSlotIndexHolder, IMonTextIdObject, IMonUniqueObject<MonTextId>, IMonNotifyPropertyChanging, IMonIndexInfoProvider, IMonHierarchicalNode<IMonSubDevice>, IMonPathPublisher, IMonPathObserver, IMonCommonEventDevice, IMonCommonIEC60870Device, IMonIEC60870SubDevice, IMonSubDevice, IMonCommonSubDevice, IMonCommonIEC60870SubDevice, IMonCommonIEC104SubDevice, IMonCommonIEC104Device
    {
        /// <summary>
        /// Each call builds a new MonIEC104SubDevicePrototype from this object. When the parent is
        /// an IEC 60870 primary device, that constructor also copies the parent channel's
        /// originator address.
        /// </summary>
        public override MonIEC104SubDevicePrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonIEC104SubDevicePrototype(this, settings);
        }

        /// <summary>
        /// Returns false, so this kind of sub-device reports reads as disabled by default.
        /// </summary>
        protected sealed override bool DefaultEnableReads
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Создает инстанс <see cref="T:Briretec.Mos.Core.Devices.SubDevice.IMonRuntimeSubDevice"/> для данного субустройства.
        /// </summary>
        /// <returns>Созданный инстанс</returns>
        protected override IMonRuntimeIEC104SubDevice GetRuntimeInstanceImpl()
        {
            // The runtime object is not constructed here. MonRuntimeFactory resolves it from the
            // runtime interface and this concrete type, and this object is passed as its source.
            return MonRuntimeFactory.CreateInstance<IMonRuntimeIEC104SubDevice, MonIEC104SubDevice>(this);
        }

        /// <summary>Конструктор для создания новых объектов.</summary>
        /// <param name="context">Контекст объекта.</param>
        /// <param name="id">Текстовый идентификатор объекта.</param>
        /// <param name="options">Параметры создания объекта.</param>
        protected MonIEC104SubDevice(IMonContext context, MonTextId id, MonInstanceOptions options)
            : base(context, id, options)
        {
        }

        /// <summary>Конструктор для десериализации.</summary>
        /// <param name="id">Текстовый идентификатор объекта.</param>
        /// <param name="stamp">Штамп с информацией о создании и последних внесенных изменениях.</param>
        /// <param name="subDevices">Только для конструкта от непосредственного прототипа.</param>
        protected MonIEC104SubDevice(MonTextId id, MonObjectStamp stamp, IMonIEC60870SubDevice[] subDevices)
            : base(id, stamp, subDevices)
        {
        }
    }
}
