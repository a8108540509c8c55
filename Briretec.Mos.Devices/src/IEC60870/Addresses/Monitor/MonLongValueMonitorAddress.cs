using System;
using Briretec.Common.Utils;
#if server
using Briretec.Mos.Compiler;
#endif
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Tags;

using Newtonsoft.Json;

namespace Briretec.Mos.Devices.IEC60870.Addresses.Monitor
{
    /// <summary>
    /// Адрес значения интегральной суммы мониторинга протокола IEC60870
    /// </summary>
    [Serializable]
    public sealed class MonLongValueMonitorAddress : MonValueMonitorAddress<MonLongValueMonitorAddressPrototype>
    {
        /// <inheritdoc />
        public override MonLongValueMonitorAddressPrototype GetKnownPrototype(
            MonPrototypeSettings settings)
        {
            return new MonLongValueMonitorAddressPrototype(this, settings);
        }

        /// <summary>
        /// Creates the address with its data type and ASDU type by default; the prototype then sets
        /// the values it carries.
        /// </summary>
        internal MonLongValueMonitorAddress(IMonContext context, MonInstanceOptions options)
            : base(context, MonDataType.Long, MonMonitorASDUType.M_IT, options)
        {
        }

        /// <summary>
        /// Конструктор для создания адреса на основе описания
        /// </summary>
        [JsonConstructor]
        protected MonLongValueMonitorAddress(MonObjectStamp stamp, MonDataType dataType, MonMonitorASDUType typeId) : base(stamp, dataType, typeId)
        {
        }
    }
}
