/*
 * Prototype for OPC UA client addresses that name a node by Guid. It extends the common prototype
 * with the Guid value: it copies the value from an existing address, writes it onto new objects,
 * and includes it in equality and hashing after the base checks for type and namespace index.
 * CreateObject builds the concrete address for a tag and passes it to the tag together with the
 * prototype's data type.
 */
using System;
using System.Collections.Generic;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Localization;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Transactions;
using Newtonsoft.Json;

namespace Briretec.Mos.Devices.OpcUaClient.Addresses
{
    /// <summary>
    /// Implementation of the <see cref="IMonOpcUaClientGuidDataAddress"/> prototype.
    /// </summary>
    public sealed class MonOpcUaClientGuidDataAddressPrototype :
        MonOpcUaClientDataAddressPrototype<MonOpcUaClientGuidDataAddress>, IMonOpcUaClientGuidDataAddressPrototype
    {
        private Guid _address;

        public MonOpcUaClientGuidDataAddressPrototype(
            MonOpcUaClientGuidDataAddress original, MonPrototypeSettings settings)
            : base(original, settings)
        {
            this.Address = original.Address;
        }

        protected override void Fill(MonOpcUaClientGuidDataAddress newObject)
        {
            base.Fill(newObject);

            newObject.Address = this.Address;
        }

        /// <summary>
        /// Builds a prototype without an original address: there are no child prototypes, the data
        /// type is the default Double, and Address stays at its default value.
        /// </summary>
        public MonOpcUaClientGuidDataAddressPrototype(MonPrototypeSettings settings)
            : base(Array.Empty<IMonObjectPrototype>(), settings, MonOpcUaClientDataAddressUtils.DefaultDatatype)
        {
        }

        [JsonConstructor]
        private MonOpcUaClientGuidDataAddressPrototype(IMonObjectPrototype[] childPrototypes,
            MonPrototypeSettings settings, MonDataType dataType)
            : base(childPrototypes, settings, dataType)
        {
        }

        protected override MonOpcUaClientGuidDataAddress CreateObject(
            MonTag owner, MonSingleId newId, MonInstanceOptions options)
        {
            // The new address starts with the default data type; the tag's SetDataAddressCore then
            // receives both the address and this prototype's DataType.
            var tag = new MonOpcUaClientGuidDataAddress(owner.Context, options);

            owner.SetDataAddressCore(tag, this.DataType);

            return tag;
        }

        protected override void EqualsCore(IMonDataAddressPrototype prot, MonImmutableFalse trigger)
        {
            // ReSharper disable once CSharpWarnings::CS0612
            base.EqualsCore(prot, trigger);

            var address = prot as MonOpcUaClientGuidDataAddressPrototype;
            // The base has already turned the trigger off for a different type, but the cast must
            // still be checked before Address is read, and the early return avoids dereferencing
            // null.
            if (address == null)
            {
                trigger.TurnOff();
                return;
            }

            trigger.TurnOffIf(() => this.Address != address.Address);
        }

        protected override void GetHashCodeCore(IList<object> objects)
        {
            // ReSharper disable once CSharpWarnings::CS0612
            base.GetHashCodeCore(objects);

            // Added after the base's type and namespace index, so prototypes that differ only in
            // their Guid add different values to the hash.
            objects.Add(this.Address);
        }

        /// <summary>
        /// Provides access to the address of the prototyped data address object.
        /// </summary>
        public Guid Address
        {
            get { return this._address; }
            [MonCallerAccess, MonPermission(MonTagPermissions.UpdateTag)]
            set { this._address = value; }
        }
    }
}
