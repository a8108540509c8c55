using System;
using System.Security.Cryptography.X509Certificates;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Transactions;
using Opc.Ua;

namespace Briretec.Mos.Core.OpcUa
{

    /// <summary>Represents a UA Security Policy</summary>
    /// <seealso cref="Briretec.Mos.Core.ObjectModel.MonUidIdObject{Briretec.Mos.Core.OpcUa.MonOpcUaManager, Briretec.Mos.Core.OpcUa.Runtime.MonRuntimeOpcUaSecurityPolicy, Briretec.Mos.Core.ObjectModel.IMonObjectPrototype}" />
    /// <seealso cref="Briretec.Mos.Core.ObjectModel.Collections.IMonIndexInfoProvider" />
    public sealed class MonOpcUaSecurityPolicy : MonUidIdObject<MonOpcUaManager, MonRuntimeOpcUaSecurityPolicy, IMonObjectPrototype>, IMonIndexInfoProvider
    {

        // Security policy ids

        /// <summary>No security</summary>
        internal static readonly MonUidId SecurityPolicyNoneId = new MonUidId(Guid.Parse("{B9D7E462-715C-4163-82D7-37AE727EBB8C}"));

        /// <summary>Basic128Rsa15</summary>
        internal static readonly MonUidId SecurityPolicyBasic128Rsa15Id = new MonUidId(Guid.Parse("{A64386E3-EE77-4D1A-95EF-904FA7518210}"));

        /// <summary>Basic256</summary>
        internal static readonly MonUidId SecurityPolicyBasic256Id = new MonUidId(Guid.Parse("{23380E6D-73C6-4880-B599-09723A9D25E2}"));

        /// <summary>Basic256_Sha256</summary>
        internal static readonly MonUidId SecurityPolicyBasic256Sha256Id = new MonUidId(Guid.Parse("{BC4970D2-4E93-49BB-AD13-CDD19E69AA91}"));

        #region backing fields
        /// <summary>
        /// Names the public property tied to this field so the aspect can map field changes to that
        /// property.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] {nameof(IsEnabled)})]
        private bool _isEnabled = true;

        [MonAspectSettings(RelatedProperties = new[] {nameof(Mode)})]
        private MonOpcUaSecurityPolicyMode _mode = default;
        #endregion

        /// <summary>
        /// Policy names are compared case-insensitively in ValidatePolicy, so "none" also counts as
        /// the None policy.
        /// </summary>
        internal const string NONE_POLICY = "None";
        internal const string BASIC128_RSA15_POLICY = "Basic128Rsa15";
        internal const string BASIC256_POLICY = "Basic256";
        internal const string BASIC256_SHA256_POLICY = "Basic256Sha256";

        /// <summary>Initializes a new instance of the <see cref="MonOpcUaSecurityPolicy" /> class.</summary>
        /// <param name="id">The id.</param>
        /// <param name="stamp">The stamp.</param>
        /// <param name="policy">The policy.</param>
        /// <param name="mode">The mode.</param>
        /// <exception cref="System.ArgumentNullException">policy</exception>
        internal MonOpcUaSecurityPolicy(MonUidId id, MonObjectStamp stamp, string policy, MonOpcUaSecurityPolicyMode mode)
            : base(id, stamp)
        {
            if (policy == null) throw new ArgumentNullException(nameof(policy));

            // Validation runs before any state is assigned, so a policy-and-mode mismatch fails
            // the construction and no half-initialized instance exists.
            ValidatePolicy(policy, mode);

            Policy = policy;
            // Assigning through the property runs ValidatePolicy a second time; it needs Policy to
            // be set first, which is why the two assignments stay in this order.
            Mode = mode;
        }

        /// <summary>Called when ChildItemsChanged.</summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="T:Briretec.Mos.Core.ObjectModel.IMonCollectionChangedArgs" /> instance containing the event data.</param>
        /// <exception cref="System.NotSupportedException">Contained items are not supported</exception>
        protected override void ChildItemsChangedCoreHandler(object sender,
            IMonCollectionChangedArgs<IMonTrackingObject> args)
        {
            // A security policy has no child items, so any child collection change is refused.
            throw new NotSupportedException();
        }
        /// <summary>When implemented in a derived class, gets the known prototype for this instance.</summary>
        /// <param name="settings">The settings.</param>
        /// <returns>The known prototype for this instance.</returns>
        public override IMonObjectPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonOpcUaSecurityPolicyPrototype(this, settings);
        }

        /// <summary>Called after state changed.</summary>
        /// <param name="e">The <see cref="MonStateChangedEventArgs"/> instance containing the event data.</param>
        protected override void StateChangingCore(MonStateChangedEventArgs e)
        {
            // The base handler runs first so its state handling completes before a reconnect is
            // requested.
            base.StateChangingCore(e);

            // Determins if state is modified
            if (e.Next.State == MonObjectState.Modified)
            {
                // We have a change caused by properly updating
                if ((e.Source == MonStateChangedSource.New) ||
                    (e.Source == MonStateChangedSource.Forced))
                {
                    // Now we want to ensure that the other side of the connection is forced to reconnect.
                    // The easiest way to accomplish this is to tell the OpcUaManager to regenerate token.
                    Parent.GenerateRestartToken();
                }
            }
        }

