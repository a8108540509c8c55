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
    /// Прототип адреса масштабированного значения мониторинга протокола IEC60870
    /// </summary>
    public sealed class MonShortValueMonitorAddressPrototype : MonValueMonitorAddressPrototype<MonShortValueMonitorAddress>
    {
        /// <summary>
        /// Конструктор нового прототипа
        /// </summary>
        /// <param name="settings">Настройки</param>
        public MonShortValueMonitorAddressPrototype(
            MonPrototypeSettings settings)
            : base(Array.Empty<IMonObjectPrototype>(), settings, MonDataType.Int, MonMonitorASDUType.M_ME_SV)
        { }
        /// <summary>
        /// Конструктор нового прототипа
        /// </summary>
        /// <param name="settings">Настройки</param>
        /// <param name="asduType">Тип функционального блока информационного объекта</param>
        public MonShortValueMonitorAddressPrototype(
            MonPrototypeSettings settings,
            MonMonitorASDUType asduType)
            : base(Array.Empty<IMonObjectPrototype>(), settings, MonDataType.Int, asduType)
        { }
        /// <summary>
        /// Конструктор для создания прототипа на основе существующего типового объекта
        /// </summary>
        /// <param name="original">Адрес-прототип - оригинал</param>
        /// <param name="settings">Настройки</param>
        internal MonShortValueMonitorAddressPrototype(
            MonShortValueMonitorAddress original,
            MonPrototypeSettings settings)
            : base(original, settings)
        { }
        /// <summary>
        /// Конструктор для создания прототипа на основе описания
        /// </summary>
        [JsonConstructor]
        private MonShortValueMonitorAddressPrototype(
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
            trigger.TurnOffIf(() => !(prot is MonShortValueMonitorAddressPrototype));
        }

        protected override MonShortValueMonitorAddress CreateObject(
            MonTag owner,
            MonSingleId newId,
            MonInstanceOptions options)
        {
            var typeObj = new MonShortValueMonitorAddress(owner.Context, options);
            owner.SetDataAddressCore(typeObj, DataType);
            return typeObj;
        }
    }
}
