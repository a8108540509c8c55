using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Stores.Common;
using Briretec.Mos.Stores.Common.Addresses;
using Briretec.Mos.Stores.MsSql.TsAddresses;

namespace Briretec.Mos.Stores.MsSql
{
	/// <summary>
	/// A SqlServer<see cref="IMonStoreAddressParser" />
	/// </summary>
    public class MonMsSqlStoreAddressParser : MonTimeSeriesDbStoreAddressParser<IMonMsSqlStoreAddressPrototype>
	{
		#region Overrides of MonTimeSeriesDbStoreAddressParser<IMonMsSqlStoreAddressPrototype>

		/// <summary>
		/// Creates the path address.
		/// </summary>
		/// <param name="settings">The settings.</param>
		/// <returns>Instance of the store address</returns>
		protected override IMonTimeSeriesDbStorePathAddressPrototype CreatePathAddress( MonPrototypeSettings settings )
		{
			// Each call returns a new SQL Server path prototype built from the given settings;
			// none is cached.
			return new MonMsSqlStorePathAddressPrototype( settings );
		}


		/// <summary>
		/// Creates the hash address.
		/// </summary>
		/// <param name="settings">The settings.</param>
		/// <returns>Instance of the store address</returns>
		protected override IMonTimeSeriesDbStoreHashAddressPrototype CreateHashAddress( MonPrototypeSettings settings )
		{
			// Each call returns a new SQL Server hash prototype; the base parser decides when this
			// kind is chosen.
			return new MonMsSqlStoreHashAddressPrototype( settings );
		}

		/// <summary>
		/// Creates the custom address.
		/// </summary>
		/// <param name="settings">The settings.</param>
		/// <returns>Instance of the store address</returns>
		protected override IMonTimeSeriesDbStoreCustomAddressPrototype CreateCustomAddress( MonPrototypeSettings settings )
		{
			// Each call returns a new SQL Server custom prototype built from the given settings.
			return new MonMsSqlStoreCustomAddressPrototype( settings );
		}
		#endregion
	}
}
