/*
 * Defines the ODBC variable data address, a single-value address that reports the Odbc connector
 * type and converts to its own prototype.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public class MonOdbcVariable
        : MonVariableAddress<MonOdbcVariablePrototype>        
        , IMonOdbcVariable
    { 
        /// <summary>
        /// Every call yields a fresh prototype over this instance, which can rebuild an equivalent
        /// variable later.
        /// </summary>
        public override MonOdbcVariablePrototype GetKnownPrototype(MonPrototypeSettings settings) 
        => new MonOdbcVariablePrototype(this, settings);
        public override MonConnectorType ConnectorType
        {
            get
            {
                return MonConnectorType.Odbc;
            }
        }
        public MonOdbcVariable(IMonContext context, MonDataType dataType, MonInstanceOptions options) : base(context, dataType, options)
        {
        }
        /// <summary>
        /// The protected stamp-based constructor forwards directly to the variable base without
        /// extra setup.
        /// </summary>
        protected MonOdbcVariable(MonObjectStamp stamp, MonDataType dataType) : base(stamp, dataType)
        {
        }
        
    }
}
