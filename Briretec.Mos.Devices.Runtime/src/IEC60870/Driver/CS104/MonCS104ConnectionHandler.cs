/*
 * Declares a callback that gets a caller-supplied parameter and a MonConnectionEvent, and returns
 * nothing.
 */
namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS104
{
    public delegate void MonCS104ConnectionHandler(object parameter, MonConnectionEvent connectionEvent);
}
