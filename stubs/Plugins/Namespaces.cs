// Stand-in for outside libraries whose namespaces the game only names in `using` lines (nothing in them is used).
// An empty namespace is not written into an assembly, so each one holds a single internal marker type.
namespace CamNav { internal static class NamespaceMarker { } }
namespace DownFactory { internal static class NamespaceMarker { } }
namespace DayEventManager { internal static class NamespaceMarker { } }
namespace FPS { internal static class NamespaceMarker { } }
namespace EndlessLibrary { internal static class NamespaceMarker { } }
namespace InGameSceneV2Lib { internal static class NamespaceMarker { } }
namespace InputFacadeLib { internal static class NamespaceMarker { } }
namespace MFComponents { internal static class NamespaceMarker { } }
namespace ValbezoDispatcher { internal static class NamespaceMarker { } }
namespace ValbezoNative { internal static class NamespaceMarker { } }
namespace ValbezoFramework { internal static class NamespaceMarker { } }
