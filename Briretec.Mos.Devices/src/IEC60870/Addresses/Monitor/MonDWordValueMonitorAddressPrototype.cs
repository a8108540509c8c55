using System;
using Briretec.Common.Utils;
#if server
using Briretec.Mos.Compiler;
#endif
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Tags;
using Newtonsoft.Json;

namespace Briretec.Mos.Devices.IEC60870.Addresses.Monitor
{
    /// <summary>
    /// Прототип адреса битовой строки мониторинга протокола IEC60870
    /// </summary>
    public sealed class MonDWordValueMonitorAddressPrototype : MonValueMonitorAddressPrototype<MonDWordValueMonitorAddress>
    {
        /// <summary>
        /// Конструктор нового прототипа
        /// </summary>
        /// <param name="settings">Настройки</param>
        public MonDWordValueMonitorAddressPrototype(
            MonPrototypeSettings settings)
            : base(Array.Empty<IMonObjectPrototype>(), settings, MonDataType.DWord, MonMonitorASDUType.M_BO)
        { }
        /// <summary>
        /// Конструктор нового прототипа
        /// </summary>
        /// <param name="settings">Настройки</param>
        /// <param name="asduType">Тип функционального блока информационного объекта</param>
        public MonDWordValueMonitorAddressPrototype(
            MonPrototypeSettings settings,
            MonMonitorASDUType asduType)
            : base(Array.Empty<IMonObjectPrototype>(), settings, MonDataType.DWord, asduType)
        { }
        /// <summary>
        /// Конструктор для создания прототипа на основе существующего типового объекта
        /// </summary>
        /// <param name="original">Адрес-прототип - оригинал</param>
        /// <param name="settings">Настройки</param>
        internal MonDWordValueMonitorAddressPrototype(
            MonDWordValueMonitorAddress original,
            MonPrototypeSettings settings)
            : base(original, settings)
        { }
        /// <summary>
        /// Конструктор для создания прототипа на основе описания
        /// </summary>
        [JsonConstructor]
        private MonDWordValueMonitorAddressPrototype(
            IMonObjectPrototype[] childPrototypes,
            MonPrototypeSettings settings,
            MonDataType dataType,
            MonMonitorASDUType asduType)
            : base(childPrototypes, settings, dataType, asduType)
        { }

        /// <inheritdoc />
        protected override void EqualsCore(
            IMonDataAddressPrototype prot,
            MonImmutableFalse trigger)
        {
            base.EqualsCore(prot, trigger);
            trigger.TurnOffIf(() => !(prot is MonDWordValueMonitorAddressPrototype));
        }

        protected override MonDWordValueMonitorAddress CreateObject(
            MonTag owner,
            MonSingleId newId,
            MonInstanceOptions options)
        {
            var typeObj = new MonDWordValueMonitorAddress(owner.Context, options);
            owner.SetDataAddressCore(typeObj, DataType);
            return typeObj;
        }
    }
}
