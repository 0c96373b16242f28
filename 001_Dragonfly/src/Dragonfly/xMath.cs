/*
 * Gives the framework's code pi as a float, taken from XNA's MathHelper.
 */
using Microsoft.Xna.Framework;

namespace Dragonfly
{
    public static class xMath
    {
        public const float PI = MathHelper.Pi;
    }
}
