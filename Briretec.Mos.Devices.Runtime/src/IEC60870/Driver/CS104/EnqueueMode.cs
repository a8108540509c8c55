/*
 * Lists three enqueue policy choices: REMOVE_OLDEST, IGNORE and THROW_EXCEPTION.
 */
namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS104
{
    public enum EnqueueMode
    {
        REMOVE_OLDEST, IGNORE, THROW_EXCEPTION
    }
}
