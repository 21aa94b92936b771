/*
 * A platform that slides horizontally along a row of path tiles, pausing at each end before
 * reversing. It can also draw a background image, either pinned at its start point or following
 * the platform. Each Update finds the tile half a length ahead of the platform's position in its
 * travel direction. While that tile is a path tile, the platform moves at MoveSpeed and snaps its
 * position to whole pixels. Otherwise it starts a wait and turns around when the wait ends.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TaldeRia
{


    class WoodenPlatform : Platform
    {
        private Texture2D bg_texture;
        private Vector2 bg_origin;
        private Vector2 start_position;
        private bool bg_non_movable;

        protected Vector2 Start_position
        {
            // The getter rewrites Y from the bottom of row tileY on every read, so only X survives
            // from what was stored.
            get {
                start_position.Y = level.GetBounds(0, tileY).Bottom;
                return start_position;
            }
            // value.Y is ignored; Y always comes from row tileY.
            set {
                start_position.X = value.X;
                start_position.Y = level.GetBounds(0, tileY).Bottom;

            }
        }

        /// <param name="x">left most position</param>
        public WoodenPlatform(Level level, int x, int y, int length, Texture2D texture, Texture2D bg_texture, Vector2 bg_origin, bool bg_non_movable)
            : base(texture, length)
        {
            this.level = level;
            Rectangle bounds = level.GetBounds(x, y);
            // The platform starts 200 pixels right of the tile's left edge and stands on the
            // tile's bottom edge.
            int px = bounds.Left+200;
            int py = bounds.Bottom;
            Vector2 position = new Vector2(px, py);
            // tileY must be set before the Start_position setter runs, because the setter reads
            // it.
            this.tileY = y;
            this.Position = Start_position = position;
            this.bg_texture = bg_texture;
            this.bg_origin = bg_origin;
            this.bg_non_movable = bg_non_movable;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (bg_texture != null)
            {
                Vector2 modPosition = Position;
                modPosition.X = modPosition.X - Texture.Width / 2;
                modPosition.Y = modPosition.Y - Texture.Height;
                SpriteEffects spriteEffect = SpriteEffects.None;
                // A non-movable background stays at the start X while the platform travels.
                Vector2 drawPosition = bg_non_movable ? this.Start_position : this.Position;
                spriteBatch.Draw(bg_texture, drawPosition, null, Color.White, 0.0f, bg_origin, 1.0f, spriteEffect, 0);
            }
            base.Draw(spriteBatch);
        }


        public override void Update(GameTime gameTime)
        {
            // Calculate tile position and direction based on the platform's center pos
            float deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;


            // Integer length / 2 times the direction sign selects the leading side. Example:
            // Position.X 300 with length 100 gives floor(350/25) = 14 facing Right, and
            // floor(250/25) = 10 facing Left.
            int tileX = (int)Math.Floor((Position.X + this.length / 2 * (int)this.direction) / Tile.Width);
            // This local hides the tileY field. It counts rows up from the viewport bottom: Top
            // 600 with a viewport height of 700 gives floor(100/25) = 4.
            int tileY = (int)Math.Floor((Global.ViewportHeight-(float)this.BoundingRectangle.Top) / Tile.Height);
            // Flips the count into a level row index: with level.Height 20 the row is 20 - 4 = 16.
            tileY = (level.Height - 1)+1  - tileY;

            if (waitTime > 0)
            {
                // Wait for some time.
                waitTime = Math.Max(0.0f, waitTime - (float)gameTime.ElapsedGameTime.TotalSeconds);

                // The turn happens only when the wait reaches zero, so the platform reverses
                // exactly once per pause.
                if (waitTime <= 0.0f)
                {
                    // Then turn around
                    direction = (FaceDirection)(-(int)direction);
                }
            }
            else
            {
                // Leaving the path starts a pause, and returning here means the platform does not
                // move this frame.
                if (level.GetCollision(tileX, tileY) != TileCollision.PlatformPath)
                {
                    waitTime = MaxWaitTime;
                    return;
                }

                // Calculate velocity/offset 
                Vector2 velocity = new Vector2((int)direction * MoveSpeed * deltaTime, 0);
                Position = Position + velocity;

                // This keeps the platform on whole pixels. A frame step under half a pixel rounds
                // back to the same X, so MoveSpeed times delta must reach 0.5 for the platform to
                // advance.
                Position = new Vector2((float)(Math.Round(Position.X)), (float)(Math.Round(Position.Y)));

            }
        }



    }
}