        private static void ValidatePolicy(string policy, MonOpcUaSecurityPolicyMode mode)
        {
            // A None policy accepts only the None mode; any other mode, including combined flags,
            // is rejected.
            if (string.Equals(policy, NONE_POLICY, StringComparison.OrdinalIgnoreCase) &&
                (mode != MonOpcUaSecurityPolicyMode.None))
            {
                throw new ArgumentException(Resources.Error_MonOpcUaSecurityPolicy_InvalidSecurityPolicyConfiguration);
            }

            // A secured policy may not carry the None flag. If the None member is zero, HasFlag is
            // always true and every secured policy would be rejected here, so the enum values
            // decide what this check allows.
            if (!string.Equals(policy, NONE_POLICY, StringComparison.OrdinalIgnoreCase) &&
                mode.HasFlag(MonOpcUaSecurityPolicyMode.None))
            {
                throw new ArgumentException(Resources.Error_MonOpcUaSecurityPolicy_InvalidSecurityPolicyConfiguration);
            }
        }

        /// <summary>
        /// The stamp pairs the caller's uuid with the predefined serial that belongs to the given
        /// policy id.
        /// </summary>
        private static MonObjectStamp CreateUaSecurityPolicyThumbprintHelper(Guid uuid, MonUidId id)
        {
            // The serial number is looked up with the base64 form of the fixed policy id, so each
            // built-in policy gets a predefined serial that is stable across installations.
            var serialNumber = MonObjectStamp.PredefinedSerialNumbers.GetByFirst(id.ToBase64());

            return new MonObjectStamp(uuid, serialNumber);
        }

        /// <summary>Creates the default policies.</summary>
        /// <param name="uuid">The uuid for the key.</param>
        /// <returns></returns>
        public static MonOpcUaSecurityPolicy[] CreateDefaultPolicies(Guid uuid)
        {
            // Each built-in policy keeps a fixed id, so the same four objects are recognized
            // whenever the defaults are rebuilt for any uuid.
            var noneSecurityPolicy = new MonOpcUaSecurityPolicy(
                    SecurityPolicyNoneId,
                    CreateUaSecurityPolicyThumbprintHelper(uuid, SecurityPolicyNoneId),
                    NONE_POLICY,
                    MonOpcUaSecurityPolicyMode.None);

            // Offers both Sign and SignAndEncrypt as combined flags; a combination without the
            // None flag passes validation.
            var basicNoneSecurityPolicy = new MonOpcUaSecurityPolicy(
                    SecurityPolicyBasic128Rsa15Id,
                    CreateUaSecurityPolicyThumbprintHelper(uuid, SecurityPolicyBasic128Rsa15Id),
                    BASIC128_RSA15_POLICY,
                    MonOpcUaSecurityPolicyMode.Sign | MonOpcUaSecurityPolicyMode.SignAndEncrypt);

            var basic256SecurityPolicy = new MonOpcUaSecurityPolicy(
                    SecurityPolicyBasic256Id,
                    CreateUaSecurityPolicyThumbprintHelper(uuid, SecurityPolicyBasic256Id),
                    BASIC256_POLICY,
                    MonOpcUaSecurityPolicyMode.Sign | MonOpcUaSecurityPolicyMode.SignAndEncrypt);

            var basic256Sha256SecurityPolicy = new MonOpcUaSecurityPolicy(
                    SecurityPolicyBasic256Sha256Id,
                    CreateUaSecurityPolicyThumbprintHelper(uuid, SecurityPolicyBasic256Sha256Id),
                    BASIC256_SHA256_POLICY,
                    MonOpcUaSecurityPolicyMode.Sign | MonOpcUaSecurityPolicyMode.SignAndEncrypt);

            foreach (MonOpcUaSecurityPolicy securityPolicy in new[]
            {
                noneSecurityPolicy,
                basicNoneSecurityPolicy,
                basic256SecurityPolicy,
                basic256Sha256SecurityPolicy
            })
            {
                // Constructing the defaults goes through the Mode setter, which may mark the
                // objects as changed; resetting them keeps freshly created defaults from counting
                // as edits.
                securityPolicy.State.SetAsUnchanged();
            }

            return new[]
            {
                noneSecurityPolicy,
                basicNoneSecurityPolicy,
                basic256SecurityPolicy,
                basic256Sha256SecurityPolicy
            };
        }

        /// <summary>
        /// Gets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value><c>true</c> if this instance is enabled; otherwise, <c>false</c>.</value>
        [MonPermission(MonOpcUaPermissions.UpdateSettings)]
        [MonCallerAccess(IsAllowed = true)]
        [System.ComponentModel.DisplayName("UA Security Enabled")]
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }

        /// <summary>
        /// Gets the mode.
        /// </summary>
        /// <value>The mode.</value>
        /// <exception cref="System.ArgumentException">MonOpcUaSecurityPolicy.Mode: None is not a valid value if Policy is not None</exception>
        [MonPermission(MonOpcUaPermissions.UpdateSettings)]
        [MonCallerAccess(IsAllowed = true)]
        [System.ComponentModel.DisplayName("UA Security mode")]
        public MonOpcUaSecurityPolicyMode Mode
        {
            get { return _mode; }
            set
            {
                // The mode is checked against the fixed Policy on every change, so a failing value
                // throws before the field is written and the previous mode remains.
                ValidatePolicy(Policy, value);

                _mode = value;
            }
        }

        /// <summary>
        /// Gets the policy.
        /// </summary>
        /// <value>The policy.</value>
        public string Policy { get; }

        /// <summary>When overridden in a derived class, returns the correct <see cref="MonRuntimeObject{TCreator,TKnownPrototype,TRuntimeInfo}" />.</summary>
        /// <returns>Runtime initialized object.</returns>
        protected override MonRuntimeOpcUaSecurityPolicy GetRuntimeInstanceImpl()
        {
            return new MonRuntimeOpcUaSecurityPolicy(this);
        }
    }
}
