/*
 * Models a projectile fired by either a player or an enemy. It starts moving horizontally in its
 * facing direction. Each Update adds downward gravity and horizontal friction, then moves it by
 * velocity times elapsed seconds. OnHit clears Active, and Draw renders the texture at the global
 * character scale, flipped when facing right.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TaldeRia
{
    class Shot
    {
        protected Vector2 velocity;

        internal bool Active { get; private set; }
        public Vector2 position { get; protected set; }
        public Vector2 Velocity
        {
            get { return velocity; }
            protected set { velocity = value; }
        }

        public int Mass { get; protected set; }
        public float Damage { get; internal set; } = 1000f;

        protected Texture2D texture;
        protected FaceDirection direction;
        protected Level level;
        private Player player;
        private Enemy enemy;

        private void Init(Level level, Texture2D texture, Vector2 position, FaceDirection direction, float xspeed, int mass)
        {
            this.level = level;
            this.texture = texture;
            this.position = position;
            this.direction = direction;
            // The direction sign sets horizontal travel: Left with xspeed 300 gives -300. Vertical
            // speed starts at zero, and gravity builds it up in Update.
            velocity = new Vector2((int)direction * xspeed, 0);
            Mass = mass;
            Active = true;
        }

        public Shot(Level level, Texture2D texture, Vector2 position, FaceDirection direction, float xspeed, int mass, Player owner)
        {
            Init(level, texture, position, direction, xspeed, mass);
            this.player = owner;
        }

        public Shot(Level level, Texture2D texture, Vector2 position, FaceDirection direction, float xspeed, int mass, Enemy owner)
        {
            Init(level, texture, position, direction, xspeed, mass);
            this.enemy = owner;
        }

        /// <summary>
        /// Top-left is the position and size is the texture scaled by the character scale, which
        /// matches how Draw renders it.
        /// </summary>
        public Rectangle ObjectRectangle
        {
            get
            {
                return new Rectangle(
                    (int)position.X,
                    (int)position.Y,
                    (int)(texture.Width * Global.CurrentCharacterScale),
                    (int)(texture.Height * Global.CurrentCharacterScale));
            }
        }

        public void Update(GameTime gameTime)
        {
            float delta = (float)gameTime.ElapsedGameTime.TotalSeconds;
            //apply gravity
            velocity.Y += 50f * delta;

            //Apply friction
            if (Velocity.X != 0.0f)
            {
                // Friction always pulls against the facing direction at 180 per second squared.
                // For example, Right with X 300 and delta 0.5 drops to 210.
                velocity.X -= 180f * delta * (int)direction;

                // Once friction overshoots past zero, X is held at 0 so the shot stops instead of
                // reversing. Only gravity acts after that.
                if ((direction == FaceDirection.Left && Velocity.X > 0) ||
                    (direction == FaceDirection.Right && Velocity.X < 0))
                    velocity.X = 0;
         
            }

            Vector2 movement = new Vector2(
                Velocity.X * delta,
                Velocity.Y * delta);

            position += movement;
        }

        public void OnHit()
        {
            Active = false;
        }

        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Facing Right sets the horizontal flip. Facing Left draws the texture unflipped.
            SpriteEffects flip = (int)direction > 0 ? SpriteEffects.FlipHorizontally : 0;

            spriteBatch.Draw(texture, position, null, Color.White, 0.0f, new Vector2(), Global.CurrentCharacterScale, flip, 0.0f);
        }
    }
}
