/*
 * Declares an internal handler delegate taking a sender and MidaVexCombineModeChangingEventArgs.
 */
namespace EvnoTec.ZaldeLix.MidaVex
{
    internal delegate void MidaVexCombineModeChangingEventHandler(object sender, MidaVexCombineModeChangingEventArgs e);
}
