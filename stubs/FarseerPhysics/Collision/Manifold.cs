// Stands in for Farseer Physics' contact manifold: the touching points of two fixtures, each with its normal
// (from fixture A to fixture B), its separation (negative when overlapping) and the impulses the solver applied.
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision
{
    public struct Manifold
    {
        internal const int MaxPoints = Settings.MaxPolygonVertices + 2;

        internal int PointCount;
        internal ManifoldPoint[] Points;
    }

    internal struct ManifoldPoint
    {
        internal Vector2 Point;
        internal Vector2 Normal;
        internal float Separation;
        internal int Id;
        internal float NormalImpulse;
        internal float TangentImpulse;
        internal Vector2 RA;
        internal Vector2 RB;
        internal float NormalMass;
        internal float TangentMass;
        internal float Bias;
    }
}
