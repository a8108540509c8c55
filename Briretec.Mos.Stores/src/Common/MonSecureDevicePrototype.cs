/*
 * Holds a copy of a credential-bearing capacity device. The constructor that takes an existing
 * object copies its UseCredentials, Username and Password. Fill writes those three values onto a
 * newly built object once the base class has filled its own values. The password goes through
 * MonXorEncryptJsonConverter when the prototype is serialized with Json.NET.
 */
#region Imports

using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Newtonsoft.Json;

#endregion

namespace Briretec.Mos.Stores.Common
{ 
	public abstract class MonSecureDevicePrototype<TObject> : MonCapacityDevicePrototype<IMonDeviceGroup, TObject>, IMonSecureDevicePrototype where TObject : IMonSecureDevice, IMonCapacityDevice
	{
#region Constructor

		protected MonSecureDevicePrototype(TObject original, MonPrototypeSettings settings) : base(original, settings)
		{
			UseCredentials = original.UseCredentials;
			Username = original.Username;
			Password = original.Password;
		}


		/// <summary>
		/// The id-based constructor sets no credential properties itself, so they start at false
		/// and null unless assigned later.
		/// </summary>
		protected MonSecureDevicePrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings) : base(originalId, childPrototypes, settings)
		{
		}


#endregion


		protected override void Fill(TObject newObject)
		{
			// The credentials are written after base.Fill, so these values are what the new object
			// ends up with.
			base.Fill(newObject);
			newObject.UseCredentials = UseCredentials;
			newObject.Username = Username;
			newObject.Password = Password;
		}


#region Properties

		public bool UseCredentials { get; set; }


		public string Username { get; set; }


		/// <summary>
		/// Only Password uses the custom converter; UseCredentials and Username serialize as plain
		/// JSON values.
		/// </summary>
		[JsonConverter(typeof(Core.Json.MonXorEncryptJsonConverter))]
		public string Password { get; set; }

#endregion

	}

}
