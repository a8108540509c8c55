/*
 * Defines the asynchronous Modbus master contract, which is disposable and exposes its transport.
 * Each operation takes a byte slave address, an int inter-request delay and a CancellationToken.
 * Coil and input reads yield bool arrays, register reads yield ushort arrays, and writes complete
 * as plain Tasks.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Briretec.Mos.Devices.Runtime.Modbus.Driver
{
	public interface IModbusMaster : IDisposable
    {
        IModbusTransport Transport { get; }

		/// <summary>
		/// The count is a ushort, so it ranges from 0 to 65535 points starting at startAddress.
		/// </summary>
		Task<bool[]> ReadCoilsAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints, int interRequestDelay,
			CancellationToken cancellationToken);

		Task<bool[]> ReadInputsAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints,
			int interRequestDelay, CancellationToken cancellationToken);

		Task<ushort[]> ReadHoldingRegistersAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints,
			int interRequestDelay, CancellationToken cancellationToken);

		Task<ushort[]> ReadInputRegistersAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints,
			int interRequestDelay, CancellationToken cancellationToken);

		Task WriteSingleCoilAsync(byte slaveAddress, ushort coilAddress, bool value, int interRequestDelay,
			CancellationToken cancellationToken);

		Task WriteSingleRegisterAsync(byte slaveAddress, ushort registerAddress, ushort value, int interRequestDelay,
			CancellationToken cancellationToken);

		Task WriteMultipleRegistersAsync(byte slaveAddress, ushort startAddress, ushort[] data, int interRequestDelay,
			CancellationToken cancellationToken);

		Task WriteMultipleCoilsAsync(byte slaveAddress, ushort startAddress, bool[] data, int interRequestDelay,
			CancellationToken cancellationToken);

		/// <summary>
		/// This call combines a write of writeData at startWriteAddress with a read of
		/// numberOfPointsToRead registers from startReadAddress in one request, and returns the
		/// registers read.
		/// </summary>
		Task<ushort[]> ReadWriteMultipleRegistersAsync(byte slaveAddress, ushort startReadAddress, ushort numberOfPointsToRead,
			ushort startWriteAddress, ushort[] writeData, int interRequestDelay, CancellationToken cancellationToken);

		/// <summary>
		/// The new() constraint lets an implementation create the TResponse itself, and TResponse
		/// must also be an IModbusMessage.
		/// </summary>
		Task<TResponse> ExecuteCustomMessageAsync<TResponse>(IModbusMessage request, int interRequestDelay,
			CancellationToken cancellationToken) where TResponse : IModbusMessage, new();

		/// <summary>
		/// In a Modbus mask write the register becomes (current AND andMask) OR (orMask AND NOT
		/// andMask). For example, current 0x00FF with andMask 0x0F0F and orMask 0x3030 gives 0x000F
		/// OR 0x3030, which is 0x303F.
		/// </summary>
		Task MaskWriteHoldingRegisterAsync(byte slaveAddress, ushort startAddress, ushort andMask, ushort orMask, int interRequestDelay, CancellationToken cancellationToken);
	}
}
