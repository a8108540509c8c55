using System.Data.Common;

namespace Briretec.Mos.Core.DataTypes {
	/// <summary>
	/// Represents a date time array (of <see cref="System.DateTime"/>) data type.
	/// </summary>
	public sealed class MonArrayDateTimeDataType : MonDateTimeDataType {
		/// <summary>
		/// Creates a new <see cref="MonArrayDateTimeDataType"/>.
		/// </summary>
		public MonArrayDateTimeDataType() : base( "DATETIME[]", 22 ) { }

		/// <summary>
		/// Gets a value returned from DB.
		/// </summary>
		/// <param name="reader">The DB reader.</param>
		/// <param name="ordinal">The index of the requiered column value.</param>
		protected override System.DateTime GetScalarValueFromReaderCore( DbDataReader reader, int ordinal ) {
			// Reading from a database reader is not supported for the array form.
			throw new System.NotSupportedException();
		}

		/// <summary>
		/// Gets whether the data type is array type.
		/// </summary>
		public override bool IsArray => true;
	}
}
