/*
 * Holds the address string for a string data address and carries it between prototype and object:
 * one constructor copies it from an existing address, and Fill writes it back into a new one after
 * the base fields. CreateObject builds the address with the default data type, then passes it to
 * the owning tag along with this prototype's DataType. Hashing and equality both include Address.
 */
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using System;
using System.Collections.Generic;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Tags;
using Newtonsoft.Json;

namespace Briretec.Mos.Devices.OpcUaClient.Addresses
{
	/// <summary>
	/// A class that represents the prptotype of the OPCUA String DataAddress.
	/// </summary>
	public sealed class MonOpcUaClientStringDataAddressPrototype : MonOpcUaClientDataAddressPrototype<MonOpcUaClientStringDataAddress>, IMonOpcUaClientStringDataAddressPrototype
	{

		#region IMonOpcUaClientStringDataAddressPrototype

		public string Address { 
			get => _address;
			set => _address = value;
		}
		/// <summary>
		/// Starts at the same default as a new data address, so a prototype built from settings
		/// alone carries an empty address.
		/// </summary>
		private string _address = MonOpcUaClientStringDataAddress.DEFAULT_ADDRESS;

		#endregion

		#region Equation

		protected override void Fill(MonOpcUaClientStringDataAddress newObject)
		{
			base.Fill(newObject);
			newObject.Address = Address;
		}

		protected override MonOpcUaClientStringDataAddress CreateObject(MonTag owner, MonSingleId newId,
			MonInstanceOptions options)
		{
			var newObject = new MonOpcUaClientStringDataAddress(owner.Context, options);
			// The owner receives the prototype's DataType here, since the constructor above used
			// the default type.
			owner.SetDataAddressCore(newObject, DataType);
			return newObject;
		}

		protected override void GetHashCodeCore(IList<object> objects)
		{
			base.GetHashCodeCore(objects);
			// Kept in step with EqualsCore, which also compares Address.
			objects.Add(Address);
		}

		protected override void EqualsCore(IMonDataAddressPrototype prot, MonImmutableFalse trigger)
		{
			base.EqualsCore(prot, trigger);
			// A prototype of any other type never counts as equal.
			if (!(prot is MonOpcUaClientStringDataAddressPrototype td))
			{
				trigger.TurnOff();
				return;
			}

			// String != compares ordinally, so addresses differing only in case are unequal, and
			// two null addresses are equal.
			trigger.TurnOffIf(() => Address != td.Address);
		}

		#endregion

		#region refer to Object Model

		internal MonOpcUaClientStringDataAddressPrototype(MonOpcUaClientStringDataAddress original, MonPrototypeSettings settings) : base(original, settings)
		{
			Address = original.Address;
		}

		public MonOpcUaClientStringDataAddressPrototype(MonPrototypeSettings settings) : base(Array.Empty<IMonObjectPrototype>(), settings, MonOpcUaClientDataAddressUtils.DefaultDatatype)
		{
		}

		/// <summary>
		/// Used by Json.NET when restoring a prototype from JSON.
		/// </summary>
		[JsonConstructor]
		private MonOpcUaClientStringDataAddressPrototype(IMonObjectPrototype[] childPrototypes,
			MonPrototypeSettings settings, MonDataType dataType)
			: base(childPrototypes, settings, dataType)
		{
		}

		#endregion
	}
}
