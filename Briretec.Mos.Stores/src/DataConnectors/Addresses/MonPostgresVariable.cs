/*
 * A variable-style tag address that reports the Postgres connector type. It can be built in a
 * context or from an object stamp, and can produce a prototype of itself.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public class MonPostgresVariable : MonVariableAddress<MonPostgresVariablePrototype>, IMonPostgresVariable
    {
        public MonPostgresVariable(IMonContext context, MonDataType dataType, MonInstanceOptions options) :
            base(context, dataType, options)
        {
        }

        public MonPostgresVariable(MonObjectStamp stamp, MonDataType dataType) : base(stamp, dataType)
        {
        }

        /// <summary>
        /// Paired with MonPostgresVariablePrototype, whose CreateObject rebuilds an equivalent
        /// variable on a tag.
        /// </summary>
        public override MonPostgresVariablePrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonPostgresVariablePrototype(this, settings);
        }

        public override MonConnectorType ConnectorType => MonConnectorType.Postgres;
    }
}
