using Briretec.Mos.Core;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// A connector address that belongs to one kind of connector; a requester takes only the
    /// addresses of its own kind.
    /// </summary>
    public abstract class MonSpecificConnectorAddress<TPrototype> : MonConnectorAddress<TPrototype>, IMonSpecificConnectorAddress
        where TPrototype : IMonSpecificConnectorAddressPrototype
    {
        protected MonSpecificConnectorAddress(IMonContext context, MonDataType dataType, MonInstanceOptions options)
            : base(context, dataType, options)
        {
        }

        protected MonSpecificConnectorAddress(MonObjectStamp stamp, MonDataType dataType)
            : base(stamp, dataType)
        {
        }

        public abstract MonConnectorType ConnectorType { get; }
    }
}
