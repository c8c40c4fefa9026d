// Stand-in for the CAD host's managed API: lets the host stand-in (stubs/ZaldeLixHost) drive what the host drives
// (opening documents, the idle event), and the host bridge stand-in ask on the command line.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ZaldeLixHost")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("EvnoTec.ZaldeLix.MidaVexBridge")]
