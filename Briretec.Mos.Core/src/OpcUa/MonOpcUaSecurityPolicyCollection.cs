/*
 * Holds an OPC UA manager's security policies in order, keyed by MonUidId.
 */
using System.Collections.Generic;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.OpcUa
{
    public sealed class MonOpcUaSecurityPolicyCollection : MonOrderedObjectContainer<MonUidId, MonOpcUaSecurityPolicy, MonOpcUaManager>
    {
        /// <summary>
        /// Passes the owner and the initial items to the base with the simple collection kind, not
        /// the hashed kind the certificate collection uses.
        /// </summary>
        internal MonOpcUaSecurityPolicyCollection(MonOpcUaManager owner, [CanBeNull] IEnumerable<MonOpcUaSecurityPolicy> items) : base(owner, items, MonInternalCollectionKind.SimpleCollection)
        {
        }
    }
}
