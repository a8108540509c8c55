/*
 * Holds one license's details as a read-only record. Newtonsoft.Json builds it through the same
 * constructor, so JSON and code paths get identical null checks.
 */
using Briretec.Mos.License;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.ServerManagement.Runtime
{
    public sealed class MonLicenseInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Newtonsoft matches JSON property names to these parameter names. A null reference
        /// argument throws ArgumentNullException naming that parameter.
        /// </summary>
        [JsonConstructor]
        public MonLicenseInfo( string category, string product, DateTime activationDate, MonActivationId activationId, MonDeviceId deviceId, string customer, MonEmailAddress email, DateTime endOfSupport, string[] features)
        {
            Category = category ?? throw new ArgumentNullException(nameof(category));
            Product = product ?? throw new ArgumentNullException(nameof(product));
            // Dates are stored as given; nothing checks that EndOfSupport follows ActivationDate.
            ActivationDate = activationDate;
            ActivationId = activationId ?? throw new ArgumentNullException(nameof(activationId));
            DeviceId = deviceId ?? throw new ArgumentNullException(nameof(deviceId));
            Customer = customer ?? throw new ArgumentNullException(nameof(customer));
            Email = email ?? throw new ArgumentNullException(nameof(email));
            EndOfSupport = endOfSupport;
            // An empty features array is accepted; only null is rejected.
            Features = features ?? throw new ArgumentNullException(nameof(features));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling member's name, and the null-conditional invoke
        /// does nothing when there are no subscribers.
        /// </summary>
        private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Get-only, so each value is set once by the constructor.
        /// </summary>
        public string Category { get; }
        public string Product { get; }
        public DateTime ActivationDate { get; }
        public MonActivationId ActivationId { get; } 
        public MonDeviceId DeviceId { get; }
        public string Customer { get;  }
        public MonEmailAddress Email { get; }
        public DateTime EndOfSupport { get; }
        public string[] Features { get; }
    }
}
