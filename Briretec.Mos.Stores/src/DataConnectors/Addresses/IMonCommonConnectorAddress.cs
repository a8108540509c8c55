/*
 * Adds a qualifier to the common data address. Its label constant is shared by DisplayName and the
 * qualifier validation attribute.
 */
using System.ComponentModel;
using Briretec.Common.Infrastructure;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Stores.DataConnectors.Validation;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public interface IMonCommonConnectorAddress : IMonCommonDataAddress
    {
        public const string ADDRESS_QUALIFIER_DISPLAY_NAME = "Qualifier";

        [DisplayName(ADDRESS_QUALIFIER_DISPLAY_NAME)]
        [MonDataSetAddressQualifierValidation(ADDRESS_QUALIFIER_DISPLAY_NAME)]
        MonConnectorAddressQualifier Qualifier { get; set; }
    }
}
