/*
 * Collects coloured vertices between Begin and End and draws them in one call. The BasicEffect's
 * projection maps screen pixels with the origin at top left and y pointing down.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TaldeRia
{
    /// <summary>
    /// Draws lines and triangles in screen pixels with vertex colours: Begin, AddVertex for each
    /// point, then End draws them.
    /// </summary>
    class PrimitiveBatch
    {
        GraphicsDevice device;
        BasicEffect effect;
        List<VertexPositionColor> vertices = new List<VertexPositionColor>();
        PrimitiveType primitiveType;

        public PrimitiveBatch(GraphicsDevice device)
        {
            this.device = device;
            effect = new BasicEffect(device);
            effect.VertexColorEnabled = true;
        }

        public void Begin(PrimitiveType primitiveType)
        {
            this.primitiveType = primitiveType;
            // Only Begin clears the list, so calling End twice draws the same vertices twice.
            vertices.Clear();
        }

        public void AddVertex(Vector2 position, Color color)
        {
            vertices.Add(new VertexPositionColor(new Vector3(position, 0), color));
        }

        public void End()
        {
            int count;
            switch (primitiveType)
            {
                case PrimitiveType.LineList: count = vertices.Count / 2; break;
                case PrimitiveType.LineStrip: count = vertices.Count - 1; break;
                case PrimitiveType.TriangleList: count = vertices.Count / 3; break;
                // The count follows the primitive type, and leftover vertices are ignored, e.g. 5
                // vertices as a LineList make 2 lines. The default branch counts a triangle strip.
                default: count = vertices.Count - 2; break;
            }
            // Too few vertices for one primitive draws nothing.
            if (count <= 0)
                return;
            // Rebuilt on every End from the current viewport, so a resize is picked up: (0, 0) is
            // the top-left corner and (Width, Height) the bottom-right.
            effect.Projection = Matrix.CreateOrthographicOffCenter(0, device.Viewport.Width, device.Viewport.Height, 0, 0, 1);
            effect.CurrentTechnique.Passes[0].Apply();
            device.DrawUserPrimitives(primitiveType, vertices.ToArray(), 0, count);
        }
    }
}
