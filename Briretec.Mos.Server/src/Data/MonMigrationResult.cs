/*
 * Carries the outcome of one migration step: the version it started from, whether anything
 * changed, and the resulting JSON root. Both the version and the root are required and cannot be
 * null.
 */
using System;
using Newtonsoft.Json.Linq;

namespace Briretec.Mos.Server.Data
{
    /// <summary>
    /// Represents a result of executing an <see cref="IMonMigration"/>.
    /// </summary>
    public class MonMigrationResult
    {
        public MonMigrationResult(Version fromVersion, bool isUpdated, JObject root)
        {
            FromVersion = fromVersion ?? throw new ArgumentNullException(nameof(fromVersion));
            IsUpdated = isUpdated;
            Root = root ?? throw new ArgumentNullException(nameof(root));
        }

        public Version FromVersion { get; }

        public bool IsUpdated { get; }

        public JObject Root { get; }
    }
}
