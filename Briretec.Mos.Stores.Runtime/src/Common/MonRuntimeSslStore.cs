/*
 * Exposes a remote store's credential, SSL and request-timeout settings as runtime design
 * properties, and supplies a certificate check for its TLS connections. The constructor builds the
 * properties, FillProperties registers them after the base class's, and UpdateSnapshotCore
 * refreshes them from each new prototype. The certificate callback reads the current prototype
 * each time it runs, rather than a copy taken at construction.
 */
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Stores.Runtime;
using Briretec.Mos.Core.StoreAddresses;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.Common;

namespace Briretec.Mos.Stores.Runtime.Common
{
    public abstract class MonRuntimeSslStore<TStore, TPrototype, TController, TAddress, TKey> : MonRuntimeStoreProvider<TStore, TPrototype, TController, TAddress, TKey>
        where TStore: IMonRemoteStoreProvider
        where TPrototype: IMonRemoteStoreProviderPrototype
        where TController: IMonTSSController<TKey>
        where TAddress: IMonStoreAddressPrototype
        where TKey: MonTSSControllerKey
    {
#region Fields

        private readonly MonRuntimeSimpleDesignProperty _useCredentials;
        private readonly MonRuntimeStoreProviderPasswordProperty _password;

        private readonly MonRuntimeSimpleDesignProperty _useSsl;
        private readonly MonRuntimeSimpleDesignProperty _username;
        private readonly MonRuntimeSimpleDesignProperty _sslVerificationMode;
        
        private readonly MonRuntimeSimpleDesignProperty _requestTimeout;

#endregion

        protected MonRuntimeSslStore(TStore creator)
            : base(creator)
        {
            _useCredentials = this.CreateDesignPropertyProjection(MonLambdaUtils.GetPropertyInfo(creator, x => ((IMonCommonSecurityPlugin)x).UseCredentials));

            _username       = this.CreateDesignPropertyProjection(MonLambdaUtils.GetPropertyInfo(creator, x => ((IMonCommonSecurityPlugin)x).Username));

            // The password is not projected from a creator property. It is a dedicated property
            // type bound to this store, and it still gets its value in UpdateSnapshotCore like the
            // others.
            _password       = new MonRuntimeStoreProviderPasswordProperty(this);

            _useSsl = this.CreateDesignPropertyProjection(MonLambdaUtils.GetPropertyInfo(creator, x => ((IMonCommonSecurityPlugin)x).UseSsl));

            _sslVerificationMode = this.CreateDesignPropertyProjection(MonLambdaUtils.GetPropertyInfo(creator, x => ((IMonCommonSecurityPlugin)x).SslVerificationMode));

            // The request timeout is read through the remote-store interface rather than the
            // security plugin, yet it is created and registered together with the security
            // settings.
            _requestTimeout = this.CreateDesignPropertyProjection(MonLambdaUtils.GetPropertyInfo(creator, x => ((IMonCommonRemoteStoreProvider)x).RequestTimeout));
        }

        /// <summary>
        /// Checks the certificate of the server by the verification mode and custom CA of the
        /// current settings.
        /// </summary>
        protected bool ServerCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // The current state is fetched on every call, so a changed verification mode or custom
            // CA applies to the next handshake without replacing the callback.
            GetKnownState(MonRuntimeStateType.Current, out TPrototype prototype);
            return MonCertificateUtils.CertificateValidationCallback(prototype.SslVerificationMode, certificate, prototype.CustomCaCertificate);
        }

        protected override void UpdateSnapshotCore(TStore creator, TPrototype prevPrototype, TPrototype curPrototype)
        {
            // The base values are refreshed first. Each setting then takes the current prototype's
            // value, and prevPrototype is not consulted.
            base.UpdateSnapshotCore(creator, prevPrototype, curPrototype);

            _useCredentials.UpdateValue(curPrototype.UseCredentials);
            _username.UpdateValue(curPrototype.Username);
            _password.UpdateValue(curPrototype.Password);
            _useSsl.UpdateValue(curPrototype.UseSsl);
            _sslVerificationMode.UpdateValue(curPrototype.SslVerificationMode);
            _requestTimeout.UpdateValue(curPrototype.RequestTimeout);
        }

        protected override void FillProperties(MonRuntimeObjectPropertyCollection properties)
        {
            // The base properties are added first, then the credentials, the password, the SSL
            // flag, the verification mode and the timeout, so the password sits between the
            // username and the SSL flag.
            base.FillProperties(properties);

            properties.Add(_useCredentials);
            properties.Add(_username);

            properties.Add(_password);

            properties.Add(_useSsl);

            properties.Add(_sslVerificationMode);

            properties.Add(_requestTimeout);
        }
    }
}
