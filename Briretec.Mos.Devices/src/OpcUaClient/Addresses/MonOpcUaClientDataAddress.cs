/*
 * Base class shared by OPC UA client data addresses. It holds a namespace index that starts at 2
 * and is changed through a permission-checked property, and it leaves the identifier kind to
 * subclasses through an abstract property. Ordering, display text and fixed flags are supplied
 * here: the address is writable, has no history read and sorts in the OPC UA group. Display text
 * comes from a helper that receives the whole address.
 */
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.ObjectModel;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Permissions;

namespace Briretec.Mos.Devices.OpcUaClient.Addresses
{
    public abstract class MonOpcUaClientDataAddress<TPrototype> : MonDataAddress<TPrototype>,
          IMonOpcUaClientDataAddress where TPrototype : IMonOpcUaClientDataAddressPrototype
    {
        /// <summary>
        /// Initial namespace index for every newly constructed address, until a setter or the
        /// deserializer assigns another one.
        /// </summary>
        public const int DEFAULT_NAMESPACEINDEX = 2;

        private ushort _namespaceIndex = DEFAULT_NAMESPACEINDEX;

        protected MonOpcUaClientDataAddress(IMonContext context, MonDataType dataType, MonInstanceOptions options) :
            base(context, dataType, options)
        {
        }

        [JsonConstructor]
        protected MonOpcUaClientDataAddress(MonObjectStamp stamp, MonDataType dataType) :
            base(stamp, dataType)
        {
        }

        /// <summary>
        /// Changes to child items are not handled; any such notification raises
        /// NotSupportedException.
        /// </summary>
        protected override void ChildItemsChangedCoreHandler(
        object sender, IMonCollectionChangedArgs<IMonTrackingObject> args)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Addresses of another kind fall back to the base ordering. OPC UA addresses are ordered
        /// first by namespace index, then by identifier kind. For example, ns 2 sorts before ns 3
        /// whatever the kinds, and two ns 2 addresses are ordered by their kind alone.
        /// </summary>
        public override int CompareTo(IMonDataAddressBase other)
        {
            if (!(other is IMonOpcUaClientDataAddress address))
                return base.CompareTo(other);

            var ret = NamespaceIndex.CompareTo(address.NamespaceIndex);
            if (ret != 0) return ret;
            return OpcUaClientDataAddressType.CompareTo(address.OpcUaClientDataAddressType);
        }

        public override MonDataAddressSortOrder SortOrder
        {
            get { return MonDataAddressSortOrder.OpcUaClient; }
        }

        public override bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public override string DisplayText
        {
            get
            {
                return MonOpcUaClientDataAddressUtils.GetDisplayText(this);
            }
        }

        /// <summary>
        /// Gets a flag indicating whether this data address supports history read.
        /// </summary>
        public override bool SupportedHistoryRead
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Identifier kind supplied by each subclass; CompareTo uses it as the tie-breaker.
        /// </summary>
        public abstract MonOpcUaClientDataAddressSortOrder OpcUaClientDataAddressType { get; }

        [MonCallerAccessAttribute]
        [MonPermissionAttribute(MonTagPermissions.UpdateTag)]
        [DisplayName("Namespace Index")]
        public ushort NamespaceIndex
        {
            get
            {
                return _namespaceIndex;
            }
            set
            {
                _namespaceIndex = value;
            }
        }
    }
}
