// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
    /// <summary>
    /// Takes the file a station announces with a file-ready message; FileReadyHandler returns one.
    /// </summary>
    public interface IFileReceiver
    {
    }
}
