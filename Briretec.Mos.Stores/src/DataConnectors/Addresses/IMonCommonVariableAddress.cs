/*
 * Names a single variable through Ident. The shared constant labels the property and is passed to
 * the illegal-characters, not-begin-with and blank validation attributes.
 */
using System.ComponentModel;
using Briretec.Common.Infrastructure;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public interface IMonCommonVariableAddress : IMonCommonSpecificConnectorAddress
    {
        public const string IDENT_DISPLAY_NAME = "Ident";

        [DisplayName(IDENT_DISPLAY_NAME)]
        [MonIllegalCharactersValidationAttribute(FieldName = IDENT_DISPLAY_NAME)]
        [MonNotBeginWithValidationAttribute(FieldName = IDENT_DISPLAY_NAME)]
        [MonBlankValidationAttribute(IDENT_DISPLAY_NAME)]
        string Ident { get; set; }
    }
}
