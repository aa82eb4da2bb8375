/*
 * Builds and draws a reference axis and a ground grid as colored line lists with one shared
 * BasicEffect. Initialize must run before either draw call, because it creates the effect, the
 * vertex declaration and both vertex buffers. DrawAxis and DrawGrid each bind their own buffer,
 * set the caller's view and projection on the shared effect, and draw every pass. UnloadContent
 * disposes these resources and nulls them, so drawing afterwards needs another Initialize.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AvoidAndAStar
{
    class CoordinateSystem
    {
        GraphicsDevice device;
        VertexBuffer vertexBuffer;
        BasicEffect effect;
        /// <summary>
        /// Number of grid lines. CreateGrid sets it and DrawGrid uses it as the primitive count, so
        /// the two must stay in step with gridVB.
        /// </summary>
        int mNumGridPrimitives;
        VertexBuffer gridVB;
        VertexDeclaration vertexDeclaration;

        /// <summary>
        /// Length of the reference axis in model space.
        /// </summary>
        private float axisLength = 100;

        /// <summary>
        /// Number of vertices in the vertex buffer.
        /// </summary>       
        private int axisVertexCount = 22;


        /// <summary>
        /// Only stores the device; no GPU resources exist until Initialize runs.
        /// </summary>
        public CoordinateSystem(GraphicsDevice gd)
        {
            device = gd;
        }

        /// <summary>
        /// Draws the reference axis.
        /// </summary>
        /// <param name="viewMatrix">The view matrix.</param>
        /// <param name="projectionMatrix">The projection matrix.</param>
        public void DrawAxis(Matrix viewMatrix, Matrix projectionMatrix)
        {
            // Put our vertex buffer into the device stream
            device.VertexDeclaration = vertexDeclaration;
            // The stride must match the VertexPositionColor layout that CreateAxis wrote into the
            // buffer.
            device.Vertices[0].SetSource(vertexBuffer, 0, VertexPositionColor.SizeInBytes);

            // Update the matrices used in the effect
            effect.View = viewMatrix;
            // The effect is shared with DrawGrid, so every call rewrites view and projection
            // rather than relying on the previous call's values.
            effect.Projection = projectionMatrix;

            // Draw the axis
            effect.Begin();
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Begin();

                // 11 lines use all 22 axis vertices (axisVertexCount / 2): 3 axis lines plus 8
                // marker segments. This count must change if CreateAxis adds or removes vertices.
                device.DrawPrimitives(PrimitiveType.LineList, 0, 11);

                pass.End();
            }
            effect.End();
        }

        public void DrawGrid(Matrix viewMatrix, Matrix projectionMatrix)
        {
            // Put our vertex buffer into the device stream.
            device.VertexDeclaration = vertexDeclaration;
            device.Vertices[0].SetSource(gridVB, 0, VertexPositionColor.SizeInBytes);

            // Update the world/view/projection matrices used in the effect.
            effect.View = viewMatrix;
            effect.Projection = projectionMatrix;

            // Draw the grid.
            effect.Begin();
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Begin();

                // Draws mNumGridPrimitives lines from vertex 0, two vertices per line.
                device.DrawPrimitives(PrimitiveType.LineList, 0, mNumGridPrimitives);

                pass.End();
            }
            effect.End();
        }

        
        /// <summary>
        /// Initializes the axis and axis effect. 
        /// </summary>
        public void Initialize()
        {
            effect = new BasicEffect(device, null);
            // A zero translation is the identity, so both buffers are drawn in the coordinates
            // they were built with.
            effect.World = Matrix.CreateTranslation(0, 0, 0);
            // With lighting off and vertex color on, each line takes exactly the color stored in
            // its vertices.
            effect.LightingEnabled = false;
            effect.VertexColorEnabled = true;
            vertexDeclaration = new VertexDeclaration(device, VertexPositionColor.VertexElements);

            CreateAxis();
            // 128 by 128 cells of 20 units give a 2560 by 2560 grid centered on the origin, with
            // 258 lines and 516 vertices.
            CreateGrid(128, 128, 20.0f);
        }


        /// <summary>
        /// Lays out numRows + 1 lines parallel to X and numCols + 1 lines parallel to Z in the y =
        /// 0 plane, starting at the corner (0, 0, 0). It then shifts every vertex so the grid's
        /// center sits at the origin.
        /// </summary>
        public void CreateGrid(int numRows, int numCols, float unitSize)
        {
            // Verts
            int numVerts = (numRows + numCols + 2) * 2;

            // Width - length
            float width = numCols * unitSize;
            float length = numRows * unitSize;

            // Negative half extents. Adding them moves the corner-based grid to a centered one;
            // for example, a width of 2560 gives an X offset of -1280.
            Vector3 origin = new Vector3(-width/2.0f, 0.0f, -length/2.0f);

            // Primitives
            mNumGridPrimitives = numRows + numCols + 2;

            VertexPositionColor[] verts = new VertexPositionColor[numVerts];

            // Counts vertices written, advancing by two per line, and ends equal to numVerts.
            int prim = 0;			// Prim index

            // Prepare the grid along the x-axis (rows)
            for (float i = 0.0f; i < numRows; i++)
            {
                // Start
                Vector3 v = new Vector3();
                v.X = 0;
                v.Z = i * unitSize;
                v.Y = 0;

                verts[prim++] = new VertexPositionColor(v, Color.White);

                // End
                v.X = width;
                v.Z = i * unitSize;
                v.Y = 0;

                verts[prim++] = new VertexPositionColor(v, Color.White);
            }

            // One final vert to complete the grid (rows)
            verts[prim++] = new VertexPositionColor(new Vector3(0.0f, 0.0f, numRows * unitSize), Color.White);
            verts[prim++] = new VertexPositionColor(new Vector3(width, 0.0f, numRows * unitSize), Color.White);


            // Prepare the grid along the z-axis.  (Columns)
            for (float i = 0.0f; i < numCols; i++)
            {
                // Start
                Vector3 v = new Vector3();
                // Column lines run from z = length down to z = 0 at x = i * unitSize.
                v.X = i * unitSize;
                v.Z = length;
                v.Y = 0;

                verts[prim++] = new VertexPositionColor(v, Color.White);

                // End
                v.X = i * unitSize;
                v.Z = 0;
                v.Y = 0;

                verts[prim++] = new VertexPositionColor(v, Color.White);
            }

            // One final vert to complete the grid (cols)
            verts[prim++] = new VertexPositionColor(new Vector3(numCols * unitSize, 0.0f, 0.0f), Color.White);
            verts[prim++] = new VertexPositionColor(new Vector3(numCols * unitSize, 0.0f, length), Color.White);

            // Offset them so the origin is at the centre.
            for (int i = 0; i < numVerts; i++)
            {
                // The same translation is built on every pass; the result equals adding origin to
                // each position.
                Matrix translationMatrix = Matrix.CreateTranslation(origin);
                Vector3 pos = verts[i].Position;

                verts[i].Position = Vector3.Transform(pos, translationMatrix);
            }

            // Make the gird VB and fill it in.
            gridVB = new VertexBuffer(device, numVerts * VertexPositionColor.SizeInBytes, BufferUsage.WriteOnly);
            gridVB.SetData<VertexPositionColor>(verts);  
        }
        
        /// <summary>
        /// Vertices 0 to 5 are the three axes, spanning -axisLength to axisLength in red, green and
        /// blue. Vertices 6 to 21 form 8 short segments within a fraction of a unit of each
        /// positive end, in that axis's color. The array length, axisVertexCount, and the 11 lines
        /// drawn by DrawAxis all depend on this exact layout.
        /// </summary>
        private void CreateAxis()
        {
            VertexPositionColor[] verts = new VertexPositionColor[axisVertexCount];

            // x
            verts[0] = new VertexPositionColor(new Vector3(-axisLength, 0, 0), Color.Red);
            verts[1] = new VertexPositionColor(new Vector3(axisLength, 0, 0), Color.Red);

            // y
            verts[2] = new VertexPositionColor(new Vector3(0, -axisLength, 0), Color.Green);
            verts[3] = new VertexPositionColor(new Vector3(0, axisLength, 0), Color.Green);

            // z
            verts[4] = new VertexPositionColor(new Vector3(0, 0, -axisLength), Color.Blue);
            verts[5] = new VertexPositionColor(new Vector3(0, 0, axisLength), Color.Blue);

            // x-axis 
            verts[6] = new VertexPositionColor(new Vector3(axisLength - 0.1f, 0.05f, 0), Color.Red);
            verts[7] = new VertexPositionColor(new Vector3(axisLength - 0.05f, 0.2f, 0), Color.Red);
            verts[8] = new VertexPositionColor(new Vector3(axisLength - 0.05f, 0.05f, 0), Color.Red);
            verts[9] = new VertexPositionColor(new Vector3(axisLength - 0.1f, 0.2f, 0), Color.Red);

            // y-axis 
            verts[10] = new VertexPositionColor(new Vector3(0.075f, axisLength - 0.125f, 0), Color.Green);
            verts[11] = new VertexPositionColor(new Vector3(0.075f, axisLength - 0.2f, 0), Color.Green);
            verts[12] = new VertexPositionColor(new Vector3(0.075f, axisLength - 0.125f, 0), Color.Green);
            verts[13] = new VertexPositionColor(new Vector3(0.1f, axisLength - 0.05f, 0), Color.Green);
            verts[14] = new VertexPositionColor(new Vector3(0.075f, axisLength - 0.125f, 0), Color.Green);
            verts[15] = new VertexPositionColor(new Vector3(0.05f, axisLength - 0.05f, 0), Color.Green);

            // z-axis 
            verts[16] = new VertexPositionColor(new Vector3(0, 0.05f, axisLength - 0.1f), Color.Blue);
            verts[17] = new VertexPositionColor(new Vector3(0, 0.05f, axisLength - 0.05f), Color.Blue);
            verts[18] = new VertexPositionColor(new Vector3(0, 0.05f, axisLength - 0.1f), Color.Blue);
            verts[19] = new VertexPositionColor(new Vector3(0, 0.2f, axisLength - 0.05f), Color.Blue);
            verts[20] = new VertexPositionColor(new Vector3(0, 0.2f, axisLength - 0.1f), Color.Blue);
            verts[21] = new VertexPositionColor(new Vector3(0, 0.2f, axisLength - 0.05f), Color.Blue);

            // Sized from axisVertexCount, so it must match the number of vertices filled above.
            vertexBuffer = new VertexBuffer(device, axisVertexCount * VertexPositionColor.SizeInBytes, BufferUsage.WriteOnly);
            vertexBuffer.SetData<VertexPositionColor>(verts);          
        }

        /// <summary>
        /// Releases resources used by the coordinate system.
        /// </summary>
        public void UnloadContent()
        {
            // Release the resources held onto by this component.
            if (null != vertexBuffer)
            {
                // Nulling after Dispose makes a second UnloadContent call skip the already
                // released resources.
                vertexBuffer.Dispose();
                vertexBuffer = null;
            }
            if (null != gridVB)
            {
                gridVB.Dispose();
                gridVB = null;
            }
            if (null != vertexDeclaration)
            {
                vertexDeclaration.Dispose();
                vertexDeclaration = null;
            }
            if (null != effect)
            {
                effect.Dispose();
                effect = null;
            }
        }

    }
}
