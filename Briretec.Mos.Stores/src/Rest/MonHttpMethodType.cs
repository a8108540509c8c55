/*
 * HTTP method for REST store writes; only Post and Put exist.
 */
namespace Briretec.Mos.Stores.Rest
{
    public enum MonHttpMethodType : long
    {
        Post,
        Put
    }
}
