/*
 * Chooses how rows are inserted; Auto is zero and therefore the default.
 */
namespace Briretec.Mos.Stores.DataConnectors
{
    public enum MonInsertMode : long
    {
        Auto = 0,
        MultiValues,
        MultiStatements
    }
}
