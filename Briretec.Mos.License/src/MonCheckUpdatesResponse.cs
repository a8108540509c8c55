using System;

namespace Briretec.Mos.License 
{
    /// <summary>
    ///   A class representing a check for updates response from the Briretec web licensing service.
    /// </summary>
    public class MonCheckUpdatesResponse : IMonCheckUpdatesResponse
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="MonCheckUpdatesResponse"/> class.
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
        public MonCheckUpdatesResponse(
            Version newVersion, 
            bool criticalFixes, 
            string productName,
            string releaseNotes) 
        {
            // Values are stored as given; null version, product name or release notes are not
            // rejected.
            NewVersion = newVersion;
            CriticalFixes = criticalFixes;
            // ProductName is kept unchanged, with no trimming or other normalization.
            ProductName = productName;
            ReleaseNotes = releaseNotes;
        }

        /// <summary>
        ///  Gets the new version.
        /// </summary>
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
