using Briretec.Common.Utils;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Validation;
using PostSharp.Aspects;
using System;
using System.ComponentModel;
using System.Linq;

namespace Briretec.Mos.Devices.OpcUaClient.Addresses
{
	/// <summary>
	/// A class that represents the OPCUA String DataAddress.
	/// </summary>
	public sealed class MonOpcUaClientStringDataAddress : MonOpcUaClientDataAddress<MonOpcUaClientStringDataAddressPrototype>, IMonOpcUaClientStringDataAddress
	{
		/// <summary>
		/// The address display name.
		/// </summary>
		public const string ADDRESS_DISPLAY_NAME = "Address";
		/// <summary>
		/// Illegal characters for the address.
		/// </summary>
		public const string ADDRESS_ILLEGAL_CHARACTERS = "@";

		/// <summary>
		/// The default address.
		/// </summary>
		public const string DEFAULT_ADDRESS = "";

		#region IMonOpcUaClientStringDataAddress

		/// <inheritdoc />
		public override MonOpcUaClientDataAddressSortOrder OpcUaClientDataAddressType => MonOpcUaClientDataAddressSortOrder.String;

		/// <summary>
		/// Setting Address requires the Update Tag permission, and the value is rejected if it contains
		/// any character in ADDRESS_ILLEGAL_CHARACTERS, so '@' can never be part of a stored
		/// address.
		/// </summary>
		[MonCallerAccess]
		[MonPermission(MonTagPermissions.UpdateTag)]
		[MonIllegalCharactersValidation(FieldName = ADDRESS_DISPLAY_NAME, IllegalCharacters = ADDRESS_ILLEGAL_CHARACTERS)]
		[DisplayName(ADDRESS_DISPLAY_NAME)]
		public string Address { 
			get => GetAddress();
			set => SetAddress(value);
		}

		private string GetAddress()
		{
			return _address;
		}

		private void SetAddress(string value)
		{
			_address = value;
		}

		/// <summary>
		/// Links the field to Address so the aspect settings on the property apply to this backing
		/// value.
		/// </summary>
		[MonAspectSettings(RelatedProperties = new[] { nameof(Address) })]
		private string _address = DEFAULT_ADDRESS;

		#endregion

		#region Equation

		/// <inheritdoc />
		public override MonOpcUaClientStringDataAddressPrototype GetKnownPrototype(MonPrototypeSettings settings)
		{
			return new MonOpcUaClientStringDataAddressPrototype(this, settings);
		}

		/// <inheritdoc />
		public override int CompareTo(IMonDataAddressBase other)
		{
			// The base ordering decides first; address and data type only break ties between equal
			// base results.
			int originalValue = base.CompareTo(other);
			// Against any other kind of address only the base result counts, so mixed collections
			// still sort consistently.
			if (!(other is IMonOpcUaClientStringDataAddress td))
				return originalValue;
			if (originalValue != 0)
				return originalValue;
			// Ordinal comparison is case-sensitive and byte-wise, so "B" sorts before "a" because
			// 66 is less than 97.
			if (string.Compare(Address, td.Address, StringComparison.Ordinal) != 0)
				return string.Compare(Address, td.Address, StringComparison.Ordinal);
			// The data type name breaks the last tie, ignoring case, so "Int32" and "int32"
			// compare as equal.
			return string.Compare(DataType.Name, td.DataType.Name, StringComparison.OrdinalIgnoreCase);
		}

		#endregion

		#region refer to Object Model

		/// <summary>
		/// Creates the address with the data type by default; the prototype then sets the type and
		/// the values it carries.
		/// </summary>
		internal MonOpcUaClientStringDataAddress(IMonContext context, MonInstanceOptions options)
		    : this(context, MonOpcUaClientDataAddressUtils.DefaultDatatype, options)
		{
		}

		protected MonOpcUaClientStringDataAddress(IMonContext context, MonDataType dataType, MonInstanceOptions options): base(context, dataType, options)
		{
		}

		/// <summary>
		/// Constructs an instance of <see cref="MonOpcUaClientStringDataAddress"/> from its prototype.
		/// </summary>
		/// <param name="stamp">The reference of the parent stamp.</param>
		/// <param name="dataType">DataType of the data address.</param>
		/// <remarks>This constructor is only for the use of the Object Model infrastructure.</remarks>
		protected MonOpcUaClientStringDataAddress(MonObjectStamp stamp, MonDataType dataType) : base(stamp, dataType)
		{
		}

		#endregion

	}
}
