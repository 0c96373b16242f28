/*
 * Holds one particle's motion, color, scale and life timing; Speed is the distance moved per
 * Update call and Heading an angle in radians.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Dragonfly
{
	public class xParticle
	{
		public Vector2 Position;
		public float Speed;
		public float Heading;
		public float Drag;
		public float Rotation;
		public Color Color = Color.White;
		public float Scale = 1f;
		public float InitialScale;
		public float ScaleRange;
		public float Elapsed;
		public float Duration;
	}
}
