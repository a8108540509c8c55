/*
 * Static factories that build MonMajorErrorException instances, each combining a resource message
 * template with the matching MonMajorErrorType. Callers get the exception back and decide when to
 * throw it. Arguments are formatted into the template with string.Format in the order given.
 */
using System;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Errors {
    public class MonMajorErrorUtils {
        public static MonMajorErrorException GetNotSupportedClientVersionFault(
            Version currentVersion,
            Version minSupportedVersion) {
            var currentVersionAsString = $"{currentVersion.Major}.{currentVersion.Minor}.x.x";
            var minSupportedVersionAsString = $"{minSupportedVersion.Major}.{minSupportedVersion.Minor}.x.x";

            return new MonMajorErrorException(
                string.Format(
                    Resources.MonFaultOldClientVersion_Error,
                    currentVersionAsString,
                    minSupportedVersionAsString),
                MonMajorErrorType.NotSupportedClientVersion);
        }

        public static MonMajorErrorException GetInternalErrorFault(string reason) {
            // string.Format would print a null reason as an empty string, so null is refused here
            // instead.
            if (reason == null)
                throw new ArgumentNullException(nameof(reason));

            return new MonMajorErrorException(
                string.Format(
                    Resources.Error_InternalServerError,
                    reason),
                MonMajorErrorType.InternalError);
        }

        /// <summary>
        /// The tuple's catalog id fills the first placeholder and the record id fills the second.
        /// </summary>
        public static MonMajorErrorException
            GetTransactionUidNotFound((Guid catalogUid, Guid recordUid) recordId) => new MonMajorErrorException(
            string.Format(
                Resources.Error_TransactionWithUidNotFound,
                recordId.catalogUid,
                recordId.recordUid), MonMajorErrorType.TransactionWithUidNotFound);

        public static MonMajorErrorException GetBadCredentialsFault([NotNull] string userName) {
            // NotNull only annotates the parameter; this check enforces it at run time.
            if (userName == null)
                throw new ArgumentNullException(nameof(userName));

            return new MonMajorErrorException(
                string.Format(
                    Resources.Error_UnknownUsernameOrIncorrectPassword,
                    userName),
                MonMajorErrorType.BadCredentials);
        }

        public static MonMajorErrorException GetAccessDeniedFault([NotNull] string userName) {
            if (userName == null)
                throw new ArgumentNullException(nameof(userName));

            return new MonMajorErrorException(
                string.Format(
                    Resources.Error_AccessDeniedForUser,
                    userName),
                MonMajorErrorType.AccessDenied);
        }

        /// <summary>
        /// The resource text is used as is, with no arguments to insert.
        /// </summary>
        public static MonMajorErrorException GetHasUncommittedChangesFault() => new MonMajorErrorException(
            Resources.Error_ServerHasUncommittedChangesTryAgainLater,
            MonMajorErrorType.HasUncommittedChanges);

        public static MonMajorErrorException GetTaskQueueIsFullError() => throw new MonMajorErrorException(
            Resources.Error_TaskQueueIsFullError_Text,
            MonMajorErrorType.TaskQueueIsFull);
    }
}
