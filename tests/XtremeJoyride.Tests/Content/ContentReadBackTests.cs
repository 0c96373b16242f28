/*
 * Writes small uncompressed .xnb files into a fresh temporary folder and loads them back through a
 * ContentManager rooted there, checking what RenviRenContentData's readers build from known bytes.
 * writeXnb writes the header and the type-reader table, then hands the writer to each test's
 * lambda for the asset's body. emptyList, writeLines and floats write the pieces that the body
 * repeats. xUnit builds a new instance for each test, so each test gets its own folder and
 * ContentManager, and Dispose removes both.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using RenviRenContentData;
using Xunit;

namespace XtremeJoyride.Tests
{
    // The game's data files (HUD descriptions, levels) read back from .xnb files, laid out as the content build
    // writes them, through RenviRenContentData's own readers and MonoGame's ContentManager.
    public class ContentReadBackTests : IDisposable
    {
        /// <summary>
        /// Assembly name that follows each reader's or element's type name in the reader table, so
        /// the ContentManager can find the game's own types by name.
        /// </summary>
        private const string Asm = "RenviRenContentData";
        private readonly string _root = Path.Combine(Path.GetTempPath(), "xj-content-" + Guid.NewGuid().ToString("N"));
        private readonly ContentManager _content;

        public ContentReadBackTests()
        {
            _content = new ContentManager(new GameServiceContainer(), _root);
        }

        public void Dispose()
        {
            _content.Dispose();
            // Recursive delete, because the folder holds the subfolders that writeXnb created.
            Directory.Delete(_root, true);
        }

        [Fact]
        public void HudDescriptionLoadsAndItsCloneLeavesTheCachedOneAlone()
        {
            // Eight floats forming four x, y pairs. The first pair is the HUD sprite's position,
            // and each expected displacement below is another pair minus it, e.g. (510, 432) −
            // (400, 420) = (110, 12).
            writeXnb("HUDs/800/hud_0", new[] { "RenviRenContentData.gxHudDescriptionReader, " + Asm }, w =>
            {
                foreach (float v in new float[] { 400, 420, 400, 428, 510, 432, 290, 432 })
                {
                    w.Write(v);
                }
            });

            // ContentManager caches an asset by name, so the second Load returns the object this
            // one was cloned from. The clone's change must not reach it, or the speed needle's
            // displacement would read (10, 10) − (400, 420).
            gxHudDescription desc = _content.Load<gxHudDescription>("HUDs/800/hud_0").Clone();
            desc.SpeedNeedlePosition = new Vector2(10, 10);

            gxHudDescription cached = _content.Load<gxHudDescription>("HUDs/800/hud_0");
            Assert.Equal(new Vector2(400, 420), cached.HudSpritePosition);
            Assert.Equal(new Vector2(0, 8), cached.GetSpeedNeedleDisplacement());
            Assert.Equal(new Vector2(110, 12), cached.GetGasNeedleDisplacement());
            Assert.Equal(new Vector2(-110, 12), cached.GetNitroNeedleDisplacement());
        }

        [Fact]
        public void LevelLoadsItsPlatformsPathsAndPlacement()
        {
            // Reader table, numbered from 1 in the body: 1 level, 2 polygon list, 3 polygon, 4
            // line list, 5 line, 6 triangle list, 7 triangle, 8 Vector2, 9 path list, 10 path. A
            // 7-bit index in the body picks one.
            string list = "Microsoft.Xna.Framework.Content.ListReader`1[[RenviRenContentData.{0}, " + Asm + "]]";
            string reflective = "Microsoft.Xna.Framework.Content.ReflectiveReader`1[[RenviRenContentData.{0}, " + Asm + "]]";
            string[] readers =
            {
                "RenviRenContentData.gxLevelDescriptionReader, " + Asm,
                string.Format(list, "gxPolygon"),
                "RenviRenContentData.gxPolygonContentReader, " + Asm,
                string.Format(list, "gxLine"),
                string.Format(reflective, "gxLine"),
                string.Format(list, "gxTriangle"),
                string.Format(reflective, "gxTriangle"),
                "Microsoft.Xna.Framework.Content.Vector2Reader",
                string.Format(list, "gxPath"),
                "RenviRenContentData.gxPathReader, " + Asm
            };
            writeXnb("Levels/test_0", readers, w =>
            {
                // The body follows the level's field order, starting with an empty polygon list
                // read by reader 2.
                emptyList(w, 2);
                // A one-element polygon list, whose element is read by reader 3 and starts with
                // its stroke, two lines through three points.
                w.Write7BitEncodedInt(2);
                w.Write(1);
                w.Write7BitEncodedInt(3);
                writeLines(w, 0, 40, 20, 40, 40, 30);
                // Triangle list (reader 6) with one triangle, given as three x, y pairs.
                w.Write7BitEncodedInt(6);
                w.Write(1);
                floats(w, 0, 40, 20, 40, 20, 70);
                // Fill colour, then stroke colour, each as R, G, B, A bytes.
                w.Write(new byte[] { 205, 170, 110, 255, 90, 60, 30, 255 });
                w.Write(2f);
                // Two more empty polygon lists.
                emptyList(w, 2);
                emptyList(w, 2);
                // A one-element path list (reader 9) holding a path (reader 10) with the same
                // three stroke points, a stroke colour and a float. Two empty path lists follow
                // it.
                w.Write7BitEncodedInt(9);
                w.Write(1);
                w.Write7BitEncodedInt(10);
                writeLines(w, 0, 40, 20, 40, 40, 30);
                w.Write(new byte[] { 90, 60, 30, 255 });
                w.Write(1f);
                emptyList(w, 9);
                emptyList(w, 9);
                // Two strings, the first becoming LandTextureName. Then come four x, y pairs, of
                // which the last two are the start and finish positions.
                w.Write("pavement");
                w.Write("test_0");
                floats(w, 0, 0, 40, 70, 150, 370, 380, 300);
            });

            gxLevelDescription level = _content.Load<gxLevelDescription>("Levels/test_0");

            gxPolygon land = level.LandPlatforms[0];
            Assert.Equal(new Vector2(20, 70), land.Triangles[0].P2);
            Assert.Equal(new Color(205, 170, 110), land.FillColor);
            Assert.Equal(new Color(90, 60, 30), land.StrokeColor);
            Assert.Equal(new[] { new Vector2(0, 40), new Vector2(20, 40), new Vector2(40, 30) }, land.StrokeVertices);
            Assert.Equal(new[] { new Vector2(0, 40), new Vector2(20, 40), new Vector2(40, 30) }, level.LandPhysicsEdges[0].StrokeVertices);
            // (20, 50) is the middle of the span of every point written for the polygon, x 0..40
            // and y 30..70. The path's points alone span y 30..40, giving (20, 35), and Scale(2)
            // doubles that to (40, 70).
            Assert.Equal(new Vector2(20, 50), land.Center);
            Assert.Equal(new Vector2(20, 35), level.LandPhysicsEdges[0].Center);
            level.LandPhysicsEdges[0].Scale(2);
            Assert.Equal(new Vector2(40, 70), level.LandPhysicsEdges[0].Center);
            Assert.Empty(level.ObjectPolygons);
            Assert.Empty(level.SandPhysicsEdges);
            Assert.Equal("pavement", level.LandTextureName);
            Assert.Equal(new Vector2(150, 370), level.StartPosition);
            Assert.Equal(new Vector2(380, 300), level.FinishPosition);
        }

        /// <summary>
        /// An empty list is its reader's 7-bit index followed by an Int32 count of zero.
        /// </summary>
        private static void emptyList(BinaryWriter w, int reader)
        {
            w.Write7BitEncodedInt(reader);
            w.Write(0);
        }

        // A List<gxLine> joining the points (x, y pairs) in order.
        private static void writeLines(BinaryWriter w, params float[] points)
        {
            w.Write7BitEncodedInt(4);
            // n points make n − 1 lines, each written as its two end points in four floats, so
            // consecutive lines share a point. For example, 6 values give 3 points and 2 lines.
            w.Write(points.Length / 2 - 1);
            for (int i = 0; i + 3 < points.Length; i += 2)
            {
                floats(w, points[i], points[i + 1], points[i + 2], points[i + 3]);
            }
        }

        private static void floats(BinaryWriter w, params float[] values)
        {
            foreach (float v in values)
            {
                w.Write(v);
            }
        }

        // An uncompressed DesktopGL .xnb: header, type readers, no shared resources, the asset by the first reader.
        private void writeXnb(string name, string[] readers, Action<BinaryWriter> asset)
        {
            string path = Path.Combine(_root, name + ".xnb");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var w = new BinaryWriter(File.Create(path)))
            {
                // XNB header: the magic with the DesktopGL platform letter, format version 5,
                // flags 0 for no compression, then a size placeholder at offset 6.
                w.Write("XNBd".ToCharArray());
                w.Write((byte)5);
                w.Write((byte)0);
                w.Write(0);
                // Each type reader is written as its name and an Int32 version of 0.
                w.Write7BitEncodedInt(readers.Length);
                foreach (string reader in readers)
                {
                    w.Write(reader);
                    w.Write(0);
                }
                // No shared resources. Then 1 selects the first reader, the asset's own type, for
                // the primary asset.
                w.Write7BitEncodedInt(0);
                w.Write7BitEncodedInt(1);
                asset(w);
                // The header's size field must hold the whole file's length, which is known only
                // once the body is written.
                w.Seek(6, SeekOrigin.Begin);
                w.Write((int)w.BaseStream.Length);
            }
        }
    }
}
