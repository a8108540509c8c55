/*
 * Captures an endpoint device's Host and Port into a prototype and writes them onto each new
 * object once the inherited SSL fields are filled.
 */
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Stores.Common
{
	public abstract class MonEndpointDevicePrototype<TObject> :
		MonSslDevicePrototype<TObject>,
		IMonEndpointDevicePrototype
		where TObject : IMonEndpointDevice
	{
		#region COPY CONSTRUCTORS

		protected MonEndpointDevicePrototype(TObject original, MonPrototypeSettings settings)
			:base(original, settings)
		{
			Host = original.Host;
			Port = original.Port;
		}

		/// <summary>
		/// Builds from an id and child prototypes without an original, so Host stays null and Port
		/// zero until they are set.
		/// </summary>
		protected MonEndpointDevicePrototype(
			MonTextId originalId,
			IMonObjectPrototype[] childPrototypes,
			MonPrototypeSettings settings)
			: base(originalId, childPrototypes, settings)
		{ }
		
		#endregion COPY CONSTRUCTORS
		
		
		#region OBJECT MODEL
		protected override void Fill(TObject newObject)
		{
			base.Fill(newObject);

			newObject.Host = Host;
			newObject.Port = Port;
		}
		#endregion OBJECT MODEL
		

		#region PROPERTIES

		public string Host { get; set; }

		public int Port { get; set; }

		#endregion PROPERTIES
	}
}
