/*
 * Holds the settings for an input-coil address (start, element count and data type) and turns them
 * into a MonInputCoils bound to a tag. The parser and MonInputCoils.GetKnownPrototype create it,
 * and CreateObject later builds the live address and hands it to the owning tag.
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
	///     Класс, представляющий прототип для link{MonInputCoils}.
	/// </summary>
	public sealed class MonInputCoilsPrototype
		: MonBooleanRegisterPrototype
	{
		/// <summary>
		///     Создает новый экземпляр класса link{MonInputCoilsPrototype}.
		/// </summary>
		public MonInputCoilsPrototype(MonPrototypeSettings settings)
			: base(Array.Empty<IMonObjectPrototype>(), settings, MonDataType.Boolean)
		{
		}

		/// <summary>
		/// Called from MonInputCoils.GetKnownPrototype with the address being described.
		/// </summary>
		internal MonInputCoilsPrototype([NotNull] MonInputCoils original, MonPrototypeSettings settings)
			: base(original, settings)
		{
		}

		/// <summary>
		/// Json.NET binds constructor arguments by parameter name, so the parameter order here does
		/// not matter; the saved data type replaces the Boolean default of the public constructor.
		/// </summary>
		[JsonConstructor]
		private MonInputCoilsPrototype(MonDataType dataType, MonPrototypeSettings settings)
			: base(Array.Empty<IMonObjectPrototype>(), settings, dataType)
		{
		}

		#region Implementation of MonDataTypePrototype
		protected override MonModbusDataAddress CreateObject(MonTag owner, MonSingleId newId, MonInstanceOptions options)
		{
			// The coil instance takes no data type of its own; the prototype's DataType reaches
			// the owner through SetDataAddressCore instead.
			var inputCoils = new MonInputCoils(owner.Context, StartAddress, NumberOfElements, options);
			owner.SetDataAddressCore(inputCoils, DataType);
			return inputCoils;
		}
		#endregion
	}
}
