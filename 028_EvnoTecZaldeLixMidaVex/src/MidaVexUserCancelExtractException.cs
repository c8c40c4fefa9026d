/*
 * Declares an internal Exception subtype with only a parameterless constructor, adding no data.
 */
using System;

namespace EvnoTec.ZaldeLix.MidaVex
{
    internal class MidaVexUserCancelExtractException : Exception
    {
        public MidaVexUserCancelExtractException()
        {
        }
    }
}
