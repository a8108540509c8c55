using System.Data.Common;

namespace Briretec.Mos.Core.DataTypes {
	/// <summary>
	/// Represent a single (scalar) DWORD value.
	/// </summary>
	public sealed class MonScalarDwordDataType : MonDwordDataType {
		/// <summary>
		/// Creates a new scalar dword data type.
		/// </summary>
		public MonScalarDwordDataType() : base( "DWORD", 9 ) { }

		/// <summary>
		/// Gets a value returned from DB; the stored value is converted to the type, so a
		/// column of a wider or narrower type reads as well.
		/// </summary>
		/// <param name="reader">The DB reader.</param>
		/// <param name="ordinal">The index of the requiered column value.</param>
		protected override uint GetScalarValueFromReaderCore( DbDataReader reader, int ordinal ) {
			return StrictConvertScalarValue( reader.GetValue( ordinal ) );
		}

		/// <summary>
		/// Gets whether the data type is array type.
		/// </summary>
		public override bool IsArray => false;
	}
}
