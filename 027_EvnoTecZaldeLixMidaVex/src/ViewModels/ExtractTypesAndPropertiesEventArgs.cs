/*
 * Event data carrying the extraction settings and a settable confirmation flag for
 * type-and-property extraction.
 */
using System;

namespace EvnoTec.ZaldeLix.MidaVex.ViewModels
{
    internal class ExtractTypesAndPropertiesEventArgs : EventArgs
    {
        public MidaVexDataExtractionManager ExtractionSettings { get; set; }

        public bool IsConfirmed { get; set; }
    }
}
