/*
 * Table item pairing Prefix and Uri; the two constants give display names for those properties.
 */
namespace Briretec.Mos.Stores.DataConnectors
{
    public interface IMonCommonNsTableItem
    {
        public const string PrefixDisplayName = "Prefix";
        public const string UriDisplayName = "URI";

        string Prefix { get; set; }
        string Uri { get; set; }

    }
}
