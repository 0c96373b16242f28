using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;

namespace Dragonfly
{
    public class xScene
    {
        /// <summary>
        /// The layers.
        /// </summary>
        public List<xSceneLayer> Layers
        {
            get
            {
                // Returns the scene's own list rather than a copy, so callers add or remove layers
                // directly; it is created with the scene and never null.
                return _layers;
            }
        }
        /// <summary>
        /// The _layers
        /// </summary>
        private List<xSceneLayer> _layers = new List<xSceneLayer>();
        /// <summary>
        /// Initializes a new instance of the <see cref="xScene"/> class.
        /// </summary>
        public xScene()
        {
        }

        public void Update()
        {

        }

        public void Draw()
        {

        }
    }
}
