/*
 * Carries the command line's docked state and the windows it moves between when dragged, alongside
 * a static service class that declares no members.
 */
using System;
using System.Windows;
using EvnoTec.ZaldeLix.ApplicationServices;
using EvnoTec.ZaldeLix.Internal;
using System.Windows.Controls;
using EvnoTec.ZaldeLix.Runtime;
using EvnoTec.ZaldeLix.EditorInput;
using EvnoTec.ZaldeLix.DatabaseServices;
using System.Diagnostics.CodeAnalysis;
using EvnoTec.ZaldeLix.Geometry;
using EvnoTec.ZaldeLix;
using EvnoTec.ZaldeLix.Base;
using EvnoTec.ZaldeLix.Windows.Auth;
using EvnoTec.ZaldeLix.Windows.Features;
namespace EvnoTec.ZaldeLix.ViewModel.CommandLine
{
    /// <summary>
    /// Class encapsulating commandline event information.
    /// </summary>
    public class CommandLineDragEventArgs : EventArgs
    {
        /// <summary>
        /// Gets a value indicating whether the commandline is docked.
        /// </summary>
        public bool IsDocked { get; private set; }

        /// <summary>
        /// The host window before the drag; it is stored as passed, so it may be null.
        /// </summary>
        public Window OldHost { get; private set; }

        /// <summary>
        /// The host window after the drag; it is likewise stored unchecked.
        /// </summary>
        public Window NewHost { get; private set; }

        /// <summary>
        /// The setters are private, so these three values are fixed once the object is constructed.
        /// </summary>
        public CommandLineDragEventArgs(bool isDocked, Window oldHost, Window newHost)
        {
            IsDocked = isDocked;
            OldHost = oldHost;
            NewHost = newHost;
        }
    }

    public static class CommandLineService
    {
    }
}
