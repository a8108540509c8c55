/*
 * Two choices, stored as long, for tag values once communication is lost.
 */
namespace Briretec.Mos.Core.Devices
{
    public enum MonActionAfterCommLost : long
    {
        ResetTagsToDefaultValue,

        KeepTagsLastValue
    }
}
