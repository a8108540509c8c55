using System;
using System.Collections.Generic;
using Briretec.Mos.Core.OpcUa;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Devices.OpcUaClient
{
    /// <summary>
    /// Certificates of a primary device, kept in order and keyed by thumbprint.
    /// </summary>
    public class MonX509OpcUaClientCertificateCollection : MonOrderedObjectContainer<MonThumbprintId, MonX509Certificate, MonOpcUaClientPrimaryDevice>
    {
        /// <summary>
        /// Stored as a simple list, so the order of the items is preserved.
        /// </summary>
        internal MonX509OpcUaClientCertificateCollection(MonOpcUaClientPrimaryDevice owner, IEnumerable<MonX509Certificate> items) :
            base(owner, items, MonInternalCollectionKind.SimpleCollection)
        {
        }
    }
}
