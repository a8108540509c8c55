/*
 * Holds the settings for an output-coil address and turns them into a MonOutputCoils bound to a
 * tag. The parser creates it for numbers in the output-coil range. CreateObject later builds the
 * live address from StartAddress and NumberOfElements and registers it with the owning tag under
 * the prototype's DataType.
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
	///     Класс, представляющий прототип для link{MonOutputCoils}.
	/// </summary>
	public sealed class MonOutputCoilsPrototype
		: MonBooleanRegisterPrototype
	{
		/// <summary>
		///     Создает новый экземпляр класса link{MonOutputCoilsPrototype}.
		/// </summary>
		public MonOutputCoilsPrototype(MonPrototypeSettings settings)
			: base(Array.Empty<IMonObjectPrototype>(), settings, MonDataType.Boolean)
		{
		}

		/// <summary>
		/// Builds a prototype from an existing MonOutputCoils address.
		/// </summary>
		internal MonOutputCoilsPrototype([NotNull] MonOutputCoils original, MonPrototypeSettings settings)
			: base(original, settings)
		{
		}
		
		/// <summary>
		/// Used by Json.NET to restore a saved prototype. Arguments bind by name, and the saved
		/// data type replaces the Boolean default.
		/// </summary>
		[JsonConstructor]
		private MonOutputCoilsPrototype(MonPrototypeSettings settings, MonDataType dataType)
			: base(Array.Empty<IMonObjectPrototype>(), settings, dataType)
		{
		}
		#region Implementation of MonDataTypePrototype
		protected override MonModbusDataAddress CreateObject(MonTag owner, MonSingleId newId, MonInstanceOptions options)
		{
			// Coils take no data type of their own; the owner receives it through
			// SetDataAddressCore.
			var outputCoils = new MonOutputCoils(owner.Context, StartAddress, NumberOfElements, options);
			owner.SetDataAddressCore(outputCoils, DataType);
			return outputCoils;
		}
		#endregion
	}
}
