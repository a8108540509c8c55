using Briretec.Mos.Core.DataTypes;

namespace Briretec.Mos.Core.Scripts.Runtime.Jint.Method
{
    /// <summary>
    /// An input argument handed to a script; the initial value is converted to the declared type
    /// when the info is built.
    /// </summary>
    public sealed class MonJintMethodInputArgumentInfo : IMonJintMethodArgument
    {
        private readonly MonDataType _dataType;

        public MonJintMethodInputArgumentInfo([NotNull] MonDataType dataType, string description, object initialValue)
        {
            _dataType = dataType;
            Description = description;
            Value = dataType.ConvertValueFrom(initialValue, false);
        }

        public object Value { get; set; }

        public string DataType => _dataType.Name;

        public string Description { get; }
    }
}
