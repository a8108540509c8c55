/*
 * An object owning a list of OPC UA certificate entries, with nullable reference checks on for the
 * file. A certificate is added with a trust flag, or in bulk with an array of trust flags. Entries
 * are removed singly, by list or by index range, and Certificates exposes the current array.
 */
#nullable enable
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core.Security
{
    public interface IMonX509CertificateOwner : IMonSummaryTrackingObject, IMonProvideObjectMetaInfo, IMonContextDependent,
            IMonTrackingHelper, IMonTrackingObject, INotifyPropertyChanged, IMonHierarchicalNode<IMonTrackingObject>,
            IMonHierarchicalNode<IMonPropertyReferenceInfo>, IMonSlotIndexHolder, IMonHierarchicalNode<OpcUa.MonX509Certificate>
    {
        OpcUa.MonX509Certificate AddCertificate(X509Certificate2 certificate, bool isTrusted);
        /// <summary>
        /// certs and trustStates are both annotated NotNull.
        /// </summary>
        OpcUa.MonX509Certificate[] AddCertificates([NotNull] X509Certificate2[] certs, [NotNull] bool[] trustStates);
        void DeleteCertificate(OpcUa.MonX509Certificate cert);
        void DeleteCertificates(System.Collections.Generic.IList<OpcUa.MonX509Certificate> certs);
        void DeleteCertificates(int index, int count);
        OpcUa.MonX509Certificate[] Certificates { get; }
    }
}
