using System;
using System.ComponentModel;
using System.Text;
using Briretec.Common.Utils;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// Base of the data addresses of data connectors: the qualifier, the text form that
    /// <see cref="MonConnectorAddressParser"/> reads back, and the ordering of addresses.
    /// </summary>
    public abstract class MonConnectorAddress<TPrototype> : MonDataAddress<TPrototype>, IMonConnectorAddress
        where TPrototype : IMonConnectorAddressPrototype
    {
        [MonAspectSettings(RelatedProperties = new[] { nameof(Qualifier) })]
        private MonConnectorAddressQualifier _qualifier;

        protected MonConnectorAddress(IMonContext context, MonDataType dataType, MonInstanceOptions options)
            : base(context, dataType, options)
        {
        }

        protected MonConnectorAddress(MonObjectStamp stamp, MonDataType dataType)
            : base(stamp, dataType)
        {
        }

        /// <summary>
        /// How the value of the address is treated by the connector (as a tag, as a timestamp).
        /// </summary>
        [MonCallerAccess]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [DisplayName(IMonCommonConnectorAddress.ADDRESS_QUALIFIER_DISPLAY_NAME)]
        public MonConnectorAddressQualifier Qualifier
        {
            get => _qualifier;
            set => _qualifier = value;
        }

        /// <summary>
        /// A connector address has no child items.
        /// </summary>
        protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> args)
        {
        }

        /// <summary>
        /// Adds the criteria of the address kind to the edge; the edge is already loaded with the
        /// sort order of both addresses.
        /// </summary>
        protected abstract void CompareCore(MonComparisionEdge edge, IMonDataAddressBase other);

        /// <summary>
        /// Addresses are ordered by their sort order first; addresses of one kind then by the
        /// criteria of that kind.
        /// </summary>
        public override int CompareTo(IMonDataAddressBase other)
        {
            if (other == null)
                return 1;

            var result = SortOrder.CompareTo(other.SortOrder);
            if (result != 0)
                return result;

            var edge = new MonComparisionEdge();
            CompareCore(edge, other);
            return edge.Result;
        }

        /// <summary>
        /// Appends the options every connector address shares: the qualifier when one is set, then
        /// the data type after '@', as <see cref="MonConnectorAddressParser"/> reads them.
        /// </summary>
        public static void AppendToDisplayText(StringBuilder sb, IMonCommonConnectorAddress address)
        {
            if (sb == null) throw new ArgumentNullException(nameof(sb));
            if (address == null) throw new ArgumentNullException(nameof(address));

            if (address.Qualifier != MonConnectorAddressQualifier.Unspecified)
            {
                sb.Append(MonConnectorAddressParser.COMA_DELIMITER);
                sb.Append(' ');
                sb.Append(MonConnectorAddressParser.KEY_QUALIFIER);
                sb.Append(MonConnectorAddressParser.KEY_VALUE_DELIMITER);
                sb.Append(MonConnectorAddressParser.QUOTE_SYMBOL);
                sb.Append(address.Qualifier.ToString());
                sb.Append(MonConnectorAddressParser.QUOTE_SYMBOL);
            }

            if (address.DataType != null)
            {
                sb.Append(MonDataAddressParser<IMonConnectorAddressPrototype>.DATA_TYPE_SEPARATOR);
                sb.Append(address.DataType.Name);
            }
        }
    }
}
