using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Core.OpcUa.Runtime
{
    /// <summary>
    /// Encapsulates the RuntimeObject for an OpcUa Security Policy.
    /// </summary>
    /// <seealso cref="Briretec.Mos.Core.Runtime.MonRuntimeObject{MonOpcUaSecurityPolicy, Briretec.Mos.Core.OpcUa.MonOpcUaSecurityPolicyPrototype, Briretec.Mos.Core.Runtime.MonRuntimeInfo}" />
    public sealed class MonRuntimeOpcUaSecurityPolicy :MonRuntimeObject<MonOpcUaSecurityPolicy, MonOpcUaSecurityPolicyPrototype, MonRuntimeInfo>
    {
        /// <summary>
        /// The runtime object only keeps a creator reference; any values it exposes are read later
        /// from the runtime state.
        /// </summary>
        internal MonRuntimeOpcUaSecurityPolicy([NotNull]MonOpcUaSecurityPolicy creator) : base(creator)
        {
        }

        /// <summary>Core code that runs when the runtime object enters its' running state.</summary>
        /// <param name="isStarting">The is starting.</param>
        protected override void RunCore(bool isStarting)
        {
        }

        /// <summary>
        /// Core code that runs when the runtime object enters its' dead state.
        /// </summary>
        protected override void DeadCore(bool isStopping)
        {
        }

        /// <summary>
        /// Gets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value><c>true</c> if this instance is enabled; otherwise, <c>false</c>.</value>
        public bool IsEnabled
        {
            get
            {
                // Every getter reads the Current state through a known prototype, so the values
                // seen at runtime are those of the prototype snapshot, not the live fields of the
                // configuration object.
                GetKnownState(MonRuntimeStateType.Current, out MonOpcUaSecurityPolicyPrototype sp);

                return sp.IsEnabled;
            }
        }

        /// <summary>
        /// Gets the mode.
        /// </summary>
        /// <value>The mode.</value>
        public MonOpcUaSecurityPolicyMode Mode
        {
            get
            {
                GetKnownState(MonRuntimeStateType.Current, out MonOpcUaSecurityPolicyPrototype sp);

                return sp.Mode;
            }
        }

        /// <summary>
        /// Gets the policy.
        /// </summary>
        /// <value>The policy.</value>
        public string Policy
        {
            get
            {
                GetKnownState(MonRuntimeStateType.Current, out MonOpcUaSecurityPolicyPrototype sp);

                return sp.Policy;
            }
        }
    }
}
