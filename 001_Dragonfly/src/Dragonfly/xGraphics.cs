/*
 * Batches 2D shapes into fixed-size vertex arrays and draws them with XNA BasicEffect, through one
 * shared instance that an Initialize overload creates. Callers first add geometry with the Add
 * methods, which split polygons into triangle fans or closed line loops placed at Z = -depth. They
 * then call the Draw methods once per frame with projection and view matrices. Solid, textured and
 * line geometry live in separate arrays, each paired with a count of primitives written so far,
 * and the solid and line kinds each have a temporary array whose count the matching draw method
 * always resets. The persistent counts are reset after drawing only while IsAutoFlush is true;
 * otherwise they stay until Flush.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Dragonfly
{
    /// <summary>
    /// Custom effect-independent graphics class.
    /// </summary>
    public class xGraphics
    {
        /// <summary>
        /// Null until one of the Initialize overloads runs; Instance returns it as is, so a read
        /// before initialization yields null.
        /// </summary>
        private static xGraphics _singleton;
        /// <summary>
        /// Persistent solid triangles, three vertices per triangle starting at index count*3; with
        /// auto-flush off they are redrawn every frame.
        /// </summary>
        private VertexPositionColorTexture[] _solidVertsFill;
        /// <summary>
        /// Temporary solid triangles; the DrawSolidElements overloads that render the internal
        /// buffers reset their count after each call.
        /// </summary>
        private VertexPositionColorTexture[] _tmpSolidVertsFill;
        /// <summary>
        /// Textured triangles; each vertex also carries a texture coordinate derived from its
        /// position.
        /// </summary>
        private VertexPositionColorTexture[] _texVertsFill;
        /// <summary>
        /// Line segments, two vertices per segment at index count*2, drawn as a LineList.
        /// </summary>
        private VertexPositionColorTexture[] _vertsLines;
        private VertexPositionColorTexture[] _tmpVertsLines;
        /// <summary>
        /// _stdEffect uses vertex color only and serves solid and line drawing; _texEffect also
        /// samples the texture bound in DrawTextureElements.
        /// </summary>
        private BasicEffect _stdEffect;
        private BasicEffect _texEffect;

        private bool _isAutoFlush = true;

        /// <summary>
        /// These counts are primitives, not vertices: triangles for the fill arrays and segments
        /// for the line arrays, so the next free vertex slot is count*3 or count*2. Each is passed
        /// unchanged as the primitive count to DrawUserPrimitives.
        /// </summary>
        private int _solidFillCount;
        private int _tmpSolidFillCount;
        private int _texFillCount;
        private int _lineCount;
        private int _tmpLineCount;

        private int _maxVertices;

        /// <summary>
        /// xGraphics singleton instance.
        /// </summary>
        public static xGraphics Instance
        {
            get { return _singleton; }
        }

        /// <summary>
        /// Number of solid fill elements.
        /// </summary>
        public int SolidFillCount
        {
            get { return _solidFillCount; }
        }

        /// <summary>
        /// Number of textured fill elements.
        /// </summary>
        public int TextureFillCount
        {
            get { return _texFillCount; }
        }

        /// <summary>
        /// If True, automatically flush geometry data at the end 
        /// of each frame.
        /// </summary>
        public bool IsAutoFlush
        {
            get { return _isAutoFlush; }
            set { _isAutoFlush = value; }
        }

        /// <summary>
        /// Maximum number of supported vertices based on what our graphics profile
        /// is.
        /// </summary>
        public static int MaxSupportedVertices
        {
            get
            {
                // HiDef gets the larger limit and any other profile the smaller one; reading this
                // requires xCore.GraphicsDevice to exist already.
                return (xCore.GraphicsDevice.GraphicsProfile == GraphicsProfile.HiDef) ? 1048575 : 65535;
            }
        }

        #region Creation
        /// <summary>
        /// Gives all five arrays the profile limit, so on HiDef five arrays of 1048575 vertices are
        /// allocated; the device must exist because both effects are built on it.
        /// </summary>
        private xGraphics()
        {
            GraphicsDevice g = xCore.GraphicsDevice;

            // determine what graphics profile we are using to see what our max vertices will be
            _maxVertices = MaxSupportedVertices;

            _solidVertsFill = new VertexPositionColorTexture[_maxVertices];
            _texVertsFill = new VertexPositionColorTexture[_maxVertices];
            _vertsLines = new VertexPositionColorTexture[_maxVertices];

            _tmpSolidVertsFill = new VertexPositionColorTexture[_maxVertices];
            _tmpVertsLines = new VertexPositionColorTexture[_maxVertices];

            _stdEffect = new BasicEffect(g);
            _stdEffect.VertexColorEnabled = true;

            _texEffect = new BasicEffect(g);
            _texEffect.VertexColorEnabled = true;
            _texEffect.TextureEnabled = true;
        }

        /// <summary>
        /// Each argument is a vertex count, not a primitive count. A fill array of 100 vertices
        /// holds 33 triangles, because the fill methods stop once count*3+2 reaches the length. A
        /// line array of 100 holds 50 segments.
        /// </summary>
        private xGraphics(int solidVertsCount, int texVertsCount, int lineVertsCount,
            int tmpSolidVertsCount, int tmpLineVertsCount)
        {
            GraphicsDevice g = xCore.GraphicsDevice;

            // determine what graphics profile we are using to see what our max vertices will be
            _maxVertices = MaxSupportedVertices;


            _solidVertsFill = new VertexPositionColorTexture[solidVertsCount];
            _texVertsFill = new VertexPositionColorTexture[texVertsCount];
            _vertsLines = new VertexPositionColorTexture[lineVertsCount];

            _tmpSolidVertsFill = new VertexPositionColorTexture[tmpSolidVertsCount];
            _tmpVertsLines = new VertexPositionColorTexture[tmpLineVertsCount];

            _stdEffect = new BasicEffect(g);
            _stdEffect.VertexColorEnabled = true;

            _texEffect = new BasicEffect(g);
            _texEffect.VertexColorEnabled = true;
            _texEffect.TextureEnabled = true;
        }
        #endregion

        #region Primitive Drawing Code

        /// <summary>
        /// Draw solid colored geometry.
        /// </summary>
        public void DrawSolidElements(ref Matrix proj, ref Matrix view)
        {
            DrawSolidElements(ref proj, ref view, PrimitiveType.TriangleList);
        }

        /// <summary>
        /// Draw solid colored geometry.
        /// </summary>
        public void DrawSolidElements(ref Matrix proj, ref Matrix view, PrimitiveType type)
        {
            GraphicsDevice device = xCore.GraphicsDevice;

            // Culling is off, so fan triangles show whatever winding the source polygon used. The
            // default depth state reads and writes depth, so the -depth values order overlapping
            // shapes.
            device.RasterizerState = RasterizerState.CullNone;
            device.DepthStencilState = DepthStencilState.Default;

            _stdEffect.Projection = proj;
            _stdEffect.View = view;

            // Apply pushes the projection and view just set to the device, so it must come after
            // them and before drawing; World is not set here and keeps whatever the effect holds.
            _stdEffect.CurrentTechnique.Passes[0].Apply();
            // The persistent and temporary buffers are drawn with the same primitive type and
            // matrices; a zero count skips its call.
            if (_solidFillCount > 0)
            {
                device.DrawUserPrimitives(type, _solidVertsFill, 0, _solidFillCount);
            }

            if (_tmpSolidFillCount > 0)
            {
                device.DrawUserPrimitives(type, _tmpSolidVertsFill, 0, _tmpSolidFillCount);
            }

            // With auto-flush off, the persistent triangles remain and are drawn again next frame
            // until Flush; the temporary triangles are dropped in either case.
            if (_isAutoFlush)
                _solidFillCount = 0;

            _tmpSolidFillCount = 0;
        }

        /// <summary>
        /// Draw solid colored geometry.
        /// </summary>
        public void DrawSolidElements(VertexPositionColorTexture[] verts, int numPrimitivesToDraw, ref Matrix proj, ref Matrix view)
        {
            DrawSolidElements(verts, numPrimitivesToDraw, ref proj, ref view, PrimitiveType.TriangleList);
        }

        /// <summary>
        /// Draw solid colored geometry.
        /// </summary>
        public void DrawSolidElements(VertexPositionColorTexture[] verts, int numPrimitivesToDraw, ref Matrix proj, ref Matrix view, PrimitiveType type)
        {
            // Draws a caller-owned array, such as one filled by the AddSolidPolygon overload that
            // returns a count, and reads or resets no internal buffer or count.
            GraphicsDevice device = xCore.GraphicsDevice;

            device.RasterizerState = RasterizerState.CullNone;
            device.DepthStencilState = DepthStencilState.Default;

            _stdEffect.Projection = proj;
            _stdEffect.View = view;

            _stdEffect.CurrentTechnique.Passes[0].Apply();

            // numPrimitivesToDraw counts primitives of the given type; for a TriangleList it is
            // the triangle count, such as the value returned by the batch AddSolidPolygon.
            if (numPrimitivesToDraw > 0)
            {
                device.DrawUserPrimitives(type, verts, 0, numPrimitivesToDraw);
            }
        }

        /// <summary>
        /// Draw textured fill geometry.
        /// </summary>  
        public void DrawTextureElements(ref Matrix proj, ref Matrix view, Texture2D texture)
        {
            DrawTextureElements(ref proj, ref view, texture, PrimitiveType.TriangleList);
        }

        /// <summary>
        /// Draw textured fill geometry.
        /// </summary>   
        public void DrawTextureElements(ref Matrix proj, ref Matrix view, Texture2D texture, PrimitiveType type)
        {
            GraphicsDevice device = xCore.GraphicsDevice;

            // LinearWrap repeats the texture when coordinates pass 1, which the scaled positions
            // from AddTexturedPolygon usually do. Rasterizer and depth states are not set here and
            // stay as earlier calls left them on the device.
            device.SamplerStates[0] = SamplerState.LinearWrap;

            _texEffect.Projection = proj;
            _texEffect.View = view;
            // The texture is bound once per call, so all textured geometry buffered since the last
            // reset is drawn with this one texture.
            _texEffect.Texture = texture;

            _texEffect.CurrentTechnique.Passes[0].Apply();

            if (_texFillCount > 0)
            {
                device.DrawUserPrimitives(type, _texVertsFill, 0, _texFillCount);
            }

            // There is no temporary textured array, so only this persistent count is subject to
            // auto-flush.
            if (_isAutoFlush)
                _texFillCount = 0;
        }

        /// <summary>
        /// Draw stroked line geometry.
        /// </summary>   
        public void DrawLineElements(ref Matrix proj, ref Matrix view)
        {
            GraphicsDevice device = xCore.GraphicsDevice;

            device.RasterizerState = RasterizerState.CullNone;
            device.DepthStencilState = DepthStencilState.Default;

            _stdEffect.Projection = proj;
            _stdEffect.View = view;

            _stdEffect.CurrentTechnique.Passes[0].Apply();

            if (_lineCount > 0)
            {
                device.DrawUserPrimitives(PrimitiveType.LineList, _vertsLines, 0, _lineCount);
            }

            if (_tmpLineCount > 0)
            {
                device.DrawUserPrimitives(PrimitiveType.LineList, _tmpVertsLines, 0, _tmpLineCount);
            }

            // Temporary lines are reset here on every call; persistent lines are reset only by
            // auto-flush or Flush.
            if (_isAutoFlush)
                _lineCount = 0;

            _tmpLineCount = 0;
        }
        #endregion

        #region Line Geometry Addition

        ///<summary>
        /// Add hollow geometry for this shape to the graphics output.
        ///</summary>
        public void AddHollowPolygon(Vector2[] vertices, int numVertices, Color strokeColor, float depth)
        {
            // Writes one segment per consecutive pair, then a closing segment from the last vertex
            // back to the first, so n vertices give n segments. Example: a triangle A, B, C at
            // _lineCount 0 fills slots 0-5 with A-B, B-C, C-A and leaves _lineCount at 3.
            for (int i = 0; i < numVertices - 1; i++)
            {
                // Z is the negated depth, so a larger depth places the vertex farther along -Z.
                _vertsLines[_lineCount * 2].Position = new Vector3(vertices[i], -depth);
                _vertsLines[_lineCount * 2].Color = strokeColor;
                _vertsLines[_lineCount * 2 + 1].Position = new Vector3(vertices[i + 1], -depth);
                _vertsLines[_lineCount * 2 + 1].Color = strokeColor;
                _lineCount++;
            }

            // Unlike the fill methods, this writes without a capacity check, so callers must keep
            // _lineCount*2+1 inside the array. numVertices must be at least 1, and a value of 1
            // yields a zero-length segment from the vertex to itself.
            _vertsLines[_lineCount * 2].Position = new Vector3(vertices[numVertices - 1], -depth);
            _vertsLines[_lineCount * 2].Color = strokeColor;
            _vertsLines[_lineCount * 2 + 1].Position = new Vector3(vertices[0], -depth);
            _vertsLines[_lineCount * 2 + 1].Color = strokeColor;
            _lineCount++;
        }

        ///<summary>
        /// Add hollow geometry for this shape to the graphics output this frame only.
        ///</summary>
        public void AddTempHollowPolygon(Vector2[] vertices, int numVertices, Color strokeColor, float depth)
        {
            // Same loop and closing segment as AddHollowPolygon, but into the temporary line
            // array, whose count DrawLineElements resets after each draw.
            for (int i = 0; i < numVertices - 1; i++)
            {
                _tmpVertsLines[_tmpLineCount * 2].Position = new Vector3(vertices[i], -depth);
                _tmpVertsLines[_tmpLineCount * 2].Color = strokeColor;
                _tmpVertsLines[_tmpLineCount * 2 + 1].Position = new Vector3(vertices[i + 1], -depth);
                _tmpVertsLines[_tmpLineCount * 2 + 1].Color = strokeColor;
                _tmpLineCount++;
            }

            _tmpVertsLines[_tmpLineCount * 2].Position = new Vector3(vertices[numVertices - 1], -depth);
            _tmpVertsLines[_tmpLineCount * 2].Color = strokeColor;
            _tmpVertsLines[_tmpLineCount * 2 + 1].Position = new Vector3(vertices[0], -depth);
            _tmpVertsLines[_tmpLineCount * 2 + 1].Color = strokeColor;
            _tmpLineCount++;
        }

        #endregion

        #region Solid Fill Geometry Addition

        /// <summary>
        /// Add solid triangles via vertices (3 verts per triangle, numTriangles * 3 verts total).
        /// </summary>
        public void AddTempSolidPolygon(Vector2[] vertices, Color fillColor, float depth)
        {
            // Splits the polygon into a fan around vertices[0]: triangle i uses vertices 0, i and
            // i+1, so n vertices give n-2 triangles. Example: square P0..P3 adds (P0,P1,P2) and
            // (P0,P2,P3), raising the count by 2. A fan follows the outline for convex shapes.
            int numVertices = vertices.Length;
            int internalBufferSize = _tmpSolidVertsFill.Length;

            // Fewer than three vertices cannot form a triangle, so nothing is added.
            if (numVertices < 3)
                return;

            for (int i = 1; i < numVertices - 1; i++)
            {
                // Stops before any triangle whose last vertex slot count*3+2 would reach the array
                // length and drops the rest without notice. With a 65535-vertex array, slot 21844
                // is the last accepted, using vertices 65532-65534.
                if (_tmpSolidFillCount * 3 + 2 >= internalBufferSize)
                    break;

                _tmpSolidVertsFill[_tmpSolidFillCount * 3].Position = new Vector3(vertices[0], -depth);
                _tmpSolidVertsFill[_tmpSolidFillCount * 3].Color = fillColor;

                _tmpSolidVertsFill[_tmpSolidFillCount * 3 + 1].Position = new Vector3(vertices[i], -depth);
                _tmpSolidVertsFill[_tmpSolidFillCount * 3 + 1].Color = fillColor;

                _tmpSolidVertsFill[_tmpSolidFillCount * 3 + 2].Position = new Vector3(vertices[i + 1], -depth);
                _tmpSolidVertsFill[_tmpSolidFillCount * 3 + 2].Color = fillColor;

                _tmpSolidFillCount++;
            }
        }

        /// <summary>
        /// Add solid triangles via vertices (3 verts per triangle, numTriangles * 3 verts total).
        /// </summary>
        public void AddTempSolidPolygon(Vector3[] vertices, Color fillColor)
        {
            int numVertices = vertices.Length;

            // Accepts exactly one triangle and uses its positions as given, Z included; any other
            // length, or a full array, adds nothing.
            if (numVertices == 3 && (_tmpSolidFillCount * 3 + 2 < _tmpSolidVertsFill.Length))
            {
                _tmpSolidVertsFill[_tmpSolidFillCount * 3].Position = vertices[0];
                _tmpSolidVertsFill[_tmpSolidFillCount * 3].Color = fillColor;

                _tmpSolidVertsFill[_tmpSolidFillCount * 3 + 1].Position = vertices[1];
                _tmpSolidVertsFill[_tmpSolidFillCount * 3 + 1].Color = fillColor;

                _tmpSolidVertsFill[_tmpSolidFillCount * 3 + 2].Position = vertices[2];
                _tmpSolidVertsFill[_tmpSolidFillCount * 3 + 2].Color = fillColor;

                _tmpSolidFillCount++;
            }
        }

        /// <summary>
        /// Add polygon fill geometry.
        /// </summary>
        public void AddSolidPolygon(Vector2[] vertices, Color fillColor, float depth)
        {
            // Persistent counterpart of AddTempSolidPolygon: it uses the same fan split and
            // capacity stop and appends at _solidFillCount.
            int numVertices = vertices.Length;

            if
            (
                numVertices < 3
            )
                return;

            for (int i = 1; i < numVertices - 1; i++)
            {
                if (_solidFillCount * 3 + 2 >= _solidVertsFill.Length)
                    break;

                _solidVertsFill[_solidFillCount * 3].Position = new Vector3(vertices[0], -depth);
                _solidVertsFill[_solidFillCount * 3].Color = fillColor;

                _solidVertsFill[_solidFillCount * 3 + 1].Position = new Vector3(vertices[i], -depth);
                _solidVertsFill[_solidFillCount * 3 + 1].Color = fillColor;

                _solidVertsFill[_solidFillCount * 3 + 2].Position = new Vector3(vertices[i + 1], -depth);
                _solidVertsFill[_solidFillCount * 3 + 2].Color = fillColor;

                _solidFillCount++;
            }
        }

        /// <summary>
        /// Add polygon fill geometry.
        /// </summary>
        public void AddSolidPolygon(Vector2[] vertices, Color fillColor, float depth, int numVertices)
        {
            // Uses numVertices instead of the array length, so only the first numVertices entries
            // are read and the array may be larger; numVertices must not exceed its length.
            if
            (
                numVertices < 3
            )
                return;

            for (int i = 1; i < numVertices - 1; i++)
            {
                if (_solidFillCount * 3 + 2 >= _solidVertsFill.Length)
                    break;

                _solidVertsFill[_solidFillCount * 3].Position = new Vector3(vertices[0], -depth);
                _solidVertsFill[_solidFillCount * 3].Color = fillColor;

                _solidVertsFill[_solidFillCount * 3 + 1].Position = new Vector3(vertices[i], -depth);
                _solidVertsFill[_solidFillCount * 3 + 1].Color = fillColor;

                _solidVertsFill[_solidFillCount * 3 + 2].Position = new Vector3(vertices[i + 1], -depth);
                _solidVertsFill[_solidFillCount * 3 + 2].Color = fillColor;

                _solidFillCount++;
            }
        }

        /// <summary>
        /// Add polygon fill geometry.
        /// </summary>
        public void AddSolidPolygon(Vector2[] vertices, Color fillColor, float depth,
            int numVertices, int startIndex)
        {
            // Writes from triangle slot startIndex instead of appending, overwriting whatever was
            // there.
            if (numVertices < 3)
                return;

            int startFillCount = startIndex;

            for (int i = 1; i < numVertices - 1; i++)
            {
                if (startFillCount * 3 + 2 >= _solidVertsFill.Length)
                    break;

                _solidVertsFill[startFillCount * 3].Position = new Vector3(vertices[0], -depth);
                _solidVertsFill[startFillCount * 3].Color = fillColor;

                _solidVertsFill[startFillCount * 3 + 1].Position = new Vector3(vertices[i], -depth);
                _solidVertsFill[startFillCount * 3 + 1].Color = fillColor;

                _solidVertsFill[startFillCount * 3 + 2].Position = new Vector3(vertices[i + 1], -depth);
                _solidVertsFill[startFillCount * 3 + 2].Color = fillColor;

                startFillCount++;
            }

            // The count only grows. With _solidFillCount 10 and startIndex 4, a pentagon writes
            // slots 4-6 and the count stays 10; from startIndex 9 it writes slots 9-11 and the
            // count becomes 12. Once the count passes unwritten slots below startIndex, their old
            // contents are drawn too.
            if (_solidFillCount < startFillCount)
                _solidFillCount = startFillCount;
        }

        /// <summary>
        /// Add solid triangles via vertices (3 verts per triangle, numTriangles * 3 verts total).
        /// </summary>
        public void AddSolidTriangles(Vector2[] vertices, Color fillColor, float depth,
                                        int numTriangles, int startFillCount)
        {
            // Reads vertices as independent triples, with triangle i taken from entries 3i to
            // 3i+2, so vertices must hold at least numTriangles*3 entries; the length test only
            // rejects arrays too short for one triangle.
            if (vertices.Length < 3)
                return;

            for (int i = 0; i < numTriangles; i++)
            {
                if (startFillCount * 3 + 2 >= _solidVertsFill.Length)
                    break;

                _solidVertsFill[startFillCount * 3].Position.X = vertices[i * 3].X;
                _solidVertsFill[startFillCount * 3].Position.Y = vertices[i * 3].Y;
                _solidVertsFill[startFillCount * 3].Position.Z = -depth;
                _solidVertsFill[startFillCount * 3].Color = fillColor;

                _solidVertsFill[startFillCount * 3 + 1].Position.X = vertices[i * 3 + 1].X;
                _solidVertsFill[startFillCount * 3 + 1].Position.Y = vertices[i * 3 + 1].Y;
                _solidVertsFill[startFillCount * 3 + 1].Position.Z = -depth;
                _solidVertsFill[startFillCount * 3 + 1].Color = fillColor;

                _solidVertsFill[startFillCount * 3 + 2].Position.X = vertices[i * 3 + 2].X;
                _solidVertsFill[startFillCount * 3 + 2].Position.Y = vertices[i * 3 + 2].Y;
                _solidVertsFill[startFillCount * 3 + 2].Position.Z = -depth;
                _solidVertsFill[startFillCount * 3 + 2].Color = fillColor;

                startFillCount++;
            }

            // Same growth rule as the indexed AddSolidPolygon: the shared count rises to the end
            // of this write but never drops.
            if (_solidFillCount < startFillCount)
                _solidFillCount = startFillCount;
        }

        #endregion

        #region Textured Fill Geometry Addition

        /// <summary>
        /// Add textured fill geometry.
        /// </summary>
        public void AddTexturedPolygon(Vector2[] vertices, Color fillColor, float depth, float texScale)
        {
            int numVertices = vertices.Length;

            if
            (
                numVertices < 3
            )
                return;

            // Same fan split and capacity stop as the solid methods, appended at _texFillCount.
            for (int i = 1; i < numVertices - 1; i++)
            {
                if (_texFillCount * 3 + 2 >= _texVertsFill.Length)
                    break;

                _texVertsFill[_texFillCount * 3].Position.X = vertices[0].X;
                _texVertsFill[_texFillCount * 3].Position.Y = vertices[0].Y;
                _texVertsFill[_texFillCount * 3].Position.Z = -depth;
                _texVertsFill[_texFillCount * 3].Color = fillColor;
                // Texture coordinates are the 2D position times texScale, so the texture is mapped
                // in world units rather than stretched per shape. With texScale 0.01, a vertex at
                // (200, 100) gets (2, 1), and the wrapping sampler repeats the image every 100
                // units.
                _texVertsFill[_texFillCount * 3].TextureCoordinate = vertices[0] * texScale;

                _texVertsFill[_texFillCount * 3 + 1].Position.X = vertices[i].X;
                _texVertsFill[_texFillCount * 3 + 1].Position.Y = vertices[i].Y;
                _texVertsFill[_texFillCount * 3 + 1].Position.Z = -depth;
                _texVertsFill[_texFillCount * 3 + 1].Color = fillColor;
                _texVertsFill[_texFillCount * 3 + 1].TextureCoordinate = vertices[i] * texScale;


                _texVertsFill[_texFillCount * 3 + 2].Position.X = vertices[i + 1].X;
                _texVertsFill[_texFillCount * 3 + 2].Position.Y = vertices[i + 1].Y;
                _texVertsFill[_texFillCount * 3 + 2].Position.Z = -depth;
                _texVertsFill[_texFillCount * 3 + 2].Color = fillColor;
                _texVertsFill[_texFillCount * 3 + 2].TextureCoordinate = vertices[i + 1] * texScale;

                _texFillCount++;
            }
        }

        /// <summary>
        /// Add textured fill geometry.
        /// </summary>
        public void AddTexturedPolygon(Vector2[] vertices, Color fillColor, float depth, float texScale, int startIndex)
        {
            int numVertices = vertices.Length;

            if (numVertices < 3)
                return;

            // Overwrites from triangle slot startIndex; _texFillCount is raised to the end of the
            // write but never lowered.
            int startFillCount = startIndex;

            for (int i = 1; i < numVertices - 1; i++)
            {
                if (startFillCount * 3 + 2 >= _texVertsFill.Length)
                    break;

                _texVertsFill[startFillCount * 3].Position = new Vector3(vertices[0], -depth);
                _texVertsFill[startFillCount * 3].Color = fillColor;
                _texVertsFill[startFillCount * 3].TextureCoordinate = vertices[0] * texScale;

                _texVertsFill[startFillCount * 3 + 1].Position = new Vector3(vertices[i], -depth);
                _texVertsFill[startFillCount * 3 + 1].Color = fillColor;
                _texVertsFill[startFillCount * 3 + 1].TextureCoordinate = vertices[i] * texScale;

                _texVertsFill[startFillCount * 3 + 2].Position = new Vector3(vertices[i + 1], -depth);
                _texVertsFill[startFillCount * 3 + 2].Color = fillColor;
                _texVertsFill[startFillCount * 3 + 2].TextureCoordinate = vertices[i + 1] * texScale;

                startFillCount++;
            }

            if (_texFillCount < startFillCount)
                _texFillCount = startFillCount;
        }

        /// <summary>
        /// Add custom set of vertices with units in one batch. Returns new fill count.
        /// </summary>
        public int AddSolidPolygon(Vector2[] vertsToAdd, VertexPositionColorTexture[] renderVerts, int fillCount,
            Color fillColor, float depth)
        {
            // Works only on the caller's array and count, and no instance field is read or
            // changed. Example: from fillCount 0, a hexagon writes four triangles and returns 4.
            // Pass that back in as fillCount to append the next polygon, or to
            // DrawSolidElements(verts, count, ...) to draw.
            int numVertices = vertsToAdd.Length;

            if
            (
                numVertices < 3
            )
                return fillCount;

            for (int i = 1; i < numVertices - 1; i++)
            {
                if (fillCount * 3 + 2 >= renderVerts.Length)
                    break;

                renderVerts[fillCount * 3].Position = new Vector3(vertsToAdd[0], -depth);
                renderVerts[fillCount * 3].Color = fillColor;

                renderVerts[fillCount * 3 + 1].Position = new Vector3(vertsToAdd[i], -depth);
                renderVerts[fillCount * 3 + 1].Color = fillColor;

                renderVerts[fillCount * 3 + 2].Position = new Vector3(vertsToAdd[i + 1], -depth);
                renderVerts[fillCount * 3 + 2].Color = fillColor;

                fillCount++;
            }

            return fillCount;
        }

        #endregion

        #region Buffer Flushing and Clearing
        /// <summary>
        /// Flush fill and stroke geometry. 
        /// </summary>
        public void Flush()
        {
            // Resets counts only: vertex data stays in the arrays until later adds overwrite it.
            // _tmpLineCount is not touched here; DrawLineElements resets it.
            _lineCount = 0;
            _solidFillCount = 0;
            _texFillCount = 0;
            _tmpSolidFillCount = 0;
        }

        /// <summary>
        /// Reset all existing stored buffer data to empty values.
        /// </summary>
        public void Clear()
        {
            // Sets every solid and textured fill vertex, up to the full array length, to a zero
            // position and transparent color. Counts, texture coordinates, the line arrays and the
            // temporary arrays are left as they are, so a later draw with nonzero counts renders
            // zero-size triangles.
            int solidBufferSize = _solidVertsFill.Length;

            for (int i = 0; i < solidBufferSize; i++)
            {
                _solidVertsFill[i].Position = Vector3.Zero;
                _solidVertsFill[i].Color = Color.Transparent;
            }

            int texBufferSize = _texVertsFill.Length;

            for (int i = 0; i < texBufferSize; i++)
            {
                _texVertsFill[i].Position = Vector3.Zero;
                _texVertsFill[i].Color = Color.Transparent;
            }
        }
        #endregion

        #region Initializer
        /// <summary>
        /// Optional explicit method for setting up the graphics class instance.
        /// This alternative uses default internal buffer sizes, but provides
        /// an override for the autoflush behavior.
        /// </summary>
        public static void Initialize(bool isAutoFlush)
        {
            // Replaces any earlier instance along with its buffered geometry; xCore.GraphicsDevice
            // must already exist because the constructor reads it.
            _singleton = new xGraphics();
            _singleton.IsAutoFlush = isAutoFlush;
        }

        /// <summary>
        /// Optional explicit method for setting up the graphics class instance.
        /// This version allows you to define the max size for the internal buffers
        /// used by xGraphics and set the autoflush behavior.
        /// </summary>
        public static void Initialize(bool isAutoFlush, int solidVertsCount, int texVertsCount, int lineVertsCount,
            int tmpSolidVertsCount, int tmpLineVertsCount)
        {
            // Each size is a vertex count for one array; the fill methods fit length/3 triangles
            // (rounded down) and the line methods length/2 segments.
            _singleton = new xGraphics(solidVertsCount, texVertsCount, lineVertsCount, tmpSolidVertsCount,
                tmpLineVertsCount);
            _singleton.IsAutoFlush = isAutoFlush;
        }
        #endregion
    }
}
