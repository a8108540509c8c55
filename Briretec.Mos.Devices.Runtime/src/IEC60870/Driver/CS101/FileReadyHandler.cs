/*
 * Declares a callback that gets ca, ioa, the NameOfFile and the file length, and returns the
 * IFileReceiver to use.
 */
namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
	public delegate IFileReceiver FileReadyHandler(object parameter, int ca, int ioa,
		NameOfFile nof, int lengthOfFile);
}
