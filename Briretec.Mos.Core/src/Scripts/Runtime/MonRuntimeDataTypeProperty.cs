/*
 * Runtime property that shows an expression's data type as its name string and writes a chosen
 * data type back to the expression's creator. Conversions go through MonDataType.DataTypes. Going
 * out, a data type becomes its Name. Coming in, a name is looked up, and a null, blank or unknown
 * name becomes null.
 */
using System;
using System.Collections.Generic;
using Briretec.Mos.Core.Common.Runtime;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core.Scripts.Runtime
{
    public class MonRuntimeDataTypeProperty : MonRuntimeObjectProperty
    {
        #region Variables

        private readonly IMonRuntimeExpression _runtimeExpression;

        #endregion

        #region Constructors


        public MonRuntimeDataTypeProperty(IMonRuntimeExpression runtimeExpression, IEnumerable<Enum> accessPermissions = null)
            : base(runtimeExpression, accessPermissions, ConvertTo, ConvertBack)
        {
            _runtimeExpression = runtimeExpression;
        }

        #endregion

        #region Public Properties

        public static readonly string Empty = string.Empty;
        public override string Name => nameof(MonExpression.DataType);
        public override bool IsReadOnly => false;
        public override Type ObjectType => typeof(string);

        public override bool CommitIsRequired => true;

        #endregion

        #region Protected Methods

        protected override void WriteCore(object value)
        {
            var ex = ((MonExpression) _runtimeExpression.GetCreator());
            // The cast throws for anything other than a MonDataType or null, so a raw name string
            // cannot be passed here.
            ex.DataType = (MonDataType) value;
        }


        #endregion

        #region Private Methods

        private static object ConvertTo(object sourceValue)
        {
            return ((MonDataType) sourceValue)?.Name;
        }

        private static object ConvertBack(object actualValue)
        {
            var dataTypeName = actualValue?.ToString();
            // For example, a blank string and a name missing from DataTypes both give null, the
            // same as a null input does.
            if (!string.IsNullOrWhiteSpace(dataTypeName) && MonDataType.DataTypes.ContainsKey(dataTypeName))
            {
                return MonDataType.DataTypes[dataTypeName];
            }

            return null;
        }

        #endregion
    }
}
