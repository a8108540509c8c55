/*
 * Exception pairing a message with a MonMajorErrorType, kept in ErrorType so handlers can tell
 * failure kinds apart.
 */
using System;

namespace Briretec.Mos.Core.Errors {
    public sealed class MonMajorErrorException : Exception {
        public MonMajorErrorException(string message, MonMajorErrorType errorType) : base(message) {
            ErrorType = errorType;
        }

        public MonMajorErrorType ErrorType { get; }
    }
}
