/*
 * Enums naming a web API response's content form and its outcome.
 */
namespace Briretec.Mos.License.Interaction
{
    public enum MonWebApiResponseContentType
    {
        Raw,
        Rich
    }
    
    public enum MonWebApiResponseType
    {
        Error,
        Information,
        Warning,
        Success
    }
}
