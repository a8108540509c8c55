/*
 * Runtime design property that exposes a typed value's data type as its name string. Reads map a
 * MonDataType to its Name. Writes look the string up in MonDataType.DataTypes and assign the
 * result to the design-time creator object. Blank or unknown names convert to null.
 */
using System;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Core.Common.Runtime
{
    public class MonRuntimeDataTypeProperty : MonRuntimeDesignProperty
    {
        private readonly IMonRuntimeTypedValueObject _runTypedValue;

        public MonRuntimeDataTypeProperty(IMonRuntimeTypedValueObject runTypedValue)
            : base(runTypedValue)
        {
            _runTypedValue = runTypedValue;
        }

        protected override object ConvertTo(object sourceValue)
        {
            return ((MonDataType) sourceValue)?.Name;
        }

        protected override object ConvertBack(object actualValue)
        {
            var strValue = actualValue?.ToString();

            // The ContainsKey check before indexing avoids KeyNotFoundException, and the lookup
            // uses the dictionary's own key comparison.
            if (!string.IsNullOrWhiteSpace(strValue) && MonDataType.DataTypes.ContainsKey(strValue))
            {
                return MonDataType.DataTypes[strValue];
            }
            return null;
        }

        /// <summary>
        /// Writes to the object returned by GetCreator, not to the runtime object, and always
        /// reports Good. A null value casts cleanly and is assigned as null.
        /// </summary>
        protected override MonRuntimeValueStatus SetValueCore(object value)
        {
            ((IMonTypedValueObject) _runTypedValue.GetCreator()).DataType = (MonDataType) value;
            return (MonRuntimeValueStatus) MonValueStatus.Good;
        }

        public override string Name { get { return nameof(IMonCommonTypedValueObject.DataType); } }
        public override bool IsReadOnly { get { return false; } }
        public override Type ObjectType { get { return typeof(string); } }
        public override bool CommitIsRequired { get { return true; } }
    }
}
