/*
 * Constants for the Jint script runtime: the expression wrapper's function name and template, the
 * strict-mode default, and names for script-side objects.
 */
using System;

namespace Briretec.Mos.Core.Scripts.Runtime
{
    public static class MonJintUtils
    {
        public const string EXPRESSION_FUNCTION_NAME = "briretecExpressionDecorator";
        
        /// <summary>
        /// {0} takes the function name and {1} the code, and doubled braces become literal braces.
        /// Formatting with EXPRESSION_FUNCTION_NAME and "return 1;" gives "function
        /// briretecExpressionDecorator() {", then "// Go..", "return 1;" and "}" on separate lines.
        /// </summary>
        public const string EXPRESSION_CODE_DECORATION_FORMAT = @"function {0}() {{
// Go..
{1}
}}";
        /// <summary>
        /// Initial state for the Jint js engine (strict/non-strict)
        /// </summary>
        public const Boolean STRICT = true;
        public const string MOS_UTILS_OBJECT_NAME = "MosUtils";
        public const string EXECUTION_CONTEXT_VAR_NAME = "context";
        public const string VALUE_STATE_TYPE_REFERENCE_NAME = "ValueState";
        public const string ODBC_OBJECT_NAME = "MosOdbc";
        public const string FILES_OBJECT_NAME = "MosFiles";
        public const string DIRECTORIES_OBJECT_NAME = "MosDirectories";
        public const string PROCESS_OBJECT_NAME = "MosProcess";
    }
}
