using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;

namespace Dragonfly
{
    /// <summary>
    /// Draws its sprites in a single batch through its own camera transform.
    /// </summary>
    public class xSceneLayer
    {
        /// <summary>
        /// The sort mode.
        /// </summary>
        public SpriteSortMode SortMode;
        /// <summary>
        /// The blend state.
        /// </summary>
        public BlendState BlendState;
        /// <summary>
        /// The _sprites
        /// </summary>
        private List<xSprite> _sprites = new List<xSprite>();
        /// <summary>
        /// The _camera.
        /// </summary>
        private xCamera2D _camera;
        /// <summary>
        /// Initializes a new instance of the <see cref="xSceneLayer"/> class.
        /// </summary>
        /// <param name="cameraZoom">Camera zoom.</param>
        public xSceneLayer(float cameraZoom)
        {
            _camera = new xCamera2D();
            _camera.Zoom = cameraZoom;
            // Both zoom values are set to the same value.
            _camera.TargetZoom = cameraZoom;
        }

        public void Update()
        {
            _camera.Update();
        }

        /// <param name="sb"></param>
        public void Draw(SpriteBatch sb)
        {
            // Passing null for the sampler, depth, rasterizer and effect uses the SpriteBatch
            // defaults. A null BlendState means alpha blending.
            sb.Begin(SortMode, BlendState, null, null, null, null, _camera.Transform);
            int n = _sprites.Count;
            for (int i = 0; i < n; ++i)
            {
                _sprites[i].Draw(sb);
            }
            sb.End();
        }
    }
}
