/*
 * Event data for finishing: the extraction settings, whether and where to save them, and a
 * settable flag reporting a failed save.
 */
using EvnoTec.ZaldeLix.Runtime;
using System;

namespace EvnoTec.ZaldeLix.MidaVex.ViewModels
{
    internal class FinishEventArgs : EventArgs
    {
        public bool SaveExtractionSettings { get; set; }

        public string SaveExtractionSettingsPath { get; set; }

        public MidaVexDataExtractionManager ExtractionSettings { get; set; }

        public bool SaveFailed { get; set; }
    }
}
