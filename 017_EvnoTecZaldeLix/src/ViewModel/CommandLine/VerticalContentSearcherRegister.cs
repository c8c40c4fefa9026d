/*
 * Static entry points for adding and removing a command-line searcher; both throw
 * NotSupportedException for any argument, null included, so callers must expect the exception.
 */
using System;
using EvnoTec.ZaldeLix.ApplicationServices;

namespace EvnoTec.ZaldeLix.ViewModel.CommandLine
{
    public static class VerticalContentSearcherRegister
    {
        public static void RegisterVerticalContentSearcher(ICmdLineSearcher searcher)
        {
            throw new System.NotSupportedException();
        }

        public static void UnRegisterVerticalContentSearcher(ICmdLineSearcher searcher)
        {
            throw new System.NotSupportedException();
        }
    }
}
