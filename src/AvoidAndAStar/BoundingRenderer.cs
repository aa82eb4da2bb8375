/*
 * Draws debug lines. Render turns a sphere into pairs of line vertices, and DrawLines sends any
 * array of vertex pairs to the device. DrawLines uses one BasicEffect and one vertex declaration
 * shared by every call. Both are made on the first DrawLines call and reused after that.
 * Graph.Draw also draws its links through DrawLines.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AvoidAndAStar
{
    /// <summary>
    /// Draws bounding spheres, and the graph's links, as lines.
    /// </summary>
    static class BoundingRenderer
    {
        const int segments = 24;

        static BasicEffect effect;
        static VertexDeclaration vertexDeclaration;

        /// <summary>
        /// Draws the sphere as three circles of its radius, one around each axis.
        /// </summary>
        public static void Render(BoundingSphere sphere, GraphicsDevice device, Matrix view, Matrix projection, Color color)
        {
            // Each segment adds two vertices to each of the three circles, so 24 segments give 144
            // vertices and 72 lines.
            VertexPositionColor[] vertices = new VertexPositionColor[segments * 6];
            int v = 0;
            for (int i = 0; i < segments; i++)
            {
                // Segment i runs from i/24 to (i+1)/24 of a turn, and the last one ends at 2π,
                // which closes the circle where it began.
                float angle1 = MathHelper.TwoPi * i / segments;
                float angle2 = MathHelper.TwoPi * (i + 1) / segments;
                float cos1 = (float)Math.Cos(angle1) * sphere.Radius;
                float sin1 = (float)Math.Sin(angle1) * sphere.Radius;
                float cos2 = (float)Math.Cos(angle2) * sphere.Radius;
                float sin2 = (float)Math.Sin(angle2) * sphere.Radius;
                // This pair lies in the XY plane, around Z; the next pair lies in XZ, around Y,
                // and the pair after in YZ, around X.
                vertices[v++] = new VertexPositionColor(sphere.Center + new Vector3(cos1, sin1, 0), color);
                vertices[v++] = new VertexPositionColor(sphere.Center + new Vector3(cos2, sin2, 0), color);
                vertices[v++] = new VertexPositionColor(sphere.Center + new Vector3(cos1, 0, sin1), color);
                vertices[v++] = new VertexPositionColor(sphere.Center + new Vector3(cos2, 0, sin2), color);
                vertices[v++] = new VertexPositionColor(sphere.Center + new Vector3(0, cos1, sin1), color);
                vertices[v++] = new VertexPositionColor(sphere.Center + new Vector3(0, cos2, sin2), color);
            }
            DrawLines(device, vertices, view, projection);
        }

        /// <summary>
        /// Draws each pair of vertices as a line in its vertex colour, unlit.
        /// </summary>
        public static void DrawLines(GraphicsDevice device, VertexPositionColor[] vertices, Matrix view, Matrix projection)
        {
            // Made with the device given on the first call and kept for every later call.
            if (effect == null)
            {
                effect = new BasicEffect(device, null);
                effect.LightingEnabled = false;
                effect.VertexColorEnabled = true;
                vertexDeclaration = new VertexDeclaration(device, VertexPositionColor.VertexElements);
            }
            // The device holds one current declaration, so it is set again before every draw.
            device.VertexDeclaration = vertexDeclaration;
            effect.World = Matrix.Identity;
            effect.View = view;
            effect.Projection = projection;

            effect.Begin();
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Begin();
                // LineList reads the vertices in pairs; an odd last vertex is left out, so 145
                // vertices still give 72 lines.
                device.DrawUserPrimitives(PrimitiveType.LineList, vertices, 0, vertices.Length / 2);
                pass.End();
            }
            effect.End();
        }
    }
}
