/*
 * Completion callback delegate; contravariant, so a handler for base args fits any derived args
 * type.
 */
namespace Briretec.Mos.Core.Devices.Runtime
{
    public delegate void MonWriteJobCompletedCallback<in T>(T args) where T : MonWriteJobCompletedArgs;
}
