/*
 * Declares a callback that reports a link layer's int address and its new LinkLayerState.
 */
namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.LinkLayer
{
    public delegate void LinkLayerStateChanged(object parameter, int address, LinkLayerState newState);
}
