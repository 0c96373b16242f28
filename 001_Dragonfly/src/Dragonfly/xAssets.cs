using System.Collections.Generic;

namespace Dragonfly
{
    /// <summary>
    /// Provides access to static, common asset managers
    /// </summary>
    public static class xAssets
    {
        /// <summary>
        /// Managers are looked up by the exact name they were registered under.
        /// </summary>
        private static Dictionary<string, xAssetManager> _assets = new Dictionary<string, xAssetManager>();

        /// <summary>
        /// Common asset manager
        /// </summary>
        public static xAssetManager Common { get { return _assets["common"]; } }

        /// <summary>
        /// Menu audio assets manager.
        /// </summary>
        public static xAssetManager MenuAudio { get { return _assets["menu_audio"]; } }

        /// <summary>
        /// Game Assets manager
        /// </summary>
        public static xAssetManager Game { get { return _assets["game"]; } }

        /// <summary>
        /// Registers an asset manager for ease of access through the static methods in this class.
        /// </summary>
        /// <param name="name">The name to give to the asset manager</param>
        /// <param name="assets">The asset manager object to refer to.</param>
        public static void Register(string name, xAssetManager assets)
        {
            // Add throws ArgumentException for a name that is already registered.
            _assets.Add(name, assets);
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unregistered name.
        /// </summary>
        public static xAssetManager Get( string name ) {
            return _assets[name];
        }
    }
}
