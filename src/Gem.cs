/*
 * Holds one collectable placed at a map cell. It picks its kind from the sprites it is given,
 * animates an optional sparkle, and draws itself centred on Position. When collected it starts
 * following the player through IFollower, whose Consumer, Position, Velocity and Accepted members
 * it exposes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TaldeRia
{
    /// <summary>
    /// A collectable of the level: a coin, a gem or a pearl. Once collected it flies to the player.
    /// </summary>
    class Gem : IFollower
    {
        public enum GemType { Coin, Gem, Perl }

        Texture2D texture;
        SpriteSheet sparkleSheet;
        AnimationPlayer sparkle;

        public int PointValue { get; private set; }
        public GemType GemKind { get; private set; }

        public IConsumer Consumer { get; set; }
        public Vector2 InitialPathToTarget { get; set; }
        public event RichedEvent OnRiched;
        public event AcceptedEvent OnAccepted;
        /// <summary>
        /// The centre of the gem.
        /// </summary>
        public Vector2 Position { get; set; }
        public Vector2 Velocity { get; set; }
        public bool Accepted { get; set; }

        /// <summary>
        /// Note the argument order: y comes before x, and they are passed to GetBounds as (x, y).
        /// Position is the centre of that cell.
        /// </summary>
        public Gem(Level level, int y, int x, int price, string spriteName, string sparkleSprite)
        {
            texture = level.Content.Load<Texture2D>(spriteName);
            Position = level.GetBounds(x, y).Center.ToVector2();
            PointValue = price;
            if (sparkleSprite != null)
            {
                // Sparkle frames are 200 px squares.
                Texture2D sparkleTexture = level.Content.Load<Texture2D>(sparkleSprite);
                // Frame counts come from integer division, e.g. an 800x400 sheet gives 4 columns
                // and 2 rows. Each frame shows for 0.1 s and the sheet loops.
                sparkleSheet = new SpriteSheet(sparkleTexture, 0.1f, true, sparkleTexture.Width / 200, sparkleTexture.Height / 200, Point.Zero);
                sparkle.PlayAnimation(sparkleSheet);
                GemKind = GemType.Gem;
            }
            else if (spriteName.Contains("coin"))
                GemKind = GemType.Coin;
            else
                GemKind = GemType.Perl;
        }

        public Rectangle BoundingRectangle
        {
            get
            {
                // Centred on Position; for an odd width the half is rounded down, e.g. 25 px puts
                // the left edge 12 px left of centre.
                return new Rectangle((int)Position.X - texture.Width / 2, (int)Position.Y - texture.Height / 2, texture.Width, texture.Height);
            }
        }

        public void Update(GameTime gameTime)
        {
            if (sparkleSheet != null)
                sparkle.Update(gameTime);
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (sparkleSheet != null)
                sparkle.Draw(spriteBatch, Position + new Vector2(0, sparkleSheet.FrameHeight / 2), SpriteEffects.None);
            // The origin at the texture's centre puts that centre on Position, matching
            // BoundingRectangle.
            spriteBatch.Draw(texture, Position, null, Color.White, 0f, new Vector2(texture.Width / 2, texture.Height / 2), 1f, SpriteEffects.None, 0f);
        }

        /// <summary>
        /// StartFollowing is not declared in Gem, so it is IFollower's default implementation,
        /// which C# reaches only through the interface type; hence the cast.
        /// </summary>
        public void OnCollected(Player collectedBy)
        {
            ((IFollower)this).StartFollowing(collectedBy);
        }
    }
}
