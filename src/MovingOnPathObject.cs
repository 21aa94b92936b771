using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TaldeRia
{
    /// <summary>
    /// A view or an animation that goes back and forth between two points, facing where it goes.
    /// </summary>
    class MovingOnPathObject : AnyObject
    {
        Vector2 speed;
        Vector2 start;
        Vector2 end;

        public MovingOnPathObject(AnyView view, Vector2 speed, Vector2 start, Vector2 end) : base(start, view)
        {
            Init(speed, start, end);
        }

        public MovingOnPathObject(SpriteSheet spriteSheet, Vector2 speed, Vector2 start, Vector2 end) : base(start, spriteSheet)
        {
            Init(speed, start, end);
        }

        void Init(Vector2 speed, Vector2 start, Vector2 end)
        {
            this.speed = speed;
            this.start = start;
            this.end = end;
        }

        public override void Update(GameTime gameTime)
        {
            Vector2 step = speed * (float)gameTime.ElapsedGameTime.TotalSeconds;
            Position += step;
            // Past the end it heads for: stop there and head back to the other end.
            if (Vector2.Dot(end - Position, step) < 0)
            {
                Position = end;
                speed = -speed;
                end = start;
                start = Position;
            }
            flip = speed.X < 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
            base.Update(gameTime);
        }
    }
}
