/*
 * Holds an OPC UA manager's certificates in order, keyed by thumbprint ID, using the hashed
 * collection kind.
 */
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using System.Collections.Generic;

namespace Briretec.Mos.Core.OpcUa
{
    public class MonX509CertificateCollection : MonOrderedObjectContainer<MonThumbprintId, MonX509Certificate, MonOpcUaManager>
    {
        internal MonX509CertificateCollection(MonOpcUaManager owner, [CanBeNull] IEnumerable<MonX509Certificate> items) : base(owner, items, MonInternalCollectionKind.HashedCollection) { }
    }
}
