using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Stores.Metadata;

namespace Briretec.Mos.Administrator.Mvvm.Tags.Addresses.Model
{
    [MonObjectMetadata(typeof(MonConnectorMetadata), nameof(MonConnectorMetadata.PathAddressProperties), nameof(MonConnectorMetadata.PathAddressPropertiesOrder))]
    public class MonXPathAddressModel : MonPathAddressModelBase<MonXmlPathDataAddressPrototype>
    {
        /// <summary>
        /// Accepts only an XML path source, which keeps the source kind and PathType in agreement.
        /// </summary>
        public MonXPathAddressModel(MonXmlPathDataAddressPrototype source) : base(source)
        {

        }

        /// <summary>
        /// Fixed at XPath, so GetAddress on this model always yields an XML path prototype.
        /// </summary>
        public override MonPathAddressType PathType { get; } = MonPathAddressType.XPath;
    }
}
