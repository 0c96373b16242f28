using Microsoft.Xna.Framework;

namespace Dragonfly
{
    public static class xVector2Extensions
    {
        /// <summary>
        /// Scales a point laid out for the base resolution to the back buffer (see xEntity).
        /// </summary>
        public static Vector2 TransformForResolution(this Vector2 v)
        {
            // Both entry points go through xEntity, so they scale identically.
            return xEntity.TransformForResolution(v);
        }
    }
}
