/*
 * Base for connector addresses that name a variable by an Ident string, which defaults to
 * "variable". The address is writable, does not support history reads, and uses the Variable sort
 * order. Comparison is handed to MonVariableAddressComparer. The static ToDisplayText builds the
 * text form that both this address and its prototypes show.
 */
using System;
using Briretec.Common.Utils;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Tags.Runtime;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.Metadata;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    #region MonVariableAddress Definition

    [MonObjectMetadata(typeof(MonConnectorMetadata), "VariableAddressProperties", "VariableAddressPropertiesOrder")]
    public abstract class
        MonVariableAddress<TPrototype> : MonSpecificConnectorAddress<TPrototype>, IMonVariableAddress
        where TPrototype : IMonVariableAddressPrototype
    {
        public const string DefaultIdent = "variable";

        [MonCallerAccess]
        [MonPermission(MonTagPermissions.UpdateTag)]
        public string Ident
        {
            get => _ident;
            set => _ident = value;
        }

        /// <summary>
        /// Links the backing field to the Ident property for the aspect settings.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { nameof(Ident) })]
        private string _ident = DefaultIdent;

        public static readonly MonDataType DefaultDataType = MonDataType.Double;

        protected MonVariableAddress(IMonContext context, MonDataType dataType, MonInstanceOptions options) : base(
            context, dataType, options)
        {
        }

        protected MonVariableAddress(MonObjectStamp stamp, MonDataType dataType) : base(stamp, dataType)
        {
        }

        protected override void
            ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> args)
        {
        }

        /// <summary>
        /// Loads this address and the other into the edge under this generic type, then lets the
        /// shared variable comparer add its criteria.
        /// </summary>
        protected override void CompareCore(MonComparisionEdge edge, IMonDataAddressBase other)
        {
            MonVariableAddressComparer.Instance.Compare(
                edge.Load<MonVariableAddress<TPrototype>>(this, other)
            );
        }

        public override bool IsReadOnly => false;

        public override string DisplayText
        {
            get { return ToDisplayText(this); }
        }

        public override MonDataAddressSortOrder SortOrder => MonDataAddressSortOrder.Variable;

        #region To Display Text

        /// <summary>
        /// Static, so prototypes can also call it with any IMonCommonVariableAddress. For Ident
        /// "speed" the text begins var="speed" and is followed by the common connector options. A
        /// null Ident appends nothing, which gives var="".
        /// </summary>
        public static string ToDisplayText(IMonCommonVariableAddress address)
        {
            if (address == null)
                throw new ArgumentNullException(nameof(address));

            var sb = new System.Text.StringBuilder();

            // var="Ident"
            sb.Append("var");
            sb.Append('=');

            // Add Ident
            sb.Append('\"');
            // Appended exactly as given, with no escaping of quotes inside the Ident.
            sb.Append(address.Ident);
            sb.Append('\"');

            // Common Options
            MonConnectorAddress<TPrototype>.AppendToDisplayText(sb, address);

            return sb.ToString();
        }

        #endregion

        public override bool SupportedHistoryRead => false;
    }

    #endregion
}
