/*
 * Defines the shared base for columnar connector addresses. It keeps a column set and fixes the
 * behaviour that every such address shares: it is writable, supports history reads, sorts by
 * column set, then value, then cursor mode, and is compared by one common comparer. Display text
 * is built by a static method that works on any IMonCommonColumnarAddress. That method writes the
 * column set, field name, cursor mode and row index, then lets MonConnectorAddress append the
 * connector-specific part.
 */
using System;
using System.Globalization;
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
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// Abstract base class for the columnar connector addresses, implementing IMonColumnarAddress
    /// </summary>
    [MonObjectAspectSettings(
        PrototypeTypes = new[] { typeof(MonColumnarAddressPrototype<>) }, RelatedProperties = new[] { "Tag" })]
    [MonContextDependentAspect]
    public abstract class MonColumnarAddress<TPrototype>
        : MonAbstractSetAddress<TPrototype>, IMonColumnarAddress
        where TPrototype : IMonColumnarAddressPrototype
    {
        #region data members and initialization
        // Backing store for ColumnSet. It may be null, and in that case the display text leaves
        // out the cs part.
        [MonAspectSettings(RelatedProperties = new[] { "ColumnSet" })]
        private MonColumnSet _columnSet;
        #region create
        protected MonColumnarAddress(IMonContext context, MonDataType dataType, MonInstanceOptions options)
            : base(context, dataType, options)
        { }

        protected MonColumnarAddress(MonObjectStamp stamp, MonDataType dataType)
            : base(stamp, dataType)
        { }
        #endregion
        #region recreate
        #endregion
        #region translate
        #endregion
        #endregion
        #region core op implementation
        // Sealed so that every columnar subclass is compared by the same shared comparer instance,
        // which gets the edge loaded with this address and the other one.
        protected sealed override void CompareCore(MonComparisionEdge edge, IMonDataAddressBase other)
        {
            MonColumnarAddressComparer.Instance.Compare(edge.Load<MonColumnarAddress<TPrototype>>(this, other));
        }
        #endregion
        #region pushing model
        #region attributes
        public override bool IsReadOnly
        {
            get { return false; }
        }
        #endregion
        #region display
        public override string DisplayText
        {
            // Delegates to the static builder with default options, so an instance and any other
            // IMonCommonColumnarAddress render the same way.
            get { return ToDisplayText(this, MonExpressionDisplayOptions.Default); }
        }
        #endregion
        #region history
        public override bool SupportedHistoryRead
        {
            get { return true; }
        }
        #endregion
        #region ordering
        public override MonDataAddressSortOrder SortOrder
        {
            get
            {
                return MonDataAddressSortOrder.ByColumnSetThenByValueThenByCursorMode;
            }
        }
        #endregion
        #region text conversion
        // Example: column set text A, field Temp, mode ByIndex, row 3 gives cs="A", v="Temp, (mode
        // name with its first char passed through ToLowerFirstChar), 3", followed by the connector
        // part.
        public static string ToDisplayText(IMonCommonColumnarAddress address, IMonExpressionDisplayOptions options)
        {
            // A null address throws, but a null ColumnSet is allowed and only skips the cs part.
            if (address == null) { throw new ArgumentNullException("address"); }
            StringBuilder displayText = new StringBuilder();
            if (address.ColumnSet != null)
            {
                displayText.Append("cs"); displayText.Append('='); displayText.Append('"');
                displayText.Append(address.ColumnSet.AsText(options)); displayText.Append('"'); displayText.Append(','); displayText.Append(' ');
            }
            // This opening quote stays open until the closing quote below, so the cursor mode and
            // index land inside the same quoted v value.
            displayText.Append("v"); displayText.Append('='); displayText.Append('"'); displayText.Append(address.FieldName);
            // The First cursor mode is the default, so it is left out of the text.
            if (address.CursorMode != MonDataSetAddressCursorMode.First)
            {
                displayText.Append(',');
                displayText.Append(' ');
                displayText.Append(address.CursorMode.ToString().ToLowerFirstChar());
                // A zero row index is never written, and a nonzero one is written only for ByIndex
                // and ByIndexOrLast; other modes ignore it.
                if (address.RowIndex != 0)
                {
                    if (address.CursorMode == MonDataSetAddressCursorMode.ByIndex
                        || address.CursorMode == MonDataSetAddressCursorMode.ByIndexOrLast)
                    {
                        displayText.Append(',');
                        displayText.Append(' ');
                        displayText.Append(address.RowIndex.ToString(CultureInfo.InvariantCulture));
                    }
                }
            }
            displayText.Append('"');
            // The connector-specific text is appended after the closing quote of the v value.
            MonConnectorAddress<TPrototype>.AppendToDisplayText(displayText, address);
            return displayText.ToString();
        }
        #endregion
        #region properties
        ///<summary>
        /// Provides access to the columnset on which to query
        ///</summary>
        [MonCallerAccess]
        [MonPermission(MonTagPermissions.UpdateTag)]
        public MonColumnSet ColumnSet
        {
            get {
                return _columnSet;
            }
            set {
                // The value is stored without checks, and null is accepted.
                _columnSet = value;
            }
        }
        #endregion
        #region calculated
        #endregion
        #region core op implementation
        #endregion
        #endregion
    }
}
