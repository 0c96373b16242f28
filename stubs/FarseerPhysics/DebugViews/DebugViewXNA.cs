// Stands in for Farseer Physics' debug drawer, which the game only names as the type of an unused field
// (gxGameScreen._debugView).
namespace FarseerPhysics.DebugViews
{
    public class DebugViewXNA
    {
    }
}

// gxAiVehicle imports this namespace and uses nothing from it.
namespace FarseerPhysics.DebugView
{
    internal static class NamespaceMarker
    {
    }
}
