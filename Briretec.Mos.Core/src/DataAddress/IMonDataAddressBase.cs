/*
 * Full data address contract. It joins the common address members with comparison, change
 * tracking, hierarchy nodes, a slot number, a unique id and display text. It adds prohibition
 * control, a read-only flag, history-read support and a sort order, none of which go into JSON.
 */
using System;
using System.ComponentModel;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Transactions;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.DataAddress
{
    public interface IMonDataAddressBase : IComparable, IMonCommonDataAddress, IMonSummaryTrackingObject, IMonProvideObjectMetaInfo,
        IMonContextDependent, IMonTrackingHelper, IMonTrackingObject, INotifyPropertyChanged,
        IMonHierarchicalNode<IMonTrackingObject>, IMonHierarchicalNode<IMonPropertyReferenceInfo>, IMonSlotIndexHolder,
        IMonUniqueObject<MonSingleId>, IMonNotifyPropertyChanging, IMonDisplayTextPresenter, IMonCommonDisplayTextPresenter
    {
        /// <summary>
        /// Sets the prohibition state that the inherited IsProhibited getter only reads.
        /// </summary>
        void SetProhibition(bool state);
        
        [JsonIgnore]
        bool IsReadOnly { get; }

        [JsonIgnore]
        MonDataAddressSortOrder SortOrder { get; }
        
        [JsonIgnore]
        bool SupportedHistoryRead { get; }
    }

    /// <summary>
    /// Sort groups numbered 0 to 7 in declaration order, from Modbus to DataConnector.
    /// </summary>
    public enum MonDataAddressSortOrder
    {
        Modbus,
        S7,
        Snmp,
        InfluxConnector,
        IEC60870_5,
        OpcUaClient,
        PgsqlConnector,
        DataConnector,

        // The names the address kinds of the other parts give to their place in this order.
        ByStartAddress = Modbus,
        /// <summary>
        /// The aliases share the numbers of the names above, so Primary, Variable and the rest
        /// equal DataConnector (7) and cannot be told apart at run time.
        /// </summary>
        Address = S7,
        Secondary = Snmp,
        Alphanumeric = InfluxConnector,
        SortByGroup = IEC60870_5,
        Tag = PgsqlConnector,
        Primary = DataConnector,
        SpecificConnector = DataConnector,
        AnyOrder = DataConnector,
        Variable = DataConnector,
        ByColumnSetThenByValueThenByCursorMode = DataConnector
    }
}
