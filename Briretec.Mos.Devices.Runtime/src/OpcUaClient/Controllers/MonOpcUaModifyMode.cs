/*
 * Lists the two modification modes, Add as 0 and Remove as 1.
 */
namespace Briretec.Mos.Devices.Runtime.OpcUaClient.Controllers
{
	public enum MonOpcUaModifyMode
	{
        Add,
        Remove
	}
}
