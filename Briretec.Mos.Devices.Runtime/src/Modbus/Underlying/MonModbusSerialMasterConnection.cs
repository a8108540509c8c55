/*
 * Makes the base ConnectionHandlerAsync callable from MonModbusSerialServer, and discards whatever
 * result that handler produces.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Briretec.Mos.Devices.Runtime.Modbus.Underlying
{
    public class MonModbusSerialMasterConnection : MonModbusMasterConnection
    {
        public MonModbusSerialMasterConnection(MonModbusServer server, MonModbusMessageAdapter adapter) : base(server, adapter)
        {
        }

        public async Task ConnectionHandlerAsyncPublic(CancellationToken cancellationToken)
        {
            await ConnectionHandlerAsync(cancellationToken).ConfigureAwait(false);
        }
    }
}
