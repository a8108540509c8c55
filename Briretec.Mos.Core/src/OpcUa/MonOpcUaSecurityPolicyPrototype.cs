/*
 * Captures a security policy's enabled flag, mode and policy name so they can be stored as JSON
 * and read back, but it cannot recreate a policy object.
 */
using System;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.OpcUa
{
    public sealed class MonOpcUaSecurityPolicyPrototype : MonObjectPrototype<MonOpcUaManager, MonOpcUaSecurityPolicy, MonUidId>
    {
        internal MonOpcUaSecurityPolicyPrototype([NotNull] MonOpcUaSecurityPolicy original, MonPrototypeSettings settings) : base(original, settings)
        {
            this.IsEnabled = original.IsEnabled;
            this.Mode = original.Mode;
            this.Policy = original.Policy;
        }

        /// <summary>
        /// Json.NET passes only the policy text here; IsEnabled and Mode have public setters, so it
        /// fills them after construction.
        /// </summary>
        [JsonConstructor]
        private MonOpcUaSecurityPolicyPrototype(MonUidId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings, string policy) : base(originalId, childPrototypes, settings)
        {
            this.Policy = policy;
        }

        protected override MonOpcUaSecurityPolicy CreateObject(MonOpcUaManager owner, MonUidId newId, MonInstanceOptions options)
        {
            // Any attempt to build a policy from this prototype throws NotSupportedException.
            throw new NotSupportedException();
        }

        public bool IsEnabled { get; set; }
        public MonOpcUaSecurityPolicyMode Mode { get; set; }
        public string Policy { get; private set; }
    }
}
