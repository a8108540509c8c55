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
    /// Прототип адреса логического значения мониторинга протокола IEC60870
    /// </summary>
    public sealed class MonBooleanValueMonitorAddressPrototype : MonValueMonitorAddressPrototype<MonBooleanValueMonitorAddress>
    {
        /// <summary>
        /// Конструктор нового прототипа
        /// </summary>
        /// <param name="settings">Настройки</param>
        public MonBooleanValueMonitorAddressPrototype(
            MonPrototypeSettings settings)
            : base(Array.Empty<IMonObjectPrototype>(), settings, MonDataType.Boolean, MonMonitorASDUType.M_SP)
        { }
        /// <summary>
        /// Конструктор нового прототипа
        /// </summary>
        /// <param name="settings">Настройки</param>
        /// <param name="asduType">Тип функционального блока информационного объекта</param>
        public MonBooleanValueMonitorAddressPrototype(
            MonPrototypeSettings settings,
            MonMonitorASDUType asduType)
            : base(Array.Empty<IMonObjectPrototype>(), settings, MonDataType.Boolean, asduType)
        { }
        /// <summary>
        /// Конструктор для создания прототипа на основе существующего типового объекта
        /// </summary>
        /// <param name="original">Адрес-прототип - оригинал</param>
        /// <param name="settings">Настройки</param>
        internal MonBooleanValueMonitorAddressPrototype(
            MonBooleanValueMonitorAddress original,
            MonPrototypeSettings settings)
            : base(original, settings)
        { }
        /// <summary>
        /// Конструктор для создания прототипа на основе описания
        /// </summary>
        [JsonConstructor]
        private MonBooleanValueMonitorAddressPrototype(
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
            trigger.TurnOffIf(() => !(prot is MonBooleanValueMonitorAddressPrototype));
        }

        protected override MonBooleanValueMonitorAddress CreateObject(
            MonTag owner,
            MonSingleId newId,
            MonInstanceOptions options)
        {
            var typeObj = new MonBooleanValueMonitorAddress(owner.Context, options);
            owner.SetDataAddressCore(typeObj, DataType);
            return typeObj;
        }
    }
}
