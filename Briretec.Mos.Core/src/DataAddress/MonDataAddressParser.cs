/*
 * Base for parsers that turn address text into a data address prototype with the given settings;
 * it also holds the separator and marker characters for their syntax.
 */
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.DataAddress
{
    public abstract class MonDataAddressParser<TDataAddressPrototype> where TDataAddressPrototype : IMonDataAddressPrototype
    {
        public const char DATA_TYPE_SEPARATOR = '@';
        public const char INDEX_SEPARATOR = '.';
        public const string ELEMENTS_START_MARKER = "[";
        public const string ELEMENTS_END_MARKER = "]";

        #region Parse

        public abstract TDataAddressPrototype Parse(string input, MonPrototypeSettings settings);

        #endregion Parse
    }
}
