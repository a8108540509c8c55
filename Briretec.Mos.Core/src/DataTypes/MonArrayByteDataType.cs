using System.Data.Common;

namespace Briretec.Mos.Core.DataTypes {
	/// <summary>
	/// Represent an array of bytes with fixed size.
	/// Usually this data type is used for modbus.
	/// </summary>
	public sealed class MonArrayByteDataType : MonByteDataType {
		/// <summary>
		/// Create s a new array byte data type.
		/// </summary>
		public MonArrayByteDataType() : base( "BYTE[]", 4 ) { }

		/// <summary>
		/// Gets a value returned from DB.
		/// </summary>
		/// <param name="reader">The DB reader.</param>
		/// <param name="ordinal">The index of the requiered column value.</param>
		protected override byte GetScalarValueFromReaderCore( DbDataReader reader, int ordinal ) {
			// Reading from a database reader is not supported for the array form.
			throw new System.NotSupportedException();
		}

		/// <summary>
		/// Gets whether the data type is array type.
		/// </summary>
		public override bool IsArray => true;
	}
}
