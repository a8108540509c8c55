using Briretec.Common.Utils;
using Briretec.Mos.Core;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Tags;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Briretec.Mos.Devices.OpcUaClient.Addresses
{
    /// <summary>
    /// A prototype for the opc ua client only numeric OPC UA requests.
    /// </summary>
    public sealed class MonOpcUaClientNumericDataAddressPrototype : MonOpcUaClientDataAddressPrototype<MonOpcUaClientNumericDataAddress>, IMonOpcUaClientNumericDataAddressPrototype
    {
        /// <inheritdoc />
        internal MonOpcUaClientNumericDataAddressPrototype(MonOpcUaClientNumericDataAddress original, MonPrototypeSettings settings)
            : base(original, settings)
        {
            // Copies the node number when a prototype is taken from a live address, so edits to
            // the copy leave the original untouched.
            Address = original.Address;
        }

        /// <inheritdoc />
        protected override void Fill(MonOpcUaClientNumericDataAddress newObject)
        {
            base.Fill(newObject);
            // Base fill runs first, then the node number, mirroring the order used when the
            // address fills itself from a prototype.
            newObject.Address = Address;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MonOpcUaClientNumericDataAddressPrototype"/> class.
        /// </summary>
        /// <param name="settings">The settings.</param>
        public MonOpcUaClientNumericDataAddressPrototype(MonPrototypeSettings settings)
            : base(Array.Empty<IMonObjectPrototype>(), settings, MonOpcUaClientDataAddressUtils.DefaultDatatype)
        {
            // Do nothing.
        }

        /// <summary> 
        /// Initializes a new instance of the <see cref="MonOpcUaClientNumericDataAddressPrototype"/> class.
        /// </summary>
        /// <param name="childPrototypes">The array of references to the child prototypes.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="dataType">The data type for the data address.</param>
        [JsonConstructor]
        private MonOpcUaClientNumericDataAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings, MonDataType dataType)
            : base(childPrototypes, settings, dataType)
        {
            // Do nothing.
        }

        /// <inheritdoc />
        protected override MonOpcUaClientNumericDataAddress CreateObject(MonTag owner, MonSingleId newId, MonInstanceOptions options)
        {
            // The tag's context builds the address, and the tag then takes it with this
            // prototype's data type.
            var result = new MonOpcUaClientNumericDataAddress(owner.Context, options);
            owner.SetDataAddressCore(result, DataType);
            return result;
        }

        /// <inheritdoc />
        protected override void EqualsCore(IMonDataAddressPrototype prot, MonImmutableFalse trigger)
        {
            base.EqualsCore(prot, trigger);
            // A prototype of another kind is never equal to this one, even when the base fields
            // match.
            var numericPrototype = prot as MonOpcUaClientNumericDataAddressPrototype;
            if (numericPrototype == null)
            {
                trigger.TurnOff();
                return;
            }

            // Only turns the trigger off on a differing node number, so an earlier base mismatch
            // is kept.
            trigger.TurnOffIf(() => { return !(Address == numericPrototype.Address); });
        }

        /// <inheritdoc />
        protected override void GetHashCodeCore(IList<object> objects)
        {
            base.GetHashCodeCore(objects);
            // Address joins the hash inputs because it joins the equality check; leaving it out
            // would break hashing of equal prototypes.
            objects.Add(Address);
        }

        /// <summary>
        /// Gets or sets the specific node id for the numeric data address.
        /// </summary>
        public uint Address { get; set; }
    }
}
