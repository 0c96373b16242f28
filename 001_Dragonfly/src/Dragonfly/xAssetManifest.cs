using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace Dragonfly {
	/// <summary>
	/// Pending assets keyed by "path/name". Adding the same name and path twice throws on Add.
	/// </summary>
	public class xAssetManifest {
		private Dictionary<string, xAssetType> _manifest = new Dictionary<string, xAssetType>();

		/// <summary>
		/// Adds an asset to the manifest.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="path"></param>
		/// <param name="type"></param>
		public void Add(string name, string path, xAssetType type) {
			_manifest.Add(path+"/"+name, type);
		}

		/// <summary>
		/// Loads the assets in this manifest using the given asset manager.
		/// </summary>
		/// <param name="assets"></param>
		public void Load( xAssetManager assets ) {
			string name;
			string path;

			foreach( KeyValuePair<string, xAssetType> asset in _manifest ) {
				// Splits on the last '/', so the path may contain '/' but the name may not. For
				// example, "Textures/Ui/button" gives path "Textures/Ui" and name "button".
				int lastIndex = asset.Key.LastIndexOf( '/' );
				path = asset.Key.Substring( 0, lastIndex );
				name = asset.Key.Replace( path + "/", string.Empty );
				
				// The check is by name only, so loading twice does not throw. An asset with the
				// same name from another folder is skipped.
				if (assets.Contains(name)) {
					continue;
				}

				if ( asset.Value == xAssetType.Spritesheet ) {
					assets.AddSpritesheet( name, path );
				} else if ( asset.Value == xAssetType.Spritesheet_Legacy ) {
					assets.AddLegacySpritesheet( name, path );
				} else if ( asset.Value == xAssetType.Font ) {
					assets.AddFont( name, path );
				} else if ( asset.Value == xAssetType.Song ) {
					assets.AddSong( name, path );
				} else if ( asset.Value == xAssetType.SoundFx ) {
					assets.AddSoundFx( name, path );
				} else if ( asset.Value == xAssetType.Texture ) {
					// Asset types not listed here are passed over without loading.
					assets.AddTex( name, path );
				}
			}
		}
	}
}
