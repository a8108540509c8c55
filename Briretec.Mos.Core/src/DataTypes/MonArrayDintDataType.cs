using System.Data.Common;

namespace Briretec.Mos.Core.DataTypes {
	/// <summary>
	/// Represent a array(i.e multi) of d-int data type = 32 bits of data, signed (using windows calc).
	/// This data usually used for Allied Block and Modbus Driver.
	/// </summary>
	public sealed class MonArrayDintDataType : MonDintDataType {
		/// <summary>
		/// Create s a new array d-int data type.
		/// </summary>
		public MonArrayDintDataType() : base( "DINT[]", 12 ) { }

		/// <summary>
		/// Gets a value returned from DB.
		/// </summary>
		/// <param name="reader">The DB reader.</param>
		/// <param name="ordinal">The index of the requiered column value.</param>
		protected override int GetScalarValueFromReaderCore( DbDataReader reader, int ordinal ) {
			// Reading from a database reader is not supported for the array form.
			throw new System.NotSupportedException();
		}

		/// <summary>
		/// Gets whether the data type is array type.
		/// </summary>
		public override bool IsArray => true;
	}
}
