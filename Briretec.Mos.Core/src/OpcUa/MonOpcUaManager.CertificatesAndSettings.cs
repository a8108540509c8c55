using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Resources;
using System.Security.Cryptography.X509Certificates;


using Briretec.Common;


using Briretec.Mos.Core;
using Briretec.Mos.Core.Infrastructure;

using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;


namespace Briretec.Mos.Core.OpcUa
{
  /// <summary>
    /// Represents the OPC UA source manager of the container.
    /// </summary>
    /// <seealso cref="Briretec.Mos.Core.ObjectModel.MonManagerBase{Briretec.Mos.Core.OpcUa.Runtime.IMonRuntimeOpcUaManager,Briretec.Mos.Core.OpcUa.MonOpcUaManagerPrototype}" />
    /// <seealso cref="Briretec.Mos.Core.ObjectModel.IMonHierarchicalNodeInternal{Briretec.Mos.Core.ObjectModel.MonThumbprintId,Briretec.Mos.Core.Security.MonX509Certificate}" />
    /// <seealso cref="Briretec.Mos.Core.Security.IMonX509CertificateOwnerInternal" />
    /// <seealso cref="Briretec.Mos.Core.ObjectModel.IMonSummaryTrackingObject" />
    /// <seealso cref="Briretec.Mos.Core.ObjectModel.IMonHierarchicalNodeInternal{Briretec.Mos.Core.ObjectModel.MonNumericId,Briretec.Mos.Core.OpcUa.MonOpcUaAlias}" />
    public sealed partial class MonOpcUaManager
        : MonManagerBase<IMonRuntimeOpcUaManager, MonOpcUaManagerPrototype>,
            IMonHierarchicalNodeInternal<MonThumbprintId, MonX509Certificate>,
            IMonX509CertificateOwnerInternal,
            IMonSummaryTrackingObject, IMonHierarchicalNodeInternal<MonNumericId, MonOpcUaAlias>
    {
        #region Onlineable DataItem Client

      

        #region Certificates

        /// <summary>
        /// Deletes the span.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="count">The count.</param>
        /// <param name="uid">The uid.</param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// index
        /// or
        /// count
        /// </exception>
        [MonCallerAccess]
        [MonPermission(MonOpcUaPermissions.DeleteCertificate)]
        [DisplayName("Delete certificate(s)")]
        private void DeleteCertificatesPrivate(int index, int count, MonObjectStamp uid)
        {
            // The null-conditional makes this a no-op when no certificate collection exists; the
            // stamp from DeleteCertificates is handed to RemoveSpan unchanged.
            _certificateCollection?.RemoveSpan(index, count, uid);
        }

        /// <summary>
        /// Deletes the certificates.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="count">The count.</param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// index
        /// or
        /// count
        /// </exception>
        public void DeleteCertificates(int index, int count)
        {
            // Only acts when there is at least one certificate; a null or empty collection makes
            // this a no-op, so out-of-range arguments against an empty collection raise nothing.
            if (_certificateCollection?.Count > 0)
            {
                // The stamp is read from the span before deleting and passed along, so the removal
                // is tied to the items as they were when the call was made.
                var uid = _certificateCollection.GetItemByIndex(index, count).Stamp;

                // Deletion goes through the private method so that its caller-access and
                // DeleteCertificate permission attributes apply to this public entry point as
                // well.
                DeleteCertificatesPrivate(index, count, uid);
            }
        }

        /// <summary>
        /// Clears the certificates privately.
        /// </summary>
        /// <param name="check">The check.</param>
        [MonCallerAccess]
        [MonPermission(MonOpcUaPermissions.DeleteCertificate)]
        [DisplayName("Clear certificates")]
        private void ClearCertificatesPrivate(MonConcurrencyCheck check)
        {
            // Unlike DeleteCertificatesPrivate this has no null guard; it relies on
            // ClearCertificates having confirmed the collection exists.
            _certificateCollection.ClearUtils(check);
        }

        /// <summary>
        /// Clears all certificates.
        /// </summary>
        public void ClearCertificates()
        {
            // Clearing is skipped for a null or empty collection, so the private method, which
            // dereferences the collection without a null check, is only reached when it holds
            // items.
            if (_certificateCollection?.Count > 0)
            {
                // The last concurrency check is taken immediately before clearing and passed in,
                // so the clear is bound to the collection state observed at this point.
                ClearCertificatesPrivate(_certificateCollection.GetLastConcurrencyCheck());
            }
        }

        

        #endregion Certificates



        #endregion Onlineable DataItem Client

        #region Others

        /// <summary>
        ///     Sets the server certificate (and optionally the private key). Be sure to restart the server after
        ///     setting the server certificate.
        /// </summary>
        /// <param name="cert">The cert.</param>
        /// <param name="password">
        ///     The password to the private key file or security package (.pfx file).
        /// </param>
        public void SetServerCertificate([NotNull]X509Certificate2 cert, String password)
        {
            // The null check comes first so that no bundle is created from a missing certificate;
            // ServerCertificate is left unchanged when this throws.
            if(cert == null)
            {
                throw new ArgumentNullException(nameof(cert));
            }
            // The certificate and password are wrapped into a private bundle and replace any
            // previous server certificate in one assignment.
            ServerCertificate = MonX509Bundle.CreatePrivate(cert, password);
        }        

        /// <summary>
        ///     Resets the server certificate.
        /// </summary>
        public void ResetServerCertificate()
        {
            // Setting null removes the configured server certificate; the existing documentation
            // asks for a server restart after a certificate change.
            ServerCertificate = null;
        }

        #endregion Others

        #region Settings

        #region General Settings
        /// <summary>
        /// Gets a value indicating whether the Tcp endpoint is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is TCP; otherwise, <c>false</c>.
        /// </value>
        [MonPermission(MonOpcUaPermissions.UpdateSettings)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName("Enable UA TCP Endpoint")]
        [Category("Startup Settings")]
        [MonSubCategory("General")]
        public bool IsTcpEnabled { get; set; }

        /// <summary>
        /// Gets a value indicating whether anonymous login are allowed
        /// </summary>
        /// <value>
        ///   <c>true</c> if [anonymous login]; otherwise, <c>false</c>.
        /// </value>
        [MonPermission(MonOpcUaPermissions.UpdateSettings)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName("Allow Anonymous Login")]
        [Category("Startup Settings")]
        [MonSubCategory("General")]
        public bool AllowAnonymousLogin { get; set; }

        #endregion General Settings

        #region Transport settings

        #region TCP

        /// <summary>
        /// Gets the TCP port.
        /// </summary>
        /// <value>
        /// The TCP port.
        /// </value>
        [MonPermission(MonOpcUaPermissions.UpdateSettings)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName("TCP Port")]
        [Category("UA TCP Endpoint")]
        public ushort TcpPort { get; set; }        

        /// <summary>
        /// Gets the TCP URL.
        /// </summary>
        /// <value>
        /// The TCP URL.
        /// </value>
        [MonPermission(MonOpcUaPermissions.UpdateSettings)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName("TCP endpoint URL")]
        public String TcpEndpointUrl { get; private set; }

        #endregion TCP
        #endregion Transport Settings

        #region Subscription & Session Settings

        /// <summary>
        /// Gets the maximum notification queue size.
        /// </summary>
        /// <value>
        /// The maximum notification queue size.
        /// </value>
        [MonPermission(MonOpcUaPermissions.UpdateSettings)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName("Max. Notification Queue Size")]
        [Category("Startup Settings")]
        [MonSubCategory("Subscription")]
        public int MaxNotificationQueueSize { get; set; }

        /// <summary>
        /// Gets the maximum message queue size.
        /// </summary>
        /// <value>
        /// The maximum message queue size.
        /// </value>
        [MonPermission(MonOpcUaPermissions.UpdateSettings)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName("Max. Message Queue Size")]
        [Category("Startup Settings")]
        [MonSubCategory("Subscription")]
        public int MaxMessageQueueSize { get; set; }

        /// <summary>
        /// Gets the maximum notifications per publish.
        /// </summary>
        /// <value>
        /// The maximum notifications per publish.
        /// </value>
        [MonPermission(MonOpcUaPermissions.UpdateSettings)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName("Max. Notification per Publish")]
        [Category("Startup Settings")]
        [MonSubCategory("Subscription")]
        public int MaxNotificationsPerPublish { get; set; }

        /// <summary>
        /// Gets the minimum session timeout.
        /// </summary>
        /// <value>
        /// The minimum session timeout.
        /// </value>
        [MonPermission(MonOpcUaPermissions.UpdateSettings)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName("Min. Session Timeout (ms)")]
        [Category("Startup Settings")]
        [MonSubCategory("Session")]
        public int MinSessionTimeout { get; set; }

        /// <summary>
        /// Gets the maximum session timeout.
        /// </summary>
        /// <value>
        /// The maximum session timeout.
        /// </value>
        [MonPermission(MonOpcUaPermissions.UpdateSettings)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName("Max. Session Timeout (ms)")]
        [Category("Startup Settings")]
        [MonSubCategory("Session")]
        public int MaxSessionTimeout { get; set; }
        #endregion


        #endregion Settings
    }
}
