using System;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Devices.IEC60870.Addresses;
using Briretec.Mos.Devices.IEC60870.Addresses.Control;
using Briretec.Mos.Devices.IEC60870.Addresses.Monitor;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.ObjectModel;
using Newtonsoft.Json;

namespace Briretec.Mos.Devices.IEC60870.CS104
{
    ///<summary>Генератор инстансов для класса субустройств по протоколу IEC 60870-5-104</summary>
    public sealed class MonIEC104SubDevicePrototype : MonIEC60870SubDevicePrototype<MonIEC104PrimaryDevice, MonIEC104SubDevice>, IMonIEC104SubDevicePrototype, IMonIEC104DevicePrototype, IMonIEC60870DevicePrototype, IMonEventDevicePrototype, IMonDevicePrototype, IMonCommonDevice, IMonObjectPrototype, ICloneable, IMonCommonEventDevice, IMonCommonIEC60870Device, IMonIEC60870SubDevicePrototype, IMonSubDevicePrototype, IMonCommonSubDevice, IMonCommonIEC60870SubDevice, IMonCommonIEC104SubDevice, IMonCommonIEC104Device
    {
        /// <summary>Конструктор прототипа.</summary>
        /// <param name="original">Оригинальный объект который не стоит использовать как генератор.</param>
        /// <param name="settings">Настройки для создаваемого прототипа.</param>
        public MonIEC104SubDevicePrototype(MonIEC104SubDevice original, MonPrototypeSettings settings) : base(original, settings)
        {
            // A sub-device shares the link of its channel, so its commands carry the channel's
            // originator address.
            if (original.GetParent() is IMonIEC60870PrimaryDevice channel)
            {
                OriginatorAddress = channel.OriginatorAddress;
            }
        }

        /// <summary>
        /// The originator address of the channel when the prototype was taken; it is not stored.
        /// </summary>
        [JsonIgnore]
        public int OriginatorAddress { get; }

        /// <summary>Десериализационный конструктор.</summary>
        /// <param name="originalId">Уникальный текстовый идентификатор объекта, для которого был сделан данный прототип.</param>
        /// <param name="childPrototypes">Прототипы для чайлдов оригинального объекта, для которого был сделан данный объект.</param>
        /// <param name="settings">Настройки для создаваемого прототипа.</param>
        [JsonConstructor]
        private MonIEC104SubDevicePrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings) : base(originalId, childPrototypes, settings)
        {
        }

        /// <summary>Создает объект-экземпляр класса <see cref="T:Briretec.Mos.Core.Devices.IMonDevice"/> соответствующий данному прототипу.</summary>
        /// <param name="owner">Владелец для создаваемого объекта.</param>
        /// <param name="newId">Текстовый идентификатор создаваемого объекта.</param>
        /// <param name="options">Параметры создания объекта.</param>
        /// <returns>Созданный объект.</returns>
        protected override MonIEC104SubDevice CreateObject(MonIEC104PrimaryDevice owner, MonTextId newId, MonInstanceOptions options)
        {
            // The owner primary device creates the sub-device through its internal interface, so
            // the new object is created by, and attached to, that owner.
            return ((IMonDeviceBaseInternal)owner).CreateSubDevice<MonIEC104SubDevice>(newId, options);
        }
    }
}
