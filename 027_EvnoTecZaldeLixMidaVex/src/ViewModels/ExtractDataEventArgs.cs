/*
 * Event data pairing the extraction settings with a settable flag that records whether data
 * extraction was confirmed.
 */
using EvnoTec.ZaldeLix.DatabaseServices;
using System;

namespace EvnoTec.ZaldeLix.MidaVex.ViewModels
{
    internal class ExtractDataEventArgs : EventArgs
    {
        public MidaVexDataExtractionManager ExtractionSettings { get; set; }

        public bool IsConfirmed { get; set; }
    }
}
