using System;
using Newtonsoft.Json;

namespace Briretec.Mos.License 
{
    /// <summary>
    ///   A class representing a check for updates response from the Briretec web licensing service.
    /// </summary>
    public class MonCheckUpdatesResponse2 : IMonCheckUpdatesResponse
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="MonCheckUpdatesResponse2"/> class.
        /// </summary>
        /// <param name="newVersion">
        ///   The new version.
        /// </param>
        /// <param name="criticalFixes">
        ///   Whether the new version contains critical fixes.
        /// </param>
        /// <param name="productName">
        ///   The name of the product.
        /// </param>
        /// <param name="releaseNotes">
        ///   Release notes for the new version.
        /// </param>
        public MonCheckUpdatesResponse2(
            Version newVersion, 
            bool criticalFixes, 
            string productName,
            string releaseNotes) 
        {
            // Same contract as MonCheckUpdatesResponse; this type differs only in how NewVersion
            // is serialized.
            NewVersion = newVersion;
            CriticalFixes = criticalFixes;
            // No null checks, so a reply with missing fields still yields an instance.
            ProductName = productName;
            ReleaseNotes = releaseNotes;
        }

        /// <summary>
        ///  Gets the new version.
        /// </summary>
        [JsonConverter(typeof(Newtonsoft.Json.Converters.VersionConverter))]
        public Version NewVersion { get; private set; }

        /// <summary>
        ///   Gets whether the new version contains critical fixes.
        /// </summary>
        public bool CriticalFixes { get; private set; }

        /// <summary>
        ///   Gets the name of the product.
        /// </summary>
        public string ProductName { get; private set; }

        /// <summary>
        ///   Gets the release notes for the new version.
        /// </summary>
        public string ReleaseNotes { get; private set; }
    }
}
