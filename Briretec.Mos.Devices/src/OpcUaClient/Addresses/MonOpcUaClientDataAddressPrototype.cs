/*
 * Holds the namespace index that every OPC UA client data address prototype shares. The index is
 * copied from an existing address when the prototype is built and written back onto new address
 * objects through Fill. It is also combined with the concrete prototype type in equality checks
 * and hash codes. Subclasses such as the Guid prototype add their own address value and call these
 * overrides first. Display text is produced by MonOpcUaClientDataAddressUtils.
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
using Briretec.Mos.Core.Transactions;
using Newtonsoft.Json;

namespace Briretec.Mos.Devices.OpcUaClient.Addresses
{
    /// <summary>
    /// Base class for prototype objects of types which implement the <see cref="IMonOpcUaClientDataAddress"/> interface.
    /// </summary>
    /// <typeparam name="TDataAddress">Type of the prototyped data address object itself.</typeparam>
    [MonCustomClassModelMember(SerializationMode = MonModelMemberSerialization.None)]
    public abstract class MonOpcUaClientDataAddressPrototype<TDataAddress> : MonDataAddressPrototype<TDataAddress>,
        IMonOpcUaClientDataAddressPrototype
        where TDataAddress : IMonOpcUaClientDataAddress
    {
        private ushort _namespaceIndex;

        /// <summary>
        /// Takes a snapshot of an existing address: the base copies the common state, and then the
        /// namespace index is read from the original.
        /// </summary>
        protected MonOpcUaClientDataAddressPrototype(TDataAddress original, MonPrototypeSettings settings)
            : base(original, settings)
        {
            this.NamespaceIndex = original.NamespaceIndex;
        }

        /// <summary>
        /// The base fields are copied first, so a subclass that calls this override before setting
        /// its own address gets a new object carrying both the common state and the namespace
        /// index.
        /// </summary>
        protected override void Fill(TDataAddress newObject)
        {
            base.Fill(newObject);

            newObject.NamespaceIndex = this.NamespaceIndex;
        }

        /// <summary>
        /// Json.NET uses this when deserializing; only the base state is passed in, and this
        /// constructor leaves NamespaceIndex at zero.
        /// </summary>
        [JsonConstructor]
        protected MonOpcUaClientDataAddressPrototype(
            IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings, MonDataType dataType)
            : base(childPrototypes, settings, dataType)
        {
        }

        /// <summary>
        /// Provide access to the UA namespace index of the prototyped data address object.
        /// </summary>
        [MonModelMember]
        [DisplayNameResource(typeof (LocalizationResources), "OpcUaClientDataAddressNamespaceIndexDisplayName",
            Key = MonOpcUaClientDataAddressUtils.NAMESPACEINDEX_DISPLAY_NAME)]
        public ushort NamespaceIndex
        {
            get { return this._namespaceIndex; }
            [MonCallerAccess, MonPermission(MonTagPermissions.UpdateTag)]
            set { this._namespaceIndex = value; }
        }


        /// <summary>
        /// Returns a formatted string representing the prototype.
        /// </summary>
        /// <returns>A formatted string representing the prototype.</returns>
        public override string ToString()
        {
            return MonOpcUaClientDataAddressUtils.GetDisplayText(this);
        }

        public override MonAddressReadModes SupportedReadModes
        {
            // Both polling and event reads are offered, while writes below allow every mode.
            get { return MonAddressReadModes.Poll | MonAddressReadModes.Event; }
        }

        public override MonAddressWriteModes SupportedWriteModes
        {
            get { return MonAddressWriteModes.All; }
        }

        protected override void GetHashCodeCore(IList<object> objects)
        {
            // ReSharper disable once CSharpWarnings::CS0612
            base.GetHashCodeCore(objects);

            // Adding the runtime type keeps a Guid prototype and a numeric prototype with the same
            // namespace index from adding the same values to the hash.
            objects.Add(this.GetType());

            objects.Add(this.NamespaceIndex);
        }

        protected override void EqualsCore(IMonDataAddressPrototype prot, MonImmutableFalse trigger)
        {
            // ReSharper disable once CSharpWarnings::CS0612
            base.EqualsCore(prot, trigger);

            var type = this.GetType();
            // Any difference in concrete type turns the trigger off, which matches the type added
            // to the hash above.
            trigger.TurnOffIf(() => type != prot.GetType());

            var address = prot as IMonOpcUaClientDataAddressPrototype;
            // A prototype that is not an OPC UA client address has no namespace index to compare,
            // so the trigger is turned off and the comparison stops here.
            if (address == null)
            {
                trigger.TurnOff();
                return;
            }

            trigger.TurnOffIf(() => this.NamespaceIndex != address.NamespaceIndex);
        }
    }
}
