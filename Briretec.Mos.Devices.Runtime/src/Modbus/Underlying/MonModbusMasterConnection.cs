/*
 * Base for a server-side connection that answers Modbus requests arriving through a message
 * adapter. Each ConnectionHandlerAsync call takes at most one frame and looks up a handler for its
 * function code in the server's factory. The handler parses the request and runs it against the
 * addressed slave, and the connection sends back either its response or a Modbus exception
 * response. The connection also updates per-slave read and write counters and the last-activity
 * timestamp, and refuses to run once KillConnection has marked it dead.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Common.Errors;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.Runtime.Modbus.Driver;
using Briretec.Mos.Devices.Runtime.Modbus.Driver.Message;

namespace Briretec.Mos.Devices.Runtime.Modbus.Underlying
{
    public abstract class MonModbusMasterConnection
    {
        #region fields

        protected readonly MonModbusServer Server;
        /// <summary>
        /// volatile, so a KillConnection call from another thread is seen by the next handler call
        /// without locking.
        /// </summary>
        private volatile bool _isDead;

        #endregion

        #region constructor/destructor

        protected MonModbusMasterConnection(MonModbusServer server, MonModbusMessageAdapter adapter)
        {
            // Seeded at creation so the timestamp holds a value before the first response is sent.
            LastCommTimestamp = MonDateTimeUtils.UptimeMilliseconds;
            Server = server ?? throw new ArgumentNullException(nameof(server));
            Adapter = adapter ?? throw new ArgumentNullException(nameof(adapter));
        }

        #endregion

        #region protected fuctions

        /// <summary>
        /// Returns true only when a request was parsed and handled without an exception; failures
        /// that still produce an exception response return false.
        /// </summary>
        protected virtual async Task<bool> ConnectionHandlerAsync(CancellationToken cancellationToken)
        {
            var messageComplete = false;

            cancellationToken.ThrowIfCancellationRequested();

            if (IsDead)
                throw new InvalidOperationException(@"Connection was destroyed");

            // When no frame arrives, the call skips to the pause below and returns false.
            var result = await Adapter.TakeAsync(true, cancellationToken).ConfigureAwait(false);

            if (result.IsCompleted)
            {
                var incomingData = result.Message;

                var functionService = Server.Factory.GetFunctionService(incomingData.FunctionCode);
                MonModbusSlaveData slave = null;

                IModbusMessage response;
                if (functionService == null)
                {
                    // Exception responses set the high bit of the function code, so request code 3
                    // becomes 0x83.
                    var exceptionFunctionCode = (byte) (0x80 + incomingData.FunctionCode);
                    response = new SlaveExceptionResponse(incomingData.SlaveId, exceptionFunctionCode, SlaveExceptionCode.IllegalFunction);
                }
                else
                {
                    try
                    {
                        var request = functionService.CreateRequest(incomingData.Data);
                        // The transaction id from the frame is copied so the response can echo it.
                        request.TransactionId = incomingData.TransactionId;
                        slave = Server.FindSlave(request.SlaveAddress);
                        response = functionService.HandleSlaveRequest(request, slave);

                        messageComplete = true;
                    }
                    catch (MonBadChecksumException)
                    {
                        // A corrupt frame gets no reply; the receive buffer is flushed so the
                        // remaining bytes do not spoil the next frame.
                        Adapter?.Connector?.SilentFlushRecvBuffer();
                        response = null;
                    }
                    catch (MonBadMessageException)
                    {
                        Adapter?.Connector?.SilentFlushRecvBuffer();
                        var exceptionBadRequestFunctionCode = (byte) (0x80 + incomingData.FunctionCode);
                        response = new SlaveExceptionResponse(incomingData.SlaveId, exceptionBadRequestFunctionCode, SlaveExceptionCode.IllegalDataValue);
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        // An out-of-range argument from parsing or handling maps to
                        // IllegalDataAddress; any other exception maps to SlaveDeviceFailure.
                        var exceptionOutOfRangeFunctionCode = (byte) (0x80 + incomingData.FunctionCode);
                        response = new SlaveExceptionResponse(incomingData.SlaveId, exceptionOutOfRangeFunctionCode, SlaveExceptionCode.IllegalDataAddress);
                    }
                    catch (Exception)
                    {
                        var exceptionDefaultFunctionCode = (byte) (0x80 + incomingData.FunctionCode);
                        response = new SlaveExceptionResponse(incomingData.SlaveId, exceptionDefaultFunctionCode, SlaveExceptionCode.SlaveDeviceFailure);
                    }
                }

                if (response != null)
                {
                    response.TransactionId = incomingData.TransactionId;
                    await Adapter.PutAsync(response, cancellationToken).ConfigureAwait(false);

                    if (slave != null)
                    {
                        // Codes 1 to 4 count as reads, 5, 6, 15 and 16 as writes, and 23
                        // (read/write multiple registers) as both; slave stays null when the
                        // failure came before FindSlave, so such requests are not counted.
                        if ((incomingData.FunctionCode == 3) || (incomingData.FunctionCode == 1) || (incomingData.FunctionCode == 4) || (incomingData.FunctionCode == 2))
                            slave.IncreaseIncomingReadRequests();
                        else if ((incomingData.FunctionCode == 5) || (incomingData.FunctionCode == 15) || (incomingData.FunctionCode == 6) || (incomingData.FunctionCode == 16))
                            slave.IncreaseIncomingWriteRequests();
                        else if (incomingData.FunctionCode == 23)
                        {
                            slave.IncreaseIncomingReadRequests();
                            slave.IncreaseIncomingWriteRequests();
                        }
                    }

                    // Activity is recorded only when a response was actually sent.
                    LastCommTimestamp = MonDateTimeUtils.UptimeMilliseconds;
                }
            }

            // A short MonClock pause follows every call, whether or not a frame arrived.
            await MonClock.WaitAsync(2, cancellationToken).ConfigureAwait(false);

            return messageComplete;
        }

        #endregion

        #region virtual functions

        /// <summary>
        /// Only sets the flag; the next ConnectionHandlerAsync call then throws
        /// InvalidOperationException.
        /// </summary>
        public virtual void KillConnection()
        {
            _isDead = true;
        }

        #endregion

        #region properties

        protected MonModbusMessageAdapter Adapter { get; }

        public bool IsDead => _isDead;

        protected long LastCommTimestamp { get; private set; }

        #endregion
    }
}
