/*
 * Holds a position, ID and name. It rescales positions from a design resolution to the back-buffer
 * size in xCore.Settings, either on this entity or on a given vector.
 */
using Microsoft.Xna.Framework;

namespace Dragonfly
{
    public class xEntity
    {
        #region Fields

        public Vector2 Position;
        public int     ID;
        public string  Name;

        #endregion

        #region Constructors

        public xEntity()
        {}

        #endregion

        #region Instance Methods

        /// <summary>
        /// Scales in place and is not idempotent, since each call multiplies again. Example: base
        /// 1280x720 with back buffer 1920x1080 turns (640,360) into (960,540).
        /// </summary>
        public void TransformForResolution()
        {
            xSettings settings = xCore.Settings;

            Position.X = (Position.X * settings.BackBufferWidth) / settings.BaseResolutionX;
            Position.Y = (Position.Y * settings.BackBufferHeight) / settings.BaseResolutionY;
        }

        /// <summary>
        /// Same scaling, but against a base resolution given by the caller instead of the settings.
        /// </summary>
        public void TransformWithResolution(Vector2 baseResolution)
        {
            xSettings settings = xCore.Settings;

            Position.X = (Position.X * settings.BackBufferWidth) / baseResolution.X;
            Position.Y = (Position.Y * settings.BackBufferHeight) / baseResolution.Y;
        }

        #endregion

        #region Static Methods

        public static Vector2 TransformForResolution(Vector2 v)
        {
            xSettings settings = xCore.Settings;

            v.X = (v.X * settings.BackBufferWidth) / settings.BaseResolutionX;
            v.Y = (v.Y * settings.BackBufferHeight) / settings.BaseResolutionY;

            return v;
        }

        /// <summary>
        /// Writes the scaled value to vout and leaves vin unchanged.
        /// </summary>
        public static void TransformForResolution(ref Vector2 vin, out Vector2 vout)
        {
            xSettings settings = xCore.Settings;

            vout = Vector2.Zero;
            vout.X = (vin.X * settings.BackBufferWidth) / settings.BaseResolutionX;
            vout.Y = (vin.Y * settings.BackBufferHeight) / settings.BaseResolutionY;
        }

        #endregion
    }
}
