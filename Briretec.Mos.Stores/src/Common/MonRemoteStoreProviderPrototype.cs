/*
 * Holds a remote store provider's credential, SSL and timeout settings in an editable prototype
 * and applies them to a newly built provider. The constructor taking an original reads each
 * setting after the base constructor has run. Fill mirrors that copy in the other direction after
 * base.Fill, and derived prototypes call it before adding their own settings. Password is marked
 * for MonXorEncryptJsonConverter, so it is written through that converter when the prototype is
 * serialized with Newtonsoft.Json.
 */
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Stores;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Stores.Annotations;
using Newtonsoft.Json;
using PostSharp.Patterns.Model;

#pragma warning disable 1591

namespace Briretec.Mos.Stores.Common {
	[NotifyPropertyChanged]
	public abstract class MonRemoteStoreProviderPrototype<T> : MonStoreProviderPrototype<T>, IMonRemoteStoreProviderPrototype where T : IMonTrackingObject, IMonUniqueObject<MonTextId>, IMonRemoteStoreProvider {
		/// <inheritdoc/>
		public bool UseCredentials {
			get; set;
		}

		/// <inheritdoc/>
		public string Username {
			get; set;
		}

		/// <inheritdoc/>
		[JsonConverter(typeof(MonXorEncryptJsonConverter))]
		public string Password {
			get; set;
		}

		/// <inheritdoc/>
		public bool UseSsl {
			get; set;
		}

		/// <inheritdoc/>
		public MonSslVerificationMode SslVerificationMode {
			get; set;
		}

		/// <inheritdoc/>
		public MonX509Bundle CustomCaCertificate {
			get; set;
		}

		/// <inheritdoc/>
		public int RequestTimeout {
			get;
			set;
		}

		/// <summary>
		/// Creates a new prototype copy of the specified store provider.
		/// </summary>
		/// <param name="original">The store provider to copy.</param>
		/// <param name="settings">The prototype settings.</param>
		protected MonRemoteStoreProviderPrototype([NotNull] T original, [NotNull] MonPrototypeSettings settings) : base(original, settings) {
			UseCredentials = original.UseCredentials;
			Username = original.Username;
			UseSsl = original.UseSsl;
			// The null-conditional call leaves a missing certificate as null instead of throwing.
			CustomCaCertificate = original.CustomCaCertificate?.Copy();
			// The password is taken over unchanged; the JSON converter on the property only
			// affects serialization, not this assignment.
			Password = original.Password;
			SslVerificationMode = original.SslVerificationMode;
			RequestTimeout = original.RequestTimeout;
		}

		/// <exclude />
		protected MonRemoteStoreProviderPrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings) : base(originalId, childPrototypes, settings) { }

		/// <summary>
		/// base.Fill runs first so inherited settings are in place before these are written.
		/// </summary>
		protected override void Fill(T newObject) {
			base.Fill(newObject);

			newObject.UseCredentials = UseCredentials;
			newObject.Username = Username;
			newObject.UseSsl = UseSsl;
			// Copy is called on every Fill, so each new object receives the result of its own Copy
			// call rather than the prototype's stored reference.
			newObject.CustomCaCertificate = CustomCaCertificate?.Copy();
			newObject.Password = Password;
			newObject.SslVerificationMode = SslVerificationMode;
			newObject.RequestTimeout = RequestTimeout;
		}
	}
}
