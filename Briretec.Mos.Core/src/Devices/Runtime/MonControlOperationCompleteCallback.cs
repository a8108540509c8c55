/*
 * Signature of the callback that receives a completed control operation's arguments.
 */
namespace Briretec.Mos.Core.Devices.Runtime
{
    public delegate void MonControlOperationCompleteCallback<in T>(T args) where T : MonControlOperationCompleteArgs; 
}
