/*
 * Extends the address model with a connector type, taken from the source once in the constructor.
 */
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;

namespace Briretec.Mos.Administrator.Mvvm.Tags.Addresses.Model
{
  public abstract class MonSpecificConnectorAddressModel : MonConnectorAddressModelBase, IMonCommonSpecificConnectorAddress
  {
    protected MonSpecificConnectorAddressModel(IMonCommonSpecificConnectorAddress source) : base(source)
    {
      ConnectorType = source.ConnectorType;
    }

    /// <summary>
    /// This has a getter only, so it cannot change after construction.
    /// </summary>
    public MonConnectorType ConnectorType { get; }
  }
}
