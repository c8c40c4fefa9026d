/*
 * Defines two combine choices: Separate, with value 0, and Sum, with value 1.
 */
namespace EvnoTec.ZaldeLix.MidaVex
{
    public enum MidaVexCombineMode
    {
        Separate,
        Sum,
    }
}
