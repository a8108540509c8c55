using System;
using System.Data.Common;
using System.Globalization;

namespace Briretec.Mos.Core.DataTypes {
	/// <summary>
	/// Represent a single (scalar) BOOLEAN value.
	/// </summary>
	public sealed class MonScalarBooleanDataType : MonBooleanDataType {
		/// <summary>
		/// Creates a new scalar boolean data type.
		/// </summary>
		public MonScalarBooleanDataType() : base( "BOOLEAN", 1 ) { }

		/// <summary>
		/// Gets a value returned from DB; the stored value is converted to the type, so a
		/// column of a wider or narrower type reads as well.
		/// </summary>
		/// <param name="reader">The DB reader.</param>
		/// <param name="ordinal">The index of the requiered column value.</param>
		protected override bool GetScalarValueFromReaderCore( DbDataReader reader, int ordinal ) {
			return Convert.ToBoolean( reader.GetValue( ordinal ), CultureInfo.InvariantCulture );
		}

		/// <summary>
		/// Gets whether the data type is array type.
		/// </summary>
		public override bool IsArray => false;
	}
}
