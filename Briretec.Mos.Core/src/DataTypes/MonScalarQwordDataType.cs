using System.Data.Common;

namespace Briretec.Mos.Core.DataTypes {
	/// <summary>
	/// Represent a single (scalar) QWORD value.
	/// </summary>
	public sealed class MonScalarQwordDataType : MonQwordDataType {
		/// <summary>
		/// Creates a new scalar qword data type.
		/// </summary>
		public MonScalarQwordDataType() : base( "QWORD", 13 ) { }

		/// <summary>
		/// Gets a value returned from DB; the stored value is converted to the type, so a
		/// column of a wider or narrower type reads as well.
		/// </summary>
		/// <param name="reader">The DB reader.</param>
		/// <param name="ordinal">The index of the requiered column value.</param>
		protected override ulong GetScalarValueFromReaderCore( DbDataReader reader, int ordinal ) {
			return StrictConvertScalarValue( reader.GetValue( ordinal ) );
		}

		/// <summary>
		/// Gets whether the data type is array type.
		/// </summary>
		public override bool IsArray => false;
	}
}
