/*
 * A direction of change, either increase or decrease.
 */
namespace Briretec.Mos.Core.ServerManagement
{
    public enum MonUpdateDirection
    {
        Increase,

        Decrease
    }
}
