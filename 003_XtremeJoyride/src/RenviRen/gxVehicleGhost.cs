/*
 * Makes a dimmed copy of a vehicle's sprites for drawing a ghost. Each sprite is cloned, moved 0.1
 * up in layer, and its colour multiplied by 0.3. XNA scales alpha with the other channels, so the
 * copy is faint.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FarseerPhysics.Dynamics;
using Dragonfly;
using Dragonfly.NetComm;

namespace RenviRen
{
	public class gxVehicleGhost
	{
		public xSprite ChassisSprite;
		public xSprite DecalSprite;
		public xSprite WheelBaseSprite;
		/// <summary>
		/// Fixed at two; Draw reads indices 0 and 1, and more than two wheels in the constructor
		/// would overflow.
		/// </summary>
		public xSprite[] WheelSprites = new xSprite[2];

		public gxVehicleGhost(xSprite chassis, xSprite decal, xSprite wheelBase, xSprite[] wheels) {
			float colorMod = 0.3f;
			ChassisSprite = chassis.Clone();
			ChassisSprite.Layer += 0.1f;
			ChassisSprite.Color = ChassisSprite.Color*colorMod;

			DecalSprite = decal.Clone();
			DecalSprite.Layer += 0.1f;
			DecalSprite.Color = DecalSprite.Color*colorMod;

			WheelBaseSprite = wheelBase.Clone();
			WheelBaseSprite.Layer += 0.1f;
			WheelBaseSprite.Color = WheelBaseSprite.Color*colorMod;

			for (int i=0; i<wheels.Length; i++) {
				WheelSprites[i] = wheels[i].Clone();
				WheelSprites[i].Layer += 0.1f;
				WheelSprites[i].Color = WheelSprites[i].Color*colorMod;
			}
		}

		public void Update() {
		}

		public void Draw(SpriteBatch sb) {
			ChassisSprite.Draw(sb);
			DecalSprite.Draw(sb);
			// One wheel-base sprite is repositioned and drawn under each wheel in turn, so the
			// last position set is the one left on it.
			WheelBaseSprite.Position = WheelSprites[0].Position;
			WheelBaseSprite.Draw(sb);
			WheelSprites[0].Draw(sb);
			WheelBaseSprite.Position = WheelSprites[1].Position;
			WheelBaseSprite.Draw(sb);
			WheelSprites[1].Draw(sb);
		}
	}  // End of gxVehicleGhost class
}
