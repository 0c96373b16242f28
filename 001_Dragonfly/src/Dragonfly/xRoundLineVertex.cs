namespace Dragonfly
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    ///  <summary>
    ///  The vertex declaration for round lines
    ///  
    ///  Position - This is where the line gets drawn
    ///  Norms - The x is the effective line's length and the y is the effective line's rotation in radians
    ///  Which one is the x and which one is the y depends on the effect. In some cases the values are swapped (i don't know why).
    ///  TexMod - Scale texture coordinates. This allows you to draw muliple lines and only control them using the index property.
    ///  The texMod allows for the effective line length, rotation and intensity to be part of the vertex.
    ///  Index - This is the vertex's index in the current index array or num lines in linearray
    ///  </summary>
    public struct xRoundLineVertex : IVertexType
    {
        /// <summary>
        /// Must equal the summed element sizes: 12 + 8 + 8 + 4 = 32 bytes.
        /// </summary>
        public const Int32 SizeInBytes = 32;

        /// <summary>
        /// Field order must match the element offsets below: 0, 12, 20, 28.
        /// </summary>
        private Vector3 _position;
        private Vector2 _norm;
        private Vector2 _scaleTransform;
        private float _index;

        VertexDeclaration IVertexType.VertexDeclaration
        {
            // A new declaration is built on every access.
            get { return new VertexDeclaration(VertexElements); }
        }

        public xRoundLineVertex(Vector3 pos, Vector2 norm, Vector2 tex, float index)
        {
            _position = pos;
            _norm = norm;
            _scaleTransform = tex;
            _index = index;
        }

        /// <summary>
        /// The index is sent as a second texture coordinate, usage index 1, after the scale pair at
        /// usage index 0.
        /// </summary>
        public static VertexElement[] VertexElements = new VertexElement[]
        {
            new VertexElement(
                0,
                VertexElementFormat.Vector3,
                VertexElementUsage.Position,
                0),
            new VertexElement(
                12,
                VertexElementFormat.Vector2,
                VertexElementUsage.Normal,
                0),
            new VertexElement(
                20,
                VertexElementFormat.Vector2,
                VertexElementUsage.TextureCoordinate,
                0),
            new VertexElement(
                28,
                VertexElementFormat.Single,
                VertexElementUsage.TextureCoordinate,
                1)
        };
    }
}
