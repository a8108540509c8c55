/*
 * Holds a device's credential and SSL settings as a prototype. The first constructor copies them
 * out of an existing security device, and Fill writes them back into a newly built object after
 * the base class has filled its own part. The CA certificate bundle goes through Copy() in both
 * directions instead of handing over the same reference. The constructor that takes only an id and
 * child prototypes sets none of the security settings.
 */
using System;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Security;
using Newtonsoft.Json;
using Briretec.Mos.Core.Json;

namespace Briretec.Mos.Stores.Common
{
    [Obsolete("Don't use. Legacy. Used for backward compatibility.")]
    [InlineLogAspect]
    public abstract class MonSecurityDevicePrototype<TObject>
        : MonCapacityDevicePrototype<IMonDeviceGroup, TObject>,
            IMonSecurityDevicePrototype
        where TObject : IMonSecurityDevice
    {
        private bool _useCredentials;
        private string _username;
        private string _password;
        private bool _useSsl;
        private MonSslVerificationMode _sslVerificationMode;
        private MonX509Bundle _customCaCertificate;

        protected MonSecurityDevicePrototype(TObject original, MonPrototypeSettings settings)
            : base(original, settings)
        {
            UseCredentials = original.UseCredentials;
            Username = original.Username;
            UseSsl = original.UseSsl;
            // A null bundle stays null because of the null-conditional call; otherwise the
            // prototype keeps the result of Copy() rather than the device's own instance.
            CustomCaCertificate = original.CustomCaCertificate?.Copy();
            Password = original.Password;
            SslVerificationMode = original.SslVerificationMode;
        }

        /// <summary>
        /// With no original object, the flags stay false, the strings and certificate stay null,
        /// and the verification mode keeps its enum default.
        /// </summary>
        protected MonSecurityDevicePrototype(MonTextId originalId,
            IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings)
            : base(originalId, childPrototypes, settings)
        {
        }

        protected override void Fill(TObject newObject)
        {
            // Base fields are filled first, and the security settings are then set on top of them.
            base.Fill(newObject);
            newObject.UseCredentials = UseCredentials;
            newObject.Username = Username;
            newObject.UseSsl = UseSsl;
            // The new object gets its own Copy() of the bundle, so the same prototype can fill
            // several objects without giving them one shared instance.
            newObject.CustomCaCertificate = CustomCaCertificate?.Copy();
            newObject.Password = Password;
            newObject.SslVerificationMode = SslVerificationMode;
        }

        public bool UseCredentials
        {
            get { return _useCredentials; }
            set { _useCredentials = value; }
        }

        public string Username
        {
            get { return _username; }
            set { _username = value; }
        }

        /// <summary>
        /// The converter named here is used for this property whenever the prototype is written to
        /// or read from JSON, in place of the default string handling.
        /// </summary>
        [JsonConverter(typeof(MonXorEncryptJsonConverter))]
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        public bool UseSsl
        {
            get { return _useSsl; }
            set { _useSsl = value; }
        }

        public MonSslVerificationMode SslVerificationMode
        {
            get { return _sslVerificationMode; }
            set { _sslVerificationMode = value; }
        }

        public MonX509Bundle CustomCaCertificate
        {
            get { return _customCaCertificate; }
            set { _customCaCertificate = value; }
        }
    }
}
