//
// .NET representation of sysCommand's
//


namespace EvnoTec.Windows
{
	/// <summary>
	/// These values are this program's own numbering starting at 0, not the Win32 SC_* constants,
	/// so they must be mapped before being sent as WM_SYSCOMMAND.
	/// </summary>
	internal enum SysCommand : int
	{
		/// <summary>
		/// This command minimizes the window.
		/// </summary>
		ScMinimize = 0,
		/// <summary>
		/// This command maximizes the window.
		/// </summary>
		ScMaximizeRestore = 1,
		/// <summary>
		/// This command closes the window.
		/// </summary>
		ScClose = 2,
		/// <summary>
		/// This command moves the window.
		/// </summary>
		ScMove = 3,
		/// <summary>
		/// This command sizes the window vertically.
		/// </summary>
		ScSizeNS = 4,
		/// <summary>
		/// This command sizes the window diagonally (north-west to south-east).
		/// </summary>
		ScSizeNWSE = 5,
		/// <summary>
		/// This command sizes the window diagonally (north-east to south-west).
		/// </summary>
		ScSizeNESW = 6,
	}
}
