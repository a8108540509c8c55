/*
 * Adds a row index, a field name and a cursor mode to the specific connector address. Each
 * display-name constant serves as both the DisplayName label and the name passed to that
 * property's validation attributes.
 */
using System.ComponentModel;
using Briretec.Common.Infrastructure;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Stores.DataConnectors.Validation;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public interface IMonCommonAbstractSetAddress : IMonCommonSpecificConnectorAddress
    {
        /// <summary>
        /// These are constants because attribute arguments must be compile-time constants. Renaming
        /// one changes both the label and the validation name.
        /// </summary>
        public const string ROW_INDEX_DISPLAY_NAME = "Row Index";
        public const string FIELD_NAME_DISPLAY_NAME = "Field Name";

        [DisplayName(ROW_INDEX_DISPLAY_NAME)]
        [MonIntGreaterThanValidationAttribute(FieldName = ROW_INDEX_DISPLAY_NAME)]
        int RowIndex { get; set; }

        [DisplayName(FIELD_NAME_DISPLAY_NAME)]
        [MonBlankValidationAttribute(FIELD_NAME_DISPLAY_NAME)]
        [MonIllegalCharactersValidationAttribute(FIELD_NAME_DISPLAY_NAME)]
        [MonColumnarAddressFieldNameValidation(FIELD_NAME_DISPLAY_NAME)]
        string FieldName { get; set; }

        /// <summary>
        /// Unlike RowIndex and FieldName, this property carries no validation attribute.
        /// </summary>
        [DisplayName("Cursor Mode")]
        MonDataSetAddressCursorMode CursorMode { get; set; }      
    }
}
