/*
 * Adds a column set to the set address. One constant supplies both its DisplayName label and the
 * name given to the column-set validation attribute.
 */
using System.ComponentModel;
using Briretec.Common.Infrastructure;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Stores.Common;
using Briretec.Mos.Stores.DataConnectors.Validation;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public interface IMonCommonColumnarAddress : IMonCommonAbstractSetAddress
    {
        public const string ColumnSetDisplayName = "Column Set";

        [DisplayName(ColumnSetDisplayName)]
        [MonColumnSetValidation(ColumnSetDisplayName)]
        MonColumnSet ColumnSet { get; set; }
    }
}
