/*
 * Serial parity choices, stored as long, numbered from None at zero.
 */
namespace Briretec.Mos.Core.Devices
{
    public enum MonParity : long
    {
        None,
        Odd,
        Even,
        Mark,
        Space
    }
}
