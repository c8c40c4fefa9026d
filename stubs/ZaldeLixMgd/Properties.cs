// Stand-in for the CAD host's managed API: lets the host stand-in (stubs/ZaldeLixHost) drive what the host drives
// (opening documents, the idle event).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ZaldeLixHost")]
