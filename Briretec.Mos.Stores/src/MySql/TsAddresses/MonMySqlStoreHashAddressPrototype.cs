using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Stores.Common.Addresses;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.MySql.TsAddresses
{
	/// <summary>
	/// A MySql hash address prototype
	/// </summary>
    public sealed class MonMySqlStoreHashAddressPrototype : MonTimeSeriesDbHashAddressPrototype<MonMySqlStoreHashAddress>, IMonMySqlStoreAddressPrototype
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="MonMySqlStoreHashAddressPrototype"/> class.
		/// </summary>
		/// <param name="settings">The settings.</param>
		public MonMySqlStoreHashAddressPrototype( MonPrototypeSettings settings ) : 
			base( new IMonObjectPrototype[0], settings )
		{
		}


		/// <summary>
		/// Builds a prototype back from a live hash address; GetKnownPrototype on the address uses
		/// this.
		/// </summary>
		internal MonMySqlStoreHashAddressPrototype( MonMySqlStoreHashAddress original, MonPrototypeSettings settings )
			: base( original, settings )
		{
		}

        /// <summary>
        /// Json.NET uses this private constructor when it reads a stored prototype; the public
        /// constructor always passes an empty child array instead.
        /// </summary>
        [JsonConstructor]
        private MonMySqlStoreHashAddressPrototype( IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings )
            : base( childPrototypes, settings )
        {
        }

		#region Core Methods

		/// <summary>
		/// Creates the instance.
		/// </summary>
		/// <param name="owner">The owner time series.</param>
		/// <param name="newId">The new identifier.</param>
		/// <param name="options">The options to use when creating the object</param>
		/// <returns>An instance of the address</returns>
		protected override MonMySqlStoreHashAddress CreateObject( MonTimeSeries owner, MonSingleId newId, MonInstanceOptions options )
		{
            // The address is built in the owner's context, and newId is not used here.
            MonMySqlStoreHashAddress address = new MonMySqlStoreHashAddress( owner.Context, options );
			// Attaching the address to its owner before returning means the caller never gets an
			// address that is not yet linked to its time series.
			owner.SetStoreAddressCore( address );

			// The returned address is the same instance the owner now holds.
			return address;
		}

		#endregion
	}
}
