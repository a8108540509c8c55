/*
 * Describes an internal-register address (offset, element count, data type, byte half and bit
 * index) and builds a matching MonInternalRegister for a tag. A new prototype starts as a Word,
 * and the parser then sets its fields. CreateObject copies all of those fields into the live
 * register before attaching it to the owning tag.
 */
#region

using System;
using Briretec.Mos.Core;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Tags;
using Newtonsoft.Json;

#endregion

namespace Briretec.Mos.Devices.Modbus.Addresses
{
	/// <summary>
	///     Класс, представляющий прототип для link{MonInternalRegister}.
	/// </summary>
	public sealed class MonInternalRegisterPrototype
		: MonNumericRegisterPrototype
	{
		/// <summary>
		///     Создает новый экземпляр класса link{MonInternalRegisterPrototype}.
		/// </summary>
		public MonInternalRegisterPrototype(MonPrototypeSettings settings)
			: base(Array.Empty<IMonObjectPrototype>(), settings, MonDataType.Word)
		{
		}

		/// <summary>
		/// Called from MonInternalRegister.GetKnownPrototype with the register being described.
		/// </summary>
		internal MonInternalRegisterPrototype([NotNull] MonInternalRegister original, MonPrototypeSettings settings)
			: base(original, settings)
		{
		}

		[JsonConstructor]
		private MonInternalRegisterPrototype(MonPrototypeSettings settings, MonDataType dataType)
			: base(Array.Empty<IMonObjectPrototype>(), settings, dataType)
		{
		}

		#region Implementation of MonDataTypePrototype
		protected override MonModbusDataAddress CreateObject(MonTag owner, MonSingleId newId, MonInstanceOptions options)
		{
			// IsMsb and BitIndex are passed through, so a byte half or single bit chosen by the
			// parser carries over into the live register.
			var inputRegister = new MonInternalRegister(owner.Context, StartAddress, DataType, NumberOfElements, IsMsb, BitIndex, options);
			owner.SetDataAddressCore(inputRegister, DataType);
			return inputRegister;
		}
		#endregion
	}
}
