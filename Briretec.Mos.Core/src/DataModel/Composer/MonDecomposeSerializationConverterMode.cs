/*
 * The two modes of the decompose serialization converter: reference or location.
 */
namespace Briretec.Mos.Core.DataModel.Composer
{
    public enum MonDecomposeSerializationConverterMode
    {
        Reference,
        Location
    }
}
