/*
 * Carries no settings of its own; expression imports use only the shared IMonCsvArgs contract.
 */
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Tags;

namespace Briretec.Mos.Core.CsvAction
{
    public class MonExpressionCsvImportArgs : IMonCsvArgs
    {

    }
}
