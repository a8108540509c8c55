/*
 * Captures an SSL device's SSL flag, verification mode and custom CA bundle into a prototype, and
 * Fill writes them onto a new object after the ancestor's Fill has run.
 */
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Security;

namespace Briretec.Mos.Stores.Common
{
	public abstract class MonSslDevicePrototype<TObject> :
		MonSecureDevicePrototype<TObject>,
		IMonSslDevicePrototype
		where TObject : IMonSslDevice
	{

		#region COPY CONSTRUCTORS

		protected MonSslDevicePrototype(TObject original, MonPrototypeSettings settings)
			: base(original, settings)
		{
			UseSsl = original.UseSsl;
			// A missing bundle stays null; otherwise the prototype keeps the result of Copy
			// instead of the original's reference, and Fill calls Copy again for every object it
			// fills.
			CustomCaCertificate = original.CustomCaCertificate?.Copy();
			SslVerificationMode = original.SslVerificationMode;
		}

		protected MonSslDevicePrototype(
			MonTextId originalId,
			IMonObjectPrototype[] childPrototypes,
			MonPrototypeSettings settings)
			: base(originalId, childPrototypes, settings)
		{
		}

		#endregion COPY CONSTRUCTORS


		#region OBJECT MODEL

		protected override void Fill(TObject newObject)
		{
			base.Fill(newObject);

			newObject.UseSsl = UseSsl;
			newObject.CustomCaCertificate = CustomCaCertificate?.Copy();
			newObject.SslVerificationMode = SslVerificationMode;
		}

		#endregion OBJECT MODEL


		#region PROPERTIES


		public bool UseSsl { get; set; }

		public MonSslVerificationMode SslVerificationMode { get; set; }

		public MonX509Bundle CustomCaCertificate { get; set; }
		
		#endregion PROPERTIES
	}
}
