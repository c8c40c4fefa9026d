/*
 * Declares a public progress handler delegate taking a sender and MidaVexProgressEventArgs.
 */
namespace EvnoTec.ZaldeLix.MidaVex
{
    public delegate void MidaVexProgressHandler(object sender, MidaVexProgressEventArgs ea);
}
