#region

using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core;


#endregion

namespace Briretec.Mos.Devices.Modbus.Addresses
{
	/// <summary>
	///     Класс представляет подмножество сегмента сущностей Discretes Input (1) в модели данных Modbus
	///     Представляет элемент модели данных MOS, который отображает источник данных в формате Coils
	///     Coils - Входные дискретные катушки
	/// </summary>
	public sealed class MonInputCoils
		: MonBooleanRegister
	{
		/// <summary>
		///     Создает новый экземпляр класса link{MonInputCoils}.
		/// </summary>
		public MonInputCoils(IMonContext context, MonInstanceOptions options)
			: base(context, options)
		{
			// The parameterless form always starts at address zero; the number of elements is left
			// to the base class.
			StartAddress = 0;
		}

		/// <summary>
		///     Создает новый экземпляр класса link{MonInputCoils} с указанным начальным адресом и количеством элементов.
		/// </summary>
		public MonInputCoils(IMonContext context, uint startAddress, uint numberOfElements, MonInstanceOptions options)
			: base(context, options)
		{
			// Start address is the offset within the input bit range. The parser has already
			// removed the 100000 prefix, so it is not the text address.
			StartAddress = startAddress;
			NumberOfElements = numberOfElements;
		}

		/// <summary>
		/// Used when the object is restored from a stamp. Address fields come from there, not from
		/// this constructor.
		/// </summary>
		private MonInputCoils(MonObjectStamp stamp, MonDataType dataType)
			: base(stamp, dataType)
		{
		}

		/// <summary>
		/// Read-only depends on the operation mode through the shared Modbus helper, not on a fixed
		/// value for input bits.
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
		public override MonModbusDataAddressPrototype GetKnownPrototype(MonPrototypeSettings settings) => new MonInputCoilsPrototype(this, settings);
		#endregion
	}
}
