/*
 * Adds an internal way to set a converter by type with instance options.
 */
using Briretec.Mos.Core.Converters;

namespace Briretec.Mos.Core.ObjectModel
{
    internal interface IMonValueConverterOwnerInternal : IMonValueConverterOwner
    {
        T SetValueConverterInternal<T>(MonInstanceOptions options) where T : IMonValueConverter;
    }
}
