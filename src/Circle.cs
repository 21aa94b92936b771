using Microsoft.Xna.Framework;
using System.Linq;

namespace TaldeRia
{
    /// <summary>
    /// Keep informatio about round area: fighter's punch.
    /// </summary>
    struct Circle
    {
        public Vector2 Center;
        public float Radius;

        public Circle(Vector2 position, float radius)
        {
            this.Center = position;
            this.Radius = radius;
        }

        /// <summary>
        /// Does this circle intersect with a square?
        /// </summary>
        /// <param name="rectangle"></param>
        /// <returns></returns>
        public bool Intersects(Rectangle rectangle)
        {
            Vector2 clampedCircleCenter = new Vector2(
                MathHelper.Clamp(Center.X, rectangle.Left, rectangle.Right),
                MathHelper.Clamp(Center.Y, rectangle.Top, rectangle.Bottom));

            // Find the vector between where the circle is and where it's closest from the setRectangle
            Vector2 between = Center - clampedCircleCenter;
            float squaredLength = between.LengthSquared();

            // A centre lying inside or on the rectangle gives zero distance and so counts as a
            // hit.
            return squaredLength < Radius * Radius;
        }
    }
}
