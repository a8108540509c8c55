/*
 * HTTP method of a REST request; Get is zero and therefore the default.
 */
namespace Briretec.Mos.Stores.DataConnectors
{
    public enum MonRestRequestMethod : long
    {
        Get,
        Post,
        Put,
        Delete
    }
}
