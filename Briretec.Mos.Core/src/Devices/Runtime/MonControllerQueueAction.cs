/*
 * Controller queue actions; values follow declaration order, so Remove is 0.
 */
namespace Briretec.Mos.Core.Devices.Runtime
{
    public enum MonControllerQueueAction
    {
        Remove,

        Add,

        Replace
    }
}
