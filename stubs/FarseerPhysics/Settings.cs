// Stands in for Farseer Physics' global settings, with the values the game writes (gxLevelManager, gxGameMode).
namespace FarseerPhysics
{
    public static class Settings
    {
        // speculative contacts: bodies are stopped at the surface they would pass through within a step
        public static bool ContinuousPhysics = true;
        public static bool EnableWarmstarting = true;
        public static int VelocityIterations = 8;
        // written by the game; this solver corrects positions with velocity bias only, so these are not read
        public static int PositionIterations = 3;
        public static int TOIVelocityIterations = 8;
        public static int TOIPositionIterations = 20;
        // custom setting of the game's fork; restitution is mixed with the maximum either way
        public static bool UseAlternateRestitutionMix = false;

        internal const int MaxPolygonVertices = 8;
        internal const float LinearSlop = 0.005f;
        internal const float Baumgarte = 0.2f;
    }
}
