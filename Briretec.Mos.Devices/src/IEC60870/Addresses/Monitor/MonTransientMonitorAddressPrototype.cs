/*
 * Describes how transient-option monitor addresses are built for IEC 60870 tags. The public
 * constructors fix the option to Transient and use the Boolean data type, with M_ST as the ASDU
 * type unless another one is given. EqualsCore keeps the base comparison and adds a class check.
 * CreateObject creates the address in the owner tag's context and attaches it to that tag with the
 * prototype's data type before returning it.
 */
using System;

using Briretec.Mos.Core;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Tags;
using Briretec.Common;
using Briretec.Common.Utils;

using Newtonsoft.Json;

namespace Briretec.Mos.Devices.IEC60870.Addresses.Monitor
{
    public sealed class MonTransientMonitorAddressPrototype
        : MonMonitorDataAddressPrototype<MonTransientMonitorAddress>
    {
        public MonTransientMonitorAddressPrototype(MonPrototypeSettings settings)
            : base(Array.Empty<IMonObjectPrototype>(), settings, MonDataType.Boolean,
                MonMonitorASDUType.M_ST, MonMonitorASDUOption.Transient)
        { }

        public MonTransientMonitorAddressPrototype(
            MonPrototypeSettings settings, MonMonitorASDUType asduType)
            : base(Array.Empty<IMonObjectPrototype>(), settings, MonDataType.Boolean,
                asduType, MonMonitorASDUOption.Transient)
        { }

        internal MonTransientMonitorAddressPrototype(MonTransientMonitorAddress original, MonPrototypeSettings settings) : base(original, settings)
        { }

        /// <summary>
        /// Json.NET matches these parameters by name, so settings may come before dataType here;
        /// the option is not deserialized but always fixed to Transient.
        /// </summary>
        [JsonConstructor]
        private MonTransientMonitorAddressPrototype(IMonObjectPrototype[] childPrototypes,
            MonPrototypeSettings settings, MonDataType dataType, MonMonitorASDUType asduType)
            : base(childPrototypes, settings, dataType, asduType, MonMonitorASDUOption.Transient)
        { }

        protected override void EqualsCore(IMonDataAddressPrototype prot, MonImmutableFalse trigger)
        {
            base.EqualsCore(prot, trigger);
            // Switching the trigger off after the base checks marks any prototype of another class
            // as unequal.
            if (!(prot is MonTransientMonitorAddressPrototype)) { trigger.TurnOff(); return; }
        }

        protected override MonTransientMonitorAddress CreateObject(MonTag owner, MonSingleId newId, MonInstanceOptions options)
        {
            var off = new MonTransientMonitorAddress(owner.Context, options);
            owner.SetDataAddressCore(off, DataType);
            return off;
        }
    }
}
