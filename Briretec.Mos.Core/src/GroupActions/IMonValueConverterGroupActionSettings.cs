using Briretec.Mos.Core.Converters;

namespace Briretec.Mos.Core.GroupActions
{
    /// <summary>
    /// A settings for the "Set Value Converter" modification group action
    /// </summary>
    public interface IMonValueConverterGroupActionSettings
    {
        /// <summary>
        /// A flag showing whether the value converter will be modified
        /// </summary>
        bool ModifyConverter { get; set; }

        /// <summary>
        /// The converter prototype
        /// </summary>
        IMonValueConverterPrototype ConverterPrototype { get; set; }
    }
}
