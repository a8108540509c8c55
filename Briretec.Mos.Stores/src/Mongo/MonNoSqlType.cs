/*
 * Which NoSQL backend a Mongo store targets; MongoDb is the default.
 */
namespace Briretec.Mos.Stores.Mongo
{
    public enum MonNoSqlType : long
    {
        MongoDb,

        CosmosDb
    }
}
