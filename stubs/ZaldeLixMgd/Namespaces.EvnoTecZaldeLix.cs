// Stand-in for the CAD host's managed API: namespaces that part 017 imports (using) but takes nothing from; each holds
// one empty marker so that the namespace exists.
namespace EvnoTec.ZaldeLix.Base { internal static class NamespaceMarker { } }
namespace EvnoTec.ZaldeLix.Analytics { internal static class NamespaceMarker { } }
namespace EvnoTec.ZaldeLix.Viewport_Layout { internal static class NamespaceMarker { } }
namespace EvnoTec.ZaldeLix.PlottingServices { internal static class NamespaceMarker { } }
namespace EvnoTec.ZaldeLix.Windows.Auth { internal static class NamespaceMarker { } }
namespace EvnoTec.ZaldeLix.Windows.Features { internal static class NamespaceMarker { } }
namespace EvnoTec.ZaldeLix.Colors.ColorData { internal static class NamespaceMarker { } }
