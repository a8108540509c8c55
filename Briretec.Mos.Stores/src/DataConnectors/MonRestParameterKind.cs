/*
 * Marks a REST parameter as either a query parameter or an HTTP header.
 */
namespace Briretec.Mos.Stores.DataConnectors
{
    public enum MonRestParameterKind : long
    {
        QueryParam,
        HttpHeader,
    }
}
