/*
 * Static registry that maps names to asset managers. Common, MenuAudio and Game read fixed keys
 * and throw KeyNotFoundException until those names are registered.
 */
using System.Collections.Generic;

using Dragonfly;

namespace RenviRen
{
	public static class gxAssets
	{
		public static xAssetManager Common
		{
			get { return _assets["common"]; }
		}
		
		public static xAssetManager MenuAudio
		{
			get { return _assets["menu_audio"]; }
		}
		
		public static xAssetManager Game
		{
			get { return _assets["game"]; }
		}

		private static Dictionary<string, xAssetManager> _assets = new Dictionary<string, xAssetManager>();

		public static void Register(string name, xAssetManager assets)
		{
			// Dictionary.Add throws on a duplicate name, so each name can be registered only once.
			_assets.Add(name, assets);
		}

		public static xAssetManager Get(string name)
		{
			return _assets[name];
		}
	}
}
