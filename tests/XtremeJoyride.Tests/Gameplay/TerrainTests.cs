using System.Collections.Generic;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using RenviRen;
using Xunit;

namespace XtremeJoyride.Tests.Gameplay
{
    // The terrain generators and segments, on the game's thread (their graphics go to the running game's xGraphics).
    [Collection("xCore")]
    public class TerrainTests
    {
        [Fact]
        public void GeneratedTerrainStartsWhereItIsAskedTo()
        {
            // Each entry of the list is the point array of one segment.
            List<Vector2[]> buffer = TestGame.Run(() => gxTerrainSegment.CreateTerrain(50000, new Vector2(50, 5)));

            // a start segment begins 10 m before its leading edge, each next one where the last ended
            Assert.Equal(new Vector2(40, 5), buffer[0][0]);
            Assert.True(buffer.Count > 1);
            // Each segment starts at the last point of the one before, so the ground has no gap.
            Assert.Equal(buffer[0][buffer[0].Length - 1], buffer[1][0]);
        }

        [Fact]
        public void SegmentsMadeWithoutAPhysicsWorldHoldTheirPointsAndCanBeDestroyed()
        {
            TestGame.Run(() =>
            {
                Vector2[] points = { new Vector2(0, 0), new Vector2(10, 2), new Vector2(20, 1), new Vector2(30, 3) };
                // The world is null, so the segment has no physics body, and Destroy must still
                // work.
                gxTerrainSegment hill = new gxTerrainSegment(null, points, Vector2.Zero, Color.SandyBrown, 0.01f);
                Assert.Equal(points, hill.Pts);
                hill.Destroy();

                // as gxRaceMode makes its lanes
                gxFlatTerrainSegment.InitGraphics(2);
                gxFlatTerrainSegment lane = gxFlatTerrainSegment.Create(null, new Vector2(0, 1), new Vector2(0, 1), true, 0);
                // A lane starts 10 m before the given start: (0, 1) gives (-10, 1).
                Assert.Equal(new Vector2(-10, 1), lane.Pts[0]);
                // TrailingEdge is in pixels; divided by 100 it is the last point in metres.
                Assert.Equal(lane.TrailingEdge / 100, lane.Pts[lane.Pts.Length - 1]);
                lane.Destroy();
            });
        }

        [Fact]
        public void AValleySegmentGoesOnForwardAtEveryPoint()
        {
            TestGame.Run(() =>
            {
                World world = new World(new Vector2(0, 4.5f));
                // This starts at x 100 with the previous edge at x 99, a single metre back.
                gxTerrainSegment valley = gxTerrainSegment.CreateValleyStyle(world, 0, new Vector2(100, 0), new Vector2(99, 0), false);

                // no two points alike: no edge of the ground has zero length
                for (int i = 1; i < valley.Pts.Length; i++)
                    Assert.True(valley.Pts[i].X > valley.Pts[i - 1].X, "point " + i + " does not lie past point " + (i - 1));
            });
        }
    }
}
