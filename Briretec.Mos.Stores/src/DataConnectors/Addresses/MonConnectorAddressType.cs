/*
 * Lists the connector address kinds: Seed, Columnar, JPath, XPath and Variable.
 */
namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public enum MonConnectorAddressType
    {
        Seed,

        Columnar,

        JPath,

        XPath,

        Variable
    }
}
