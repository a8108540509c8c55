using System.Data.Common;

namespace Briretec.Mos.Core.DataTypes {
	/// <summary>
	/// Represent an array(i.e multi) of double data type = 64 bits of data usually used for floating point numbers, using IEEE-754 calculation.
	/// This data usually used for Allied Block, Modbus Driver and SQL DB.
	/// </summary>
	public sealed class MonArrayDoubleDataType : MonDoubleDataType {
		/// <summary>
		/// Create s a new array double data type.
		/// </summary>
		public MonArrayDoubleDataType() : base( "DOUBLE[]", 20 ) { }

		/// <summary>
		/// Gets a value returned from DB.
		/// </summary>
		/// <param name="reader">The DB reader.</param>
		/// <param name="ordinal">The index of the requiered column value.</param>
		protected override double GetScalarValueFromReaderCore( DbDataReader reader, int ordinal ) {
			// Reading from a database reader is not supported for the array form.
			throw new System.NotSupportedException();
		}

		/// <summary>
		/// Gets whether the data type is array type.
		/// </summary>
		public override bool IsArray => true;
	}
}
