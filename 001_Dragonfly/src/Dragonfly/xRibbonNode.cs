/*
 * Plain data for one ribbon point; xRibbon reads Position, Width and Color and writes Radial.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Dragonfly
{
	public class xRibbonNode
	{
		public Vector2 Position;
		public Vector2 Radial;
		public float Distance;
		public float Angle;
		public float Width;
		public float Elapsed;
		public float Duration;
		public Color Color;
	}
}
