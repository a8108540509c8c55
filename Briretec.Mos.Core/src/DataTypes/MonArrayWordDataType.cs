using System.Data.Common;

namespace Briretec.Mos.Core.DataTypes {
	/// <summary>
	/// Represent an array(i.e multi) of WORD values.
	/// </summary>
	public sealed class MonArrayWordDataType : MonWordDataType {
		/// <summary>
		/// Creates a new array word data type.
		/// </summary>
		public MonArrayWordDataType() : base( "WORD[]", 6 ) { }

		/// <summary>
		/// Gets a value returned from DB.
		/// </summary>
		/// <param name="reader">The DB reader.</param>
		/// <param name="ordinal">The index of the requiered column value.</param>
		protected override ushort GetScalarValueFromReaderCore( DbDataReader reader, int ordinal ) {
			// Reading from a database reader is not supported for the array form.
			throw new System.NotSupportedException();
		}

		/// <summary>
		/// Gets whether the data type is array type.
		/// </summary>
		public override bool IsArray => true;
	}
}
