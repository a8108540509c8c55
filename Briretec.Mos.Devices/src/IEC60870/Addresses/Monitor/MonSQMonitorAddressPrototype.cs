/*
 * Describes how SQ-option monitor addresses are built for IEC 60870 tags. The public constructors
 * fix the option to SQ and use the Int data type, with M_IT as the ASDU type unless another one is
 * passed. CreateObject builds the address from the owner tag's context and attaches it to that tag
 * with the prototype's data type. EqualsCore adds a class check to the base comparison.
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
    public sealed class MonSQMonitorAddressPrototype
        : MonMonitorDataAddressPrototype<MonSQMonitorAddress>
    {
        public MonSQMonitorAddressPrototype(MonPrototypeSettings settings)
            : base(Array.Empty<IMonObjectPrototype>(), settings, MonDataType.Int,
                MonMonitorASDUType.M_IT, MonMonitorASDUOption.SQ)
        { }
        public MonSQMonitorAddressPrototype(
            MonPrototypeSettings settings, MonMonitorASDUType asduType)
            : base(Array.Empty<IMonObjectPrototype>(), settings, MonDataType.Int,
                asduType, MonMonitorASDUOption.SQ)
        { }

        internal MonSQMonitorAddressPrototype(MonSQMonitorAddress original, MonPrototypeSettings settings) : base(original, settings)
        { }

        /// <summary>
        /// Json.NET binds these parameters by name, so their order need not match the other
        /// constructors; the option is never read from JSON and is always SQ.
        /// </summary>
        [JsonConstructor]
        private MonSQMonitorAddressPrototype(IMonObjectPrototype[] childPrototypes,
            MonDataType dataType, MonPrototypeSettings settings, MonMonitorASDUType asduType)
            : base(childPrototypes, settings, dataType, asduType, MonMonitorASDUOption.SQ)
        { }

        protected override void EqualsCore(IMonDataAddressPrototype prot, MonImmutableFalse trigger)
        {
            base.EqualsCore(prot, trigger);
            // The base checks run first; a prototype of any other class then switches the trigger
            // off, even if its base fields match.
            if (!(prot is MonSQMonitorAddressPrototype)) { trigger.TurnOff(); return; }
        }

        protected override MonSQMonitorAddress CreateObject(MonTag owner, MonSingleId newId, MonInstanceOptions options)
        {
            var off = new MonSQMonitorAddress(owner.Context, options);
            owner.SetDataAddressCore(off, DataType);
            return off;
        }
    }
}
