using System;
using Briretec.Mos.Core.DataModel;
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Core.ServerManagement.Runtime
{
	/// <summary>
	/// <para><i>en:</i> Provides a runtime server manager information object.</para>
	/// <para><i>de:</i> Stellt eine Laufzeit Verwaltungsserver Informationsobjekt zur Verfügung.</para>
	/// </summary>
	public sealed class MonRuntimeServerManagerInfo : MonRuntimeInfo
	{
		/// <summary>
        /// <para><i>en:</i> Initializes a new instance of the <see cref="MonRuntimeServerManagerInfo" /> class.</para>
        /// <para><i>de:</i> Initialisiert eine neue instance <see cref="MonRuntimeServerManagerInfo" /> klasse.</para>
        /// </summary>
        /// <param name="startingTimeUtc">
        /// <para><i>en:</i> The starting time UTC.</para>
        /// <para><i>de:</i> Die Startzeit UTC.</para>
        /// </param>
        /// <param name="serverVersion">
        /// <para><i>en:</i> The version of the server.</para>
        /// <para><i>de:</i> Die version des servers.</para>
        /// </param>
        /// <param name="serverUrl">
        /// <para><i>en:</i> The server URL.</para>
        /// <para><i>de:</i> Die server URL.</para>
        /// </param>
        /// <param name="compressionEnabled">
        /// <para><i>en:</i> If set to <c>true</c> the compression for the communication of the server is enabled.</para>
        /// <para><i>de:</i> Wenn auf <c>true</c> festgelegt, ist die Komprimierung für die Kommunikation des servers aktiviert.</para>
        /// </param>
        /// <param name="deviceId">
        /// <para><i>en:</i> The device identifier.</para>
        /// <para><i>de:</i> Das geräte identifikator.</para>
        /// </param>
        /// <param name="deviceIdError">
        /// <para><i>en:</i> If set to <c>true</c>, there was an error when computing the device id.</para>
        /// <para><i>de:</i> Wenn auf <c>true</c> festgelegt wird, beim berechnen der geräte aufholen.</para>
        /// </param>
        /// <param name="deviceIdErrorMessage">
        /// <para><i>en:</i> if <paramref name="deviceIdError"/> contains <c>true</c> the details about the error.</para>
        /// <para><i>de:</i> Wenn <paramref name="deviceIdError"/> Contains <c>true</c> dem wie sich der fehler kommt ins spiel.</para>
        /// </param>
        /// <param name="licenses">
        /// <para><i>en:</i> Details of the licenses for this server instance.</para>
        /// <para><i>de:</i> Details der lizenzen für dieser server instance.</para>
        /// </param>
        /// <seealso cref="Briretec.Mos.Core.Runtime.MonRuntimeInfo" />
        public MonRuntimeServerManagerInfo(DateTime startingTimeUtc, Version serverVersion, string serverUrl, bool compressionEnabled, string deviceId, bool deviceIdError,
                                           string deviceIdErrorMessage, MonLicenseInfo[] licenses)
        {
            // Every value is taken as given, with no validation. Only the licences get a default.
            this.StartingTimeUtc = startingTimeUtc;
            this.ServerVersion = serverVersion;
            this.ServerUrl = serverUrl;
            this.CompressionEnabled = compressionEnabled;
            this.DeviceId = deviceId;
            this.DeviceIdError = deviceIdError;
            this.DeviceIdErrorMessage = deviceIdErrorMessage;
            // A null licence array is replaced by an empty one, so readers never need to check
            // Licenses for null.
            this.Licenses = licenses ?? new MonLicenseInfo[0];
        }

        /// <summary>
        /// <para><i>en:</i> This property provides a way to get/set the StartingTimeUtc value.</para>
        /// <para><i>de:</i> Diese Eigenschaft bietet ein Möglichkeit um den StartingTimeUtc wert holen/freigeben.</para>
        /// </summary>
        /// <value>
        /// <para><i>en:</i> The starting time UTC of the server this instance was created by.</para>
        /// <para><i>de:</i> Die anfangszeit UTC des servers, dass diese Instanz erstellt wurde.</para>
        /// </value>
        public DateTime StartingTimeUtc { get; private set; }

        /// <summary>
        /// <para><i>en:</i> This property provides a way to get/set the ServerVersion value.</para>
        /// <para><i>de:</i> Diese Eigenschaft bietet ein Möglichkeit um den ServerVersion wert holen/freigeben.</para>
        /// </summary>
        /// <value>
        /// <para><i>en:</i> The version of the server this instance was created by.</para>
        /// <para><i>de:</i> Die version des servers, dass diese Instanz erstellt wurde.</para>
        /// </value>
        public Version ServerVersion { get; private set; }

        /// <summary>
        /// <para><i>en:</i> Gets the server URL.</para>
        /// <para><i>de:</i> Ruft die server-URL.</para>
        /// </summary>
        /// <value>
        /// <para><i>en:</i> The server URL.</para>
        /// <para><i>de:</i> Die server-URL.</para>
        /// </value>
        public string ServerUrl { get; private set; }

        /// <summary>
        /// <para><i>en:</i> Gets a value indicating whether the compression for the communication of the server is enabled.</para>
        /// <para><i>de:</i> Ruft einen wert ab, der angibt, ob die Komprimierung für die Kommunikation des servers aktiviert ist.</para>
        /// </summary>
        /// <value>
        /// <para><i>en:</i> <c>true</c> if the compression is enabled.</para>
        /// <para><i>de:</i> <c>true</c> Wenn die Komprimierung aktiviert ist.</para>
        /// </value>
        public bool CompressionEnabled { get; private set; }

        /// <summary>
        /// <para><i>en:</i> Gets the device identifier.</para>
        /// <para><i>de:</i> Ruft die geräte-ID ab.</para>
        /// </summary>
        /// <value>
        /// <para><i>en:</i> The device identifier.</para>
        /// <para><i>de:</i> Das geräte identifikator.</para>
        /// </value>
        public string DeviceId { get; private set; }

        /// <summary>
        /// <para><i>en:</i> Gets a value indicating whether there was an error computing the device identifier.</para>
        /// <para><i>de:</i> Ruft ein wert ab, der angibt, ob es einen fehler aufholen die geräte-ID.</para>
        /// </summary>
        /// <value>
        ///   <c>true</c> if there was an error; otherwise, <c>false</c>.
        /// </value>
        public bool DeviceIdError { get; private set; }

        /// <summary>
        /// <para><i>en:</i> Gets the device identifier error message.</para>
        /// <para><i>de:</i> Ruft die device-ID Fehlermeldung ab.</para>
        /// </summary>
        /// <value>
        /// <para><i>en:</i> The device identifier error message.</para>
        /// <para><i>de:</i> Das geräte identifikator Fehlermeldung.</para>
        /// </value>
        public string DeviceIdErrorMessage { get; private set; }

        /// <summary>
        /// <para><i>en:</i> Gets the details about the licenses for this server instance.</para>
        /// <para><i>de:</i> Ruft die Details zu den lizenzen für dieser server instance.</para>
        /// </summary>
        /// <value>
        /// <para><i>en:</i> The details about the licenses for this server instance.</para>
        /// <para><i>de:</i> Die Details zu den lizenzen für dieser server instance.</para>
        /// </value>
        public MonLicenseInfo[] Licenses { get; private set; }
	}
}
