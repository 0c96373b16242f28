/*
 * Holds where the HUD sprite and its speed, gas and nitro needles are placed, and
 * gxHudDescriptionReader loads it from compiled content. The displacement methods give each
 * needle's position relative to the HUD sprite.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace RenviRenContentData
{
    public class gxHudDescription
    {
        public Vector2 HudSpritePosition
        {
            get;
            set;
        }

        public Vector2 SpeedNeedlePosition
        {
            get;
            set;
        }

        public Vector2 GasNeedlePosition
        {
            get;
            set;
        }

        public Vector2 NitroNeedlePosition
        {
            get;
            set;
        }

        public gxHudDescription()
        {
        }

        /// <summary>
        /// Every property is a Vector2 value, so the copy shares nothing with the original.
        /// </summary>
        public gxHudDescription Clone()
        {
            return ((gxHudDescription)MemberwiseClone());
        }

        /// <summary>
        /// Example: a HUD sprite at (100, 600) and a speed needle at (180, 650) give (80, 50).
        /// </summary>
        public Vector2 GetSpeedNeedleDisplacement()
        {
            return (SpeedNeedlePosition - HudSpritePosition);
        }

        public Vector2 GetGasNeedleDisplacement()
        {
            return (GasNeedlePosition - HudSpritePosition);
        }

        public Vector2 GetNitroNeedleDisplacement()
        {
            return (NitroNeedlePosition - HudSpritePosition);
        }
    }

    public class gxHudDescriptionReader : ContentTypeReader<gxHudDescription>
    {
        protected override gxHudDescription Read(ContentReader input, gxHudDescription existingInstance)
        {
            // The reader fills the instance it is handed, or a new one if none is given. The four
            // vectors are read in the same order the content was written, so that order must not
            // change on either side.
            if (existingInstance == null)
            {
                existingInstance = new gxHudDescription();
            }
            existingInstance.HudSpritePosition = input.ReadVector2();
            existingInstance.SpeedNeedlePosition = input.ReadVector2();
            existingInstance.GasNeedlePosition = input.ReadVector2();
            existingInstance.NitroNeedlePosition = input.ReadVector2();

            return (existingInstance);
        }
    }
}
