/*
 * Write block kinds, Tag at 0 and Command at 1.
 */
namespace Briretec.Mos.Core.Devices.Runtime
{
    public enum MonWriteBlockKind
    {
        Tag,

        Command
    }
}
