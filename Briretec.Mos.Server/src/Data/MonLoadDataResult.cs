/*
 * Bundles a version, a config stream and middleware options into one read-only result; the
 * constructor rejects any null argument with ArgumentNullException.
 */
using System;
using System.IO;


namespace Briretec.Mos.Server.Data
{

    public class MonLoadDataResult
    {
        public MonLoadDataResult(Version version, Stream config, MonSqliteMiddlewareOptions options)
        {
            // Checks run config, then options, then version, so when several are null the
            // exception names config.
            Data = config ?? throw new ArgumentNullException(nameof(config));

            Options = options ?? throw new ArgumentNullException(nameof(options));

            Version = version ?? throw new ArgumentNullException(nameof(version));
        }

        public Version Version { get; }

        public Stream Data { get; }

        public MonSqliteMiddlewareOptions Options { get; }
    }
}
