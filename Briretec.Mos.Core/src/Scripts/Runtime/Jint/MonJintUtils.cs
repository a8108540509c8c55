/*
 * Constants for the Jint script runtime: a template that wraps expression code in a function, a
 * strictness switch, and names for script-visible objects.
 */
using Briretec.Common;
using Briretec.Common.Helpers;
using Briretec.Mos.Core.DataModel;
using Briretec.Mos.Core.Scripts.Runtime.Jint;
using Briretec.Mos.Core.Scripts.Utils;
using Briretec.Mos.Core.Service;
using Briretec.Mos.Core.Services;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.License;
using PostSharp.Constraints;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Briretec.Mos.Core.Scripts.Runtime.Jint
{
    public static class MonJintUtils
    {

       public const string EXPRESSION_FUNCTION_NAME = "briretecExpressionDecorator";
        /// <summary>
        /// With string.Format, the arguments ("f", "return 1;") give function f() {, then // Go..,
        /// then return 1;, then } on CRLF-separated lines, because the doubled braces print as
        /// literal braces.
        /// </summary>
        public const string EXPRESSION_CODE_DECORATION_FORMAT =  "function {0}() {{\r\n" +
                				                    "// Go..\r\n" +
			                                        "{1}\r\n" +
                                                    "}}"; 
 

        /// <summary>
        /// If ExpressionParser TRUE application fails when it is detected some violations of ECMA5 stantard. 
        /// </summary>
       public const bool STRICT = true;
       /// <summary>
       /// These names are only strings, so they must match the identifiers that scripts use.
       /// </summary>
       public const string MOS_UTILS_OBJECT_NAME = "MosUtils";

       public const string EXECUTION_CONTEXT_VAR_NAME = "context";

        public const string VALUE_STATE_TYPE_REFERENCE_NAME = "ValueState";
  
    }
}
