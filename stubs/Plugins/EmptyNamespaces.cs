// Plain stand-in for plug-in namespaces the scripts only name in `using` lines (a tweening
// library, an ambient-occlusion tool and an engine framework); each is declared empty.
namespace DG { internal static class NamespaceStandIn { } }
namespace VacuumShaders.AmbientOcclusionGenerator { internal static class NamespaceStandIn { } }
namespace Engine { internal static class NamespaceStandIn { } }
namespace Engine.Utility { internal static class NamespaceStandIn { } }
namespace Engine.Online { internal static class NamespaceStandIn { } }
namespace Engine.Management { internal static class NamespaceStandIn { } }
namespace Engine.Events { internal static class NamespaceStandIn { } }
namespace Engine.Data { internal static class NamespaceStandIn { } }
