/*
 * Declares an internal handler delegate taking a sender and MidaVexCombineModeChangedEventArgs.
 */
namespace EvnoTec.ZaldeLix.MidaVex
{
    internal delegate void MidaVexCombineModeChangedEventHandler(object sender, MidaVexCombineModeChangedEventArgs e);
}
