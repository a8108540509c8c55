using System;
using Briretec.Mos.Core;

namespace Briretec.Mos.Server.Data
{
    /// <summary>
    /// Defines server startup options.
    /// </summary>
    public class MonServerStartupOptions
    {
        /// <summary>
        /// Default options.
        /// </summary>
        public static MonServerStartupOptions Default => new MonServerStartupOptions();

        /// <summary>
        /// Test options.
        /// </summary>
        public static MonServerStartupOptions Test => new MonServerStartupOptions()
        {
            IsTest = true,
        };

        /// <summary>
        /// If <c>true</c> is used during test.
        /// </summary>
        /// <remarks>
        /// Some features, i.e. Edge, need to be turned off when running tests.
        /// </remarks>
        public bool IsTest { get; set; }

        /// <summary>
        /// Defines the handler invoked after configuration changes are committed.
        /// </summary>
        public Action<IMonServerContext> AfterCommitInterceptor { get; set; }

        /// <summary>
        /// Options used by the Sqlite middleware.
        /// </summary>
        public MonSqliteMiddlewareOptions SqliteOptions { get; } = new MonSqliteMiddlewareOptions();
    }
}
