/*
 * Keeps a name-keyed cache of loaded content, filling it through an XNA ContentManager and handing
 * entries back by cast. The Add helpers build the content path as path + "/" + name (one font
 * overload defaults to a "Fonts" folder) and store the loaded object under the bare name. Two
 * assets with the same name in different folders therefore clash, because Dictionary.Add throws on
 * a duplicate key. Sprite sheets load their texture first under a derived "sst_" key, then wrap
 * the layout data in an xSpritesheet that is given this manager. Unload empties the ContentManager
 * and the dictionary together.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using ThirdPartyNinjas.XnaUtility;

namespace Dragonfly {
	public class xAssetManager {
		/// <summary>
		/// Live views over the cache: they reflect later adds and removes, and adding or removing
		/// while enumerating them throws.
		/// </summary>
		public Dictionary<string, object>.KeyCollection Keys { get { return _library.Keys; } }
		public Dictionary<string, object>.ValueCollection Values { get { return _library.Values; } }
		/// <summary>
		/// Exposes the dictionary itself, so callers can change the cache without going through Add
		/// or Remove.
		/// </summary>
		public Dictionary<string, object> Library { get { return _library; } }
		public ContentManager Content { get { return _content; } }

		private Dictionary<string, object> _library = new Dictionary<string, object>();
		private ContentManager _content;

		public xAssetManager( ContentManager content ) {
			_content = content;
		}

		//=============================================================================================================
		// Add
		//=============================================================================================================
		public void Add( string assetName, object asset ) {
			// Throws ArgumentException if the name is already stored and ArgumentNullException on
			// a null name; the manifest loader calls Contains first to skip names already cached.
			_library.Add( assetName, asset );
		}

		//=============================================================================================================
		// Remove
		//=============================================================================================================
		public void Remove( string assetName ) {
			// A missing name is silently ignored. The ContentManager still keeps the object it
			// loaded, so the asset is only released by Unload.
			_library.Remove( assetName );
		}

		//=============================================================================================================
		// AddSong
		//=============================================================================================================
		public void AddSong( string name, string path ) {
			// Example: AddSong("theme", "Music") loads "Music/theme" and stores it under "theme".
			Add( name, _content.Load<Song>( path + "/" + name ) );
		}

		//=============================================================================================================
		// AddSoundFx
		//=============================================================================================================
		public void AddSoundFx( string name, string path ) {
			Add( name, _content.Load<SoundEffect>( path + "/" + name ) );
		}

		//=============================================================================================================
		// AddTex
		//=============================================================================================================
		public void AddTex( string texName, string path ) {
			Add( texName, _content.Load<Texture2D>( path + "/" + texName ) );
		}

		//=============================================================================================================
		// AddFont
		//=============================================================================================================
		public void AddFont( string fontName ) {
			// This overload uses a fixed folder, so AddFont("Title") loads "Fonts/Title".
			Add( fontName, _content.Load<SpriteFont>( "Fonts/" + fontName ) );
		}

		//=============================================================================================================
		// AddFont
		//=============================================================================================================
		public void AddFont( string fontName, string path ) {
			Add( fontName, _content.Load<SpriteFont>(path + "/" + fontName) );
		}

		//=============================================================================================================
		// AddLegacySpritesheet
		//=============================================================================================================
		public void AddLegacySpritesheet( string sheetName, string path ) {
			// The texture key drops the first three characters of the sheet name and prefixes
			// "sst_", so "ss_hero" becomes "sst_hero", loaded from path + "/sst_hero". A name
			// shorter than three characters throws ArgumentOutOfRangeException.
			AddTex( "sst_" + sheetName.Substring( 3 ), path );
			// Legacy sheets are read from the content pipeline as a plain name-to-Rectangle
			// dictionary.
			Dictionary<string, Rectangle> xmlData = _content.Load<Dictionary<string, Rectangle>>( path + "/" + sheetName );
			Add( sheetName, new xSpritesheet( xmlData, sheetName, this ) );
		}

		/// <summary>
		/// Adds a sprite sheet to the asset manager.
		/// </summary>
		/// <param name="sheetName"></param>
		/// <param name="path"></param>
		public void AddSpritesheet(string sheetName, string path) {
			// Uses the same texture naming as the legacy loader; only the layout format differs, a
			// TextureAtlas instead of a rectangle dictionary.
			AddTex("sst_" + sheetName.Substring(3), path);
			TextureAtlas info = _content.Load<TextureAtlas>(path + "/" + sheetName);
			Add(sheetName, new xSpritesheet(info, sheetName, this));
		}

		//=============================================================================================================
		// Get
		//=============================================================================================================
		public object Get( string assetName ) {
			// An unknown name throws KeyNotFoundException rather than returning null.
			return _library[assetName];
		}

		public T Get<T>( string assetName ) {
			// A stored object of another type throws InvalidCastException, and the typed getters
			// below behave the same way.
			return (T)_library[assetName];
		}

		//=============================================================================================================
		// GetTex
		//=============================================================================================================
		public Texture2D GetTex( string assetName ) {
			return (Texture2D)_library[assetName];
		}

		//=============================================================================================================
		// GetSong
		//=============================================================================================================
		public Song GetSong( string assetName ) {
			return (Song)_library[assetName];
		}

		//=============================================================================================================
		// GetSoundFx
		//=============================================================================================================
		public SoundEffect GetSoundFx( string assetName ) {
			return (SoundEffect)_library[assetName];
		}

		//=============================================================================================================
		// GetSoundFxInstance
		//=============================================================================================================
		public SoundEffectInstance GetSoundFxInstance( string assetName ) {
			// None of the loaders here store a SoundEffectInstance, so this entry has to be put in
			// through Add or Library.
			return (SoundEffectInstance)_library[assetName];
		}

		//=============================================================================================================
		// GetFont
		//=============================================================================================================
		public SpriteFont GetFont( string fontName ) {
			return (SpriteFont)_library[fontName];
		}

		//=============================================================================================================
		// GetSpritesheet
		//=============================================================================================================
		public xSpritesheet GetSpritesheet( string spritesheetName ) {
			return (xSpritesheet)_library[spritesheetName];
		}

		/// <summary>
		/// Scans every cached value and keeps only the xSpritesheet ones, in dictionary enumeration
		/// order. It returns an empty list when none are cached.
		/// </summary>
		public List<xSpritesheet> GetAllSpritesheets() {
			List<xSpritesheet> results = new List<xSpritesheet>();

			foreach( Object o in _library.Values ) {
				if ( o is xSpritesheet ) {
					results.Add( o as xSpritesheet );
				}
			}

			return results;
		}

		//=============================================================================================================
		// Contains
		//=============================================================================================================
		public bool Contains( string assetName ) {
			return _library.ContainsKey( assetName );
		}

		//=============================================================================================================
		// Unload
		//=============================================================================================================
		public void Unload() {
			// Unloading disposes every asset this ContentManager loaded. Clearing then drops all
			// references, including those added by hand, and GC.Collect forces a full collection
			// right away.
			_content.Unload();
			_library.Clear();
			GC.Collect();
		}
	}
}
