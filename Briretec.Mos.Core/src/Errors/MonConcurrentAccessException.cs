/*
 * Exception for a collection changed by another client during use, always carrying the same fixed
 * message.
 */
using System;

namespace Briretec.Mos.Core.Errors {
    public sealed class MonConcurrentAccessException : InvalidOperationException {
        public MonConcurrentAccessException()
            : base("The collection was modified by another client. Concurrent access was detected") {
        }
    }
}
