/*
 * Enemy cannon that rides a moving platform with another enemy as its cannoneer. Each update it
 * moves with the platform, updates the cannoneer, copies its state and puts it at the cannon's
 * position; only while that state is Running does it count down its 5-second reload, fire and turn
 * toward the player. Firing restarts a non-looping animation, and the ball leaves at frame 10;
 * hits go to the cannoneer.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace TaldeRia
{
    /// <summary>
    /// Creates cannon which fires shots from time to time.
    /// </summary>
    class Cannon : Enemy
    {
        const double pauseBetweenShots = 5; //sec

        Texture2D ballTexture;
        SpriteSheet fireAnimation;

        bool isFiringNow = false;

        SoundEffect bumSound;

        double timeTillNextShot = pauseBetweenShots;

        Enemy cannoneer;

        public Cannon(Enemy cannoneer, string spriteSet, float frameTime, int columnCount, int rowCount, Point origin) : base(cannoneer)
        {
            LoadContent(spriteSet, frameTime, columnCount, rowCount, origin);
            this.cannoneer = cannoneer;
        }

        private void LoadContent(string spriteSet, float frameTime, int columnCount, int rowCount, Point origin)
        {
            spriteSet = "Sprites/" + spriteSet + "/";
            ballTexture = Level.Content.Load<Texture2D>(spriteSet + "ball");
            fireAnimation = new SpriteSheet(Level.Content.Load<Texture2D>(spriteSet + "fire"), frameTime, false, columnCount, rowCount, origin);
            bumSound = Level.Content.Load<SoundEffect>("Sounds/cannonboom");

            // The fire animation does not loop, so this first run plays once and stops on its last
            // frame; isFiringNow is still false, so passing frame 10 launches nothing.
            sprite.PlayAnimation(fireAnimation); // initial spriteSheet will be the last frame, that is 0 sec
        }

        /// <summary>
        /// Cannon is moving with a platform 
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            //move cannon and cannoner
            sprite.Update(gameTime);

            var ElapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Platform speed is sampled 12 units below the cannon's position and scaled by elapsed
            // time; e.g. 60 units per second over 0.5 s moves it 30 units along X.
            float amount = Level.GetPlatformSpeed(new Vector2(Position.X, Position.Y + 12)) * ElapsedTime;
            Vector2 addition = new Vector2(amount, 0);
            Position = Position + addition;

            Position = new Vector2((float)Math.Round(Position.X), (float)Math.Round(Position.Y));

            //update cannoner
            cannoneer.Update(gameTime);
            // The cannon takes its state from the cannoneer, so once the cannoneer stops Running
            // the cannon stops shooting and turning.
            state = cannoneer.State;
            cannoneer.Position = this.Position;

            if (State == EnemyState.Running)
            {
                if (timeTillNextShot > 0)
                {
                    timeTillNextShot -= gameTime.ElapsedGameTime.TotalSeconds;
                    if (timeTillNextShot < 0)
                        timeTillNextShot = 0;
                }

                // Shoot player
                this.Shoot();

                // Turn
                this.Turn();
            }
        }

        /// <summary>
        /// Turn cannon toward player.
        /// </summary>
        private void Turn()
        {
            if (Level.Player.BoundingRectangle.Center.X < BoundingRectangle.Center.X)
                direction = FaceDirection.Left;
            else
                direction = FaceDirection.Right;

        }

        /// <summary>
        /// Player is close enought to the cannon.
        /// </summary>
        /// <returns></returns>
        private bool IsPlayerClose()
        {
            // Close means under 500 units apart horizontally and under 200 vertically between
            // bounding-box centres, both scaled; at scale 1, 499 units away is close and 500 is
            // not.
            if (Math.Abs(Level.Player.BoundingRectangle.Center.X - BoundingRectangle.Center.X) >= 500 * Global.CurrentCharacterScale)
                return false;
            if (Math.Abs(Level.Player.BoundingRectangle.Center.Y - BoundingRectangle.Center.Y) >= 200 * Global.CurrentCharacterScale)
                return false;
            return true;
        }

        /// <summary>
        /// Create a shot.
        /// </summary>
        private void Shoot()
        {
            // The ball leaves while the animation shows frame 10; DoShotBall clears isFiringNow,
            // so the frame staying on 10 for several updates still gives one shot.
            if (sprite.FrameIndex == 10 && isFiringNow)
            {
                DoShotBall();
            }

            if (timeTillNextShot > 0 || !IsPlayerClose())
                return;

            // Reset is needed because PlayAnimation returns early when the same sheet is already
            // set, so without it the finished animation would not replay.
            sprite.Reset();
            sprite.PlayAnimation(fireAnimation);

            this.isFiringNow = true;
            this.timeTillNextShot = Cannon.pauseBetweenShots;
        }

        private void DoShotBall()
        {
            var position = Position;
            // The ball starts FrameHeight - 30 units up and FrameWidth/2 - 25 units ahead in the
            // facing direction, both scaled; e.g. a 200-wide frame at scale 1 gives 75 units
            // ahead.
            position.Y -= (fireAnimation.FrameHeight - 30) * Global.CurrentCharacterScale;

            position.X += ((fireAnimation.FrameWidth / 2) - 25) * (int)direction * Global.CurrentCharacterScale;

            bumSound.Play();
            Level.AddEnemyShot(new Shot(Level, ballTexture, position, direction, 1200, 5, this));
            this.isFiringNow = false;
        }

        /// <summary>
        /// Draw cannon and cannoner
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            int temp = 1;
            SpriteEffects flip = (direction == FaceDirection.Right) ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
            // With temp at 1 the flip is always inverted, so facing Left draws flipped and facing
            // Right draws unflipped.
            if (temp != 0)
            {
                if (flip == SpriteEffects.None)
                    flip = SpriteEffects.FlipHorizontally;
                else
                    flip = SpriteEffects.None;
            }

            sprite.Draw(spriteBatch, Position, flip);

            cannoneer.Draw(gameTime, spriteBatch);
        }

        internal override int OnPunched(float damage)
        {
            if (this.State != EnemyState.Running)
                return 0;

            return cannoneer.OnPunched(damage);
        }
    }
}
