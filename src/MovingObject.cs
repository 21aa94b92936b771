/*
 * Moves an object in a straight line at a fixed velocity given per second, then runs the base
 * update.
 */
using Microsoft.Xna.Framework;

namespace TaldeRia
{
    /// <summary>
    /// A view that moves at a constant velocity.
    /// </summary>
    class MovingObject : AnyObject
    {
        Vector2 velocity;

        public MovingObject(Vector2 position, AnyView view, Vector2 velocity) : base(position, view)
        {
            this.velocity = velocity;
        }

        public override void Update(GameTime gameTime)
        {
            // Scaled by elapsed seconds; for example, velocity (0,-25) over 0.5 s moves the
            // position by (0,-12.5).
            Position += velocity * (float)gameTime.ElapsedGameTime.TotalSeconds;
            base.Update(gameTime);
        }
    }
}
