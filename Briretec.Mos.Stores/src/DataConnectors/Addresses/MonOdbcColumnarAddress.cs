/*
 * Defines the ODBC columnar data address, which reports the Odbc connector type and can turn
 * itself into a matching prototype. That prototype can later rebuild an equivalent address on a
 * tag.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public class MonOdbcColumnarAddress 
            : MonColumnarAddress<MonOdbcColumnarAddressPrototype>
            , IMonOdbcColumnarAddress
    

    {
        public override MonConnectorType ConnectorType
        {
            get
            {
                return MonConnectorType.Odbc;
            }
        }
        /// <summary>
        /// Each call wraps this instance in a new prototype. The prototype's CreateObject is what
        /// turns it back into a live address.
        /// </summary>
        public override MonOdbcColumnarAddressPrototype GetKnownPrototype(MonPrototypeSettings settings) 
        => new MonOdbcColumnarAddressPrototype(this, settings);
        public MonOdbcColumnarAddress(IMonContext context, MonDataType dataType, MonInstanceOptions options) : base(context, dataType, options)
        {
        }
        /// <summary>
        /// The stamp-based constructor is only reachable from derived types and simply forwards to
        /// the columnar base.
        /// </summary>
        protected MonOdbcColumnarAddress(MonObjectStamp stamp, MonDataType dataType) : base(stamp, dataType)
        {
        }
    }
}
