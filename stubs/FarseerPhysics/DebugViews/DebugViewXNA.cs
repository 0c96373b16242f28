// Stands in for Farseer Physics' debug drawer, which the game only names as the type of an unused field
// (gxGameScreen._debugView).
namespace FarseerPhysics.DebugViews
{
    /// <summary>
    /// This is empty, unlike Farseer's DebugViewXNA, which draws the world for debugging.
    /// </summary>
    public class DebugViewXNA
    {
    }
}
