/*
 * Settings container with no members; MonServerConfig creates one by default.
 */
namespace Briretec.Mos.Core.ServerManagement
{
    public class MonServerConfigSettings
    {
    }
}
