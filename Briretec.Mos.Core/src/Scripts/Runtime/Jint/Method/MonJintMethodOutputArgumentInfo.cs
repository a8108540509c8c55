using Briretec.Mos.Core.DataTypes;

namespace Briretec.Mos.Core.Scripts.Runtime.Jint.Method
{
    /// <summary>
    /// An output argument a script fills in; it starts at the default value of its type, and Index
    /// is its position in the method's output list.
    /// </summary>
    public sealed class MonJintMethodOutputArgumentInfo : IMonJintMethodArgument
    {
        private readonly MonDataType _dataType;

        public MonJintMethodOutputArgumentInfo([NotNull] MonDataType dataType, string description, int index)
        {
            _dataType = dataType;
            Description = description;
            Index = index;
            Value = dataType.GetDefaultValue();
        }

        public object Value { get; set; }

        public string DataType => _dataType.Name;

        public string Description { get; }

        public int Index { get; }
    }
}
