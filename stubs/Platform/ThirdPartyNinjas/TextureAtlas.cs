// Stand-in for ThirdPartyNinjas.XnaUtility's TextureAtlas: the named regions of a spritesheet texture,
// written from its callers (Dragonfly's xAssetManager.AddSpritesheet and xSpritesheet).
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace ThirdPartyNinjas.XnaUtility
{
    public class TextureRegion
    {
        public Rectangle Bounds { get; set; }
    }

    public class TextureAtlas
    {
        public Dictionary<string, TextureRegion> Regions { get; } = new Dictionary<string, TextureRegion>();
    }

    // Reads an atlas .xnb: the region count, then each region's name and bounds (x, y, width, height).
    public class TextureAtlasReader : ContentTypeReader<TextureAtlas>
    {
        protected override TextureAtlas Read(ContentReader input, TextureAtlas existingInstance)
        {
            TextureAtlas atlas = existingInstance ?? new TextureAtlas();
            int count = input.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string name = input.ReadString();
                atlas.Regions[name] = new TextureRegion
                {
                    Bounds = new Rectangle(input.ReadInt32(), input.ReadInt32(), input.ReadInt32(), input.ReadInt32())
                };
            }
            return atlas;
        }
    }
}
