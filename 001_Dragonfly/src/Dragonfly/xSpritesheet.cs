/*
 * Maps region names to rectangles on one shared texture. The texture is either passed in or loaded
 * through xAssetManager by name. Unload disposes the texture and drops the map, so Contains and
 * SourceRects must not be used after it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ThirdPartyNinjas.XnaUtility;

namespace Dragonfly
{
	public class xSpritesheet
	{
		private Texture2D						_texture;
		private Dictionary<string, Rectangle>	_sourceRects = new Dictionary<string, Rectangle>();
		private string							_name;

		public Dictionary<string, Rectangle>	SourceRects { get { return _sourceRects; } }
		public Texture2D						Texture { get { return _texture; } }
		public string							Name { get { return _name; } }

		public xSpritesheet(Texture2D texture, Dictionary<string,Rectangle> sourceRects, string name) {
			_name = name;
			// The caller's dictionary is stored by reference, replacing the empty one from the
			// field initializer.
			_sourceRects = sourceRects;
			_texture = texture;
		}

		/// <summary>
		/// The texture name is "sst_" plus name without its first three characters, so name needs
		/// at least three characters or Substring throws.
		/// </summary>
		public xSpritesheet(Dictionary<string, Rectangle> sourceRects, string name, xAssetManager assets) : this(assets.GetTex("sst_" + name.Substring(3)), sourceRects, name) {
		}

        public xSpritesheet(TextureAtlas atlas, string name, xAssetManager assets)
        {
            _name = name;

            foreach (var r in atlas.Regions)
            {
                // Every ".png" in a key is removed; two keys that match after this make Add throw.
                _sourceRects.Add(r.Key.Replace(".png", string.Empty), r.Value.Bounds);
            }

            _texture = assets.GetTex("sst_" + name.Substring(3));
        }

		public xSprite GetSprite(string spriteName) {
			return xSprite.CreateFromSpritesheet(spriteName, this);
		}

		public bool Contains(string spriteName) {
			return _sourceRects.ContainsKey(spriteName);
		}

		public void Unload() {
			Texture.Dispose();
			_sourceRects = null;
		}
	}
}
