/*
 * Whether a REST channel acts as client or server; Client is the default.
 */
namespace Briretec.Mos.Stores.DataConnectors
{
    public enum MonRestChannelOperationMode : long
    {
        Client,
        Server
    }
}
