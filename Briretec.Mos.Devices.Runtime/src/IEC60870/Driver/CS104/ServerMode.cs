/*
 * Lists server modes that differ in how redundancy groups are formed: one group, one per
 * connection, or several.
 */
namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS104
{
    public enum ServerMode
    {
        SINGLE_REDUNDANCY_GROUP,
        CONNECTION_IS_REDUNDANCY_GROUP,
        MULTIPLE_REDUNDANCY_GROUPS
    };
}
