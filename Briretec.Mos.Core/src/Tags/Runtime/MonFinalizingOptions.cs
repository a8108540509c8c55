using Briretec.Mos.Core.Converters;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;

namespace Briretec.Mos.Core.Tags.Runtime
{
    /// <summary>
    /// What turns a value as a source gave it into the final value a data source shows: the raw
    /// state, the converter that applies to it, the data type of the final value and whether its
    /// conversion is strict. The third argument names a tag the value belongs to, if any.
    /// </summary>
    public sealed class MonFinalizingOptions
    {
        public MonFinalizingOptions(MonRawValueState origin, IMonRuntimeValueConverter converter, MonRuntimeTag tag, MonDataType targetType, bool strict)
        {
            Origin = origin ?? throw new System.ArgumentNullException(nameof(origin));
            Converter = converter;
            Tag = tag;
            TargetType = targetType;
            Strict = strict;
        }

        public MonRawValueState Origin { get; }

        public IMonRuntimeValueConverter Converter { get; }

        public MonRuntimeTag Tag { get; }

        public MonDataType TargetType { get; }

        public bool Strict { get; }
    }
}
