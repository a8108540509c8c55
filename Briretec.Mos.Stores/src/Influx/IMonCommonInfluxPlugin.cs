/*
 * Adds retention policy and measurement names to a plugin that is both a database and a security
 * plugin.
 */
namespace Briretec.Mos.Stores.Influx
{
    public interface IMonCommonInfluxPlugin : Common.IMonCommonDatabasePlugin, Common.IMonCommonSecurityPlugin
    {
        string RetentionPolicy { get; set; }

        string Measurement { get; set; }
    }
}
