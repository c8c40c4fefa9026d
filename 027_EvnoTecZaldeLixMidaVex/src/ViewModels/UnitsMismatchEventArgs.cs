using System;
using System.Collections.Generic;

namespace EvnoTec.ZaldeLix.MidaVex.ViewModels
{
    /// <summary>
    /// Event arguments for unit mismatch resolution
    /// </summary>
    public class UnitsMismatchEventArgs : EventArgs
    {
        /// <summary>
        /// The dictionary passed in is stored as is, so entries added or removed by the caller
        /// later show up here.
        /// </summary>
        public UnitsMismatchEventArgs(Dictionary<string, MidaVexUnitSet> fileUnitInfos)
        {
            // A null argument becomes an empty dictionary, so handlers can enumerate FileUnitInfos
            // without a null check.
            FileUnitInfos = fileUnitInfos ?? new Dictionary<string, MidaVexUnitSet>();
        }

        /// <summary>
        /// Gets the dictionary of file paths and their unit information
        /// </summary>
        public Dictionary<string, MidaVexUnitSet> FileUnitInfos { get; }

        /// <summary>
        /// Gets or sets whether the user has confirmed the unit dialog
        /// </summary>
        public bool IsConfirmed { get; set; }
    }
}
