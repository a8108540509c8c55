#region

using Briretec.Mos.Core;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;

#endregion

namespace Briretec.Mos.Devices.Modbus.Addresses
{
	/// <summary>
	///     Класс представляет подмножество сегмента сущностей Input Registers (4) в модели данных Modbus
	///     Представляет элемент модели данных MOS, который обменивается с устройством протокол Modbus в адресной схеме
	///     Schneider M340/M580
	/// </summary>
	public sealed class MonInternalRegister
		: MonModbusNumericRegister
	{
		/// <summary>
		///     Создает новый экземпляр класса link{MonInternalRegister}.
		/// </summary>
		public MonInternalRegister(IMonContext context, uint startAddress, MonDataType dataType, uint numberOfElements, bool isMsb, uint bitIndex, MonInstanceOptions options)
			: base(context, dataType, options)
		{
			// Start address is the offset within the input register range. For example, text
			// 300010 gives 10 here.
			StartAddress = startAddress;
			NumberOfElements = numberOfElements;
			// Says which half of the register is meant when the data type is a byte. It has no
			// effect for wider types.
			IsMsb = isMsb;
			// Bit index is only meaningful when the data type is Boolean. The parser sets both
			// together.
			BitIndex = bitIndex;
		}

		/// <summary>
		/// A whole Word register at address zero, as a new prototype has it; SetDataAddress&lt;T&gt;()
		/// creates the register this way.
		/// </summary>
		internal MonInternalRegister(IMonContext context, MonInstanceOptions options)
			: base(context, MonDataType.Word, options)
		{
		}

		/// <summary>
		/// Restores the object from a stamp. Address fields are not set by this constructor.
		/// </summary>
		private MonInternalRegister(MonObjectStamp stamp, MonDataType dataType)
			: base(stamp, dataType)
		{
		}

		/// <summary>
		/// Read-only status comes from the operation mode helper shared by the Modbus addresses.
		/// </summary>
		public override bool IsReadOnly => MonModbusUtils.IsReadOnlyOperationMode(this);

		#region Implementation of IMonDataAddress

		/// <summary>
		///     Возвращает прототип этого источника данных, связанного с указанным владельцем.
		/// </summary>
		/// <param name="settings">Настройки прототипа, определяющие способ создания прототипа.</param>
		/// <returns>
		///     Прототип этого источника данных.
		/// </returns>
		public override MonModbusDataAddressPrototype GetKnownPrototype(MonPrototypeSettings settings) => new MonInternalRegisterPrototype(this, settings);
		#endregion
	}
}
