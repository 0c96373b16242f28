/*
 * Checks Dragonfly pieces without starting the game. Spritesheets load through an xAssetManager
 * backed by a ContentManager that records asset names. The other tests cover sprite origin and
 * padding, xPolygonTools' thick lines in both array and list forms, and xJSON reading vertex data.
 * The recording manager stands in for real content: it hands back a one-region atlas and null
 * textures. The tests can then check load order and region lookup with no files or GraphicsDevice.
 */
using System.Collections.Generic;
using Dragonfly;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using ThirdPartyNinjas.XnaUtility;
using Xunit;

namespace XtremeJoyride.Tests.Dragonfly
{
    public class DragonflyFrameworkTests
    {
        // Records what is loaded; atlases come back with one region, textures as null (no GraphicsDevice).
        private class RecordingContentManager : ContentManager
        {
            public List<string> Loaded = new List<string>();

            public RecordingContentManager() : base(new GameServiceContainer()) { }

            public override T Load<T>(string assetName)
            {
                Loaded.Add(assetName);
                // Textures and any other type come back as default(T), which is null for reference
                // types.
                if (typeof(T) != typeof(TextureAtlas))
                    return default(T);
                TextureAtlas atlas = new TextureAtlas();
                // The region's key keeps its .png extension, yet the test below finds it as
                // "default".
                atlas.Regions["default.png"] = new TextureRegion { Bounds = new Rectangle(0, 0, 32, 20) };
                return (T)(object)atlas;
            }
        }

        [Fact]
        public void TheGamesAssetTypeNamesLoadAsSpritesheets()
        {
            RecordingContentManager content = new RecordingContentManager();
            xAssetManager assets = new xAssetManager(content);
            xAssetManifest manifest = new xAssetManifest();
            manifest.Add("ss_common", "SSXML", xAssetType.Spritesheet);
            manifest.Add("ss_shop", "SSXML", xAssetType.Spritesheet);
            manifest.Add("ss_flags", "SSXML", xAssetType.Spritesheet);

            // Each spritesheet loads two assets from its folder, the sst_ name before the ss_
            // name, in manifest order.
            manifest.Load(assets);

            Assert.Equal(new[] { "SSXML/sst_common", "SSXML/ss_common", "SSXML/sst_shop", "SSXML/ss_shop", "SSXML/sst_flags", "SSXML/ss_flags" }, content.Loaded);
            Assert.True(assets.GetSpritesheet("ss_flags").Contains("default"));
        }

        [Fact]
        public void GameAlignmentNamesCentreTheSprite()
        {
            xSprite sprite = new xSprite() { SourceRectangle = new Rectangle(0, 0, 100, 50) };
            sprite.HorizontalAlignment = xHorizontalAlignment.Center;
            sprite.VerticalAlignment = xVerticalAlignment.Middle;

            // Center and Middle put the origin at half the 100x50 source rectangle: (50, 25).
            Assert.Equal(new Vector2(50, 25), sprite.Origin);
        }

        [Fact]
        public void CreateThickLineFillsTheCallersArray()
        {
            Vector2[] triangles = new Vector2[6];
            Vector2[] callersArray = triangles;
            int count = 0;
            Vector2 p0 = new Vector2(0, 0);
            Vector2 p1 = new Vector2(10, 0);

            // The line from (0, 0) to (10, 0) with thickness 2 becomes a quad with corners at x
            // −1..11 and y −2..2. It is written as two triangles, six vertices, and count ends at
            // the number written.
            xPolygonTools.CreateThickLine(ref p0, ref p1, 2f, ref triangles, ref count);

            // The array passed by ref had room for six vertices, and it must still be the caller's
            // own array.
            Assert.Same(callersArray, triangles);
            Assert.Equal(6, count);
            Assert.Equal(new Vector2(-1, 2), triangles[0]);
            Assert.Equal(new Vector2(11, -2), triangles[5]);
        }

        [Fact]
        public void CreateThickLineAppendsToTheCallersList()
        {
            Vector2[] earlier = { new Vector2(5, 5), new Vector2(6, 5), new Vector2(5, 6) };
            List<Vector2[]> triangles = new List<Vector2[]> { earlier };

            // The list overload adds two three-vertex triangles after the existing entry and
            // leaves that entry unchanged. The quad is split along its (11, 2)–(−1, −2) diagonal.
            xPolygonTools.CreateThickLine(new Vector2(0, 0), new Vector2(10, 0), 2f, triangles);

            Assert.Equal(new[] { new Vector2(5, 5), new Vector2(6, 5), new Vector2(5, 6) }, triangles[0]);
            Assert.Equal(new[] { new Vector2(-1, 2), new Vector2(11, 2), new Vector2(-1, -2) }, triangles[1]);
            Assert.Equal(new[] { new Vector2(-1, -2), new Vector2(11, 2), new Vector2(11, -2) }, triangles[2]);
        }

        [Fact]
        public void PadGrowsTheSpriteOnBothSides()
        {
            xSprite sprite = new xSprite() { SourceRectangle = new Rectangle(10, 20, 30, 40) };

            // The pad is the total growth, split half on each side. 4 wide moves x from 10 to 8
            // and the width from 30 to 34; 6 high moves y from 20 to 17 and the height from 40 to
            // 46.
            sprite.Pad(new Vector2(4, 6));

            Assert.Equal(new Rectangle(8, 17, 34, 46), sprite.SourceRectangle);
        }

        [Fact]
        public void ChassisOutlineJsonReadsIntoVertexData()
        {
            string json = "[{\"Name\":\"phys_car_truck\",\"X\":[55,75,79],\"Y\":[0,0,13]},{\"Name\":\"phys_car_rally\",\"X\":[3,11],\"Y\":[0,3]}]";

            // Each JSON object's Name, X and Y fill the fields of the same names, with X and Y as
            // parallel coordinate lists.
            List<xVertexData> outlines = xJSON.Deserialize<List<xVertexData>>(json);

            Assert.Equal("phys_car_rally", outlines[1].Name);
            Assert.Equal(new float[] { 55, 75, 79 }, outlines[0].X);
            Assert.Equal(new float[] { 0, 0, 13 }, outlines[0].Y);
        }
    }
}
