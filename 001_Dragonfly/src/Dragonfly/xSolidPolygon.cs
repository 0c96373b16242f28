/*
 * Declares an empty class with no fields, methods or base type.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Dragonfly
{
    public class xSolidPolygon
    {

    }
}
