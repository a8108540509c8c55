/*
 * Picks the path language of a path data address; XPath is the zero default.
 */
namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public enum MonPathAddressType
    {
        XPath,

        JPath
    }
}
