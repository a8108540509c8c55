using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Stores.Metadata;

namespace Briretec.Mos.Administrator.Mvvm.Tags.Addresses.Model
{
    [MonObjectMetadata(typeof(MonConnectorMetadata), nameof(MonConnectorMetadata.PathAddressProperties), nameof(MonConnectorMetadata.PathAddressPropertiesOrder))]
    public class MonJPathAddressModel : MonPathAddressModelBase<MonJsonPathDataAddressPrototype>
    {
        /// <summary>
        /// Accepts only a JSON path source, which keeps the source kind and PathType in agreement.
        /// </summary>
        public MonJPathAddressModel(MonJsonPathDataAddressPrototype source) : base(source)
        {

        }

        /// <summary>
        /// Fixed at JPath, so GetAddress on this model always yields a JSON path prototype.
        /// </summary>
        public override MonPathAddressType PathType { get; } = MonPathAddressType.JPath;
    }
}
