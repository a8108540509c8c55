/*
 * Groups SNMP request addresses by object identifier into blocks that hold a fixed number of keys,
 * given as keysPerBlock. Each address becomes an ObjectIdentifier key built from its Oid string.
 * Keys are ordered with the SNMP OID comparer, and each block is given the same key function so it
 * can map addresses to keys the same way.
 */
using System;
using System.Collections.Generic;
using Briretec.Common.Utils;

using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Dispatchers;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Devices.Runtime.Blocks;

using Briretec.Mos.Devices.Snmp;
using Briretec.Mos.Devices.Snmp.Addresses;

using Lextm.SharpSnmpLib;

using Briretec.Mos.Devices.Runtime.Snmp.Block;

using Briretec.Mos.Devices.Runtime.Snmp;

namespace Briretec.Mos.Devices.Runtime.Snmp.Dispatchers
{
    public class MonSnmpRequestController : MonCapacityBlockController<MonSnmpRequestBundle, ObjectIdentifier, MonSnmpRequestDataAddressPrototype, MonSnmpRequestDevicePrototype, MonScanInfo<MonSnmpRequestBundle, MonSnmpRequestDevicePrototype>>
    {
        public MonSnmpRequestController (uint updateRate, int keysPerBlock, IMonRuntimeBlockDevice owner) : base (updateRate, keysPerBlock, owner)
        {
        }

        /// <summary>
        /// Returns null for every prepare request, so no validation delegate is supplied.
        /// </summary>
        protected override Func<MonSnmpRequestDataAddressPrototype, bool> CreateAddressValidationFunction (MonDispatcherPrepareArgs<MonSnmpRequestDevicePrototype> args)
        {
            return null;
        }

        /// <summary>
        /// Throws NotSupportedException on every call.
        /// </summary>
        protected override MonRawStateBundle[] ScanValues (MonScanInfo<MonSnmpRequestBundle, MonSnmpRequestDevicePrototype> info)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Builds a new ObjectIdentifier from the Oid string each time, so two calls for one
        /// prototype give separate but equal-valued keys.
        /// </summary>
        public override ObjectIdentifier GetKeyByAddress (MonSnmpRequestDataAddressPrototype prototype)
        {
		    return new ObjectIdentifier (prototype.Oid);
        }

        public override IComparer<ObjectIdentifier> KeyComparer 
        { 
            // A new comparer instance is created on each read of this property.
            get { return new MonSnmpRuntimeUtils.MonSnmpOidComparer(); } 
        }

        protected override void CheckIsTokenCore (MonSnmpRequestDataAddressPrototype address, MonImmutableTrue signal)
        {
            // Turned on unconditionally, so every request address passed in is claimed by this
            // controller.
            signal.TurnOn();
        }

        protected override MonCapacityAddressBlock<MonSnmpRequestBundle, MonSnmpRequestDataAddressPrototype, MonSnmpRequestDevicePrototype, ObjectIdentifier> CreateBlock (IDictionary<MonSnmpRequestDataAddressPrototype, MonBlockAddressInfo> addresses)
        {
            // The block gets the same KeysPerBlock the controller was built with and
            // GetKeyByAddress as its key function, so block and controller derive identical keys.
            return new MonSnmpRequestBlock (addresses, KeysPerBlock, GetKeyByAddress);
        }
    }
}
