/*
 * Whether a timestamp is the current time or is taken from a field value.
 */
namespace Briretec.Mos.Stores.DataConnectors
{
    public enum MonTimestampUsage : long
    {
        CurrentTime,
        FieldValue
    }
}
