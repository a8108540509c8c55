/*
 * Chooses where a status comes from: the default source or a field value.
 */
namespace Briretec.Mos.Stores.DataConnectors
{
    public enum MonStatusUsage : long
    {
        Default,
        FieldValue
    }
}
