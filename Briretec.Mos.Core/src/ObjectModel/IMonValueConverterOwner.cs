using Briretec.Mos.Core.Converters;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Transactions;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// An object which owns a value converter
    /// </summary>
    public interface IMonValueConverterOwner : IMonSummaryTrackingObject, IMonProvideObjectMetaInfo, IMonContextDependent,
        IMonTrackingHelper, IMonTrackingObject
    {
        /// <summary>
        /// Resets the value converter
        /// </summary>
        void ResetValueConverter();

        /// <summary>
        /// Sets a value converter of the specified type
        /// </summary>
        T SetValueConverter<T>() where T : IMonValueConverter;

        /// <summary>
        /// Sets a value converter created from the specified prototype
        /// </summary>
        IMonValueConverter SetValueConverter([NotNull] IMonValueConverterPrototype prototype);

        /// <summary>
        /// The value converter
        /// </summary>
        IMonValueConverter ValueConverter { get; }

        /// <summary>
        /// The data type of converted values
        /// </summary>
        [CanBeNull]
        [JsonIgnore]
        MonDataType ConvertedDataType { get; }
    }
}
