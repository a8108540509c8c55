/*
 * Enums for a response's status and the issue that caused it.
 */
namespace Briretec.Mos.License.Interaction2
{
    public enum MonResponseStatus2
    {
        Error,
        Information,
        Warning,
        Success
    }

    public enum MonResponseIssueType2
    {
        /// <summary>
        /// Value 0, so default(MonResponseIssueType2) is NoError.
        /// </summary>
        NoError,
        IdNotFound,
        EmailNotConfirmed,
        ActivatedOrExceeded,
        UnexpectedError,
        CodeExpired,
        WrongCode
    }
}
