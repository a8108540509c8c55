/*
 * Maps one CSV row of an expression import or export to properties. MonExpressionCsvAction parses
 * the packed Triggers, Modules and argument cells on import and writes them back in the same text
 * form on export. Columns marked Optional may be absent from the header; the others must be
 * present.
 */
using CsvHelper.Configuration.Attributes;
using Briretec.Mos.Core.Common;
using System.Collections.Generic;

namespace Briretec.Mos.Core.CsvAction
{
    /// <summary>
    /// Import scripts in CSV format
    /// </summary>
    public class MonCsvExpression : IMonCsvPermissionRecord, IMonCsvTypedValueObjectRecord
    {

        [Name("Expression Group")]
        public string ExpressionGroup { get; set; }

        [Name("Expression")]
        public string Expression { get; set; }

        [Name("Triggers")]
        public string Triggers { get; set; }

        [Optional]
        [Name("InputArguments")]
        public string InputArguments { get; set; }

        [Optional]
        [Name("OutputArguments")]
        public string OutputArguments { get; set; }

        [Optional]
        [Name("Permissions")]
        public string Permissions { get; set; }

        [Name("Modules")]

        public string Modules { get; set; }

        /// <summary>
        /// Unlike the interface it implements, this DataType carries no Optional attribute, so an
        /// expression file must have the column.
        /// </summary>
        [Name("DataType")]
        public string DataType { get; set; }

        [Name("Code")]
        public string Code { get; set; }

        [Name("Comment")]
        public string Comment { get; set; }

        [Optional]
        [Name("Strict")]
        public bool IsStrict { get; set; } = true;

        /// <summary>
        /// When the column is absent, the record keeps MonExpression's default queue size, and
        /// import then writes that default to the expression.
        /// </summary>
        [Optional]
        [Name("Execution Queue Size")]
        public int ExecutionQueueSize { get; set; } = Scripts.MonExpression.DEFAULT_EXECUTION_QUEUE_SIZE;
    }
}
