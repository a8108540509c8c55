using System.Data.Common;

namespace Briretec.Mos.Core.DataTypes {
	/// <summary>
	/// Represent a single (scalar) DOUBLE value.
	/// </summary>
	public sealed class MonScalarDoubleDataType : MonDoubleDataType {
		/// <summary>
		/// Creates a new scalar double data type.
		/// </summary>
		public MonScalarDoubleDataType() : base( "DOUBLE", 19 ) { }

		/// <summary>
		/// Gets a value returned from DB; the stored value is converted to the type, so a
		/// column of a wider or narrower type reads as well.
		/// </summary>
		/// <param name="reader">The DB reader.</param>
		/// <param name="ordinal">The index of the requiered column value.</param>
		protected override double GetScalarValueFromReaderCore( DbDataReader reader, int ordinal ) {
			return StrictConvertScalarValue( reader.GetValue( ordinal ) );
		}

		/// <summary>
		/// Gets whether the data type is array type.
		/// </summary>
		public override bool IsArray => false;
	}
}
