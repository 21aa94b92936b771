using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Diagnostics.Contracts;
using System.Linq;

namespace TaldeRia
{
    /// <summary>
    /// AnimationPlayer is an animation component used by objects.
    /// Only one animation is played at a time. When one animation is played, the current one is replaced.
    /// </summary>
    struct AnimationPlayer
    {
        /// <summary>
        /// Current animation. spriteSheet represents the animation  (to set: see PlayAnimation).
        /// </summary>
        SpriteSheet _spriteSheet; //what current animation
        public SpriteSheet spriteSheet { readonly get { return _spriteSheet; } private set { _spriteSheet = value; } }

        /// <summary>
        /// Current frame in the spriteSheet that is shown
        /// </summary>
        int frameIndex;

        /// <summary>
        /// holds a timer for the frame animation playing of the spriteSheet;
        /// </summary>
        float time;

        /// <summary>
        /// For how many seconds should the last animation stay?
        /// timeToHoldLastFrame is redused by the game in the update loop;
        /// </summary>
        double timeToHoldLastFrame;

        /// <summary>
        /// Current frame in the spriteSheet that is shown
        /// </summary>
        public int FrameIndex { get { return frameIndex; } }

        /// <summary>
        /// Begins (or continues) playback of an animation.
        /// </summary>
        public void PlayAnimation(SpriteSheet spriteSheet, double secondsToShowLast = 0)
        {
            // If this animation is already running, do not restart it.
            if (spriteSheet == this.spriteSheet)
                return;

            // Start the new animation.
            this.spriteSheet = spriteSheet;
            frameIndex = 0; // first frame
            time = 0.0f;     //time between frames
            timeToHoldLastFrame = secondsToShowLast;
        }

        /// <summary>
        /// To reset the current animation (without switching animation)
        /// </summary>
        public void Reset()
        {
            frameIndex = 0;
            time = 0.0f;
        }

        /// <summary>
        /// Change animation sheet if the same animation is playing. 
        /// should be needed from time to time, i.e. animation has 8 frames; display frame 6 from the sheet; now splay from the same frame on a "to do things faster" sheet
        /// </summary>
        /// <param name="new_sprite_sheet"></param>
        public void SwitchAnimation(SpriteSheet new_sprite_sheet)
        {
            if (spriteSheet == null)
            {
                PlayAnimation(new_sprite_sheet, 0);
                return;
            }
            if (spriteSheet == new_sprite_sheet)
                return;

            // Keeps the same relative progress across sheets: frame 6 of 8 moved to a 4-frame
            // sheet gives round(6*4/8) = 3. Rounding up past the last frame keeps the last.
            int newFrameIDx = Math.Min((int)Math.Round((float)FrameIndex*new_sprite_sheet.FrameCount/spriteSheet.FrameCount), new_sprite_sheet.FrameCount - 1);

            spriteSheet = new_sprite_sheet;
            frameIndex = newFrameIDx;
            // The hold time of the previous sheet is dropped, so a switched non-looping sheet is
            // finished as soon as it reaches its last frame.
            timeToHoldLastFrame = 0;
        }

        /// <summary>
        /// Advances the time position and draws the current frame of the spriteSheet if available.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            // Process passing time.
            time += (float)gameTime.ElapsedGameTime.TotalSeconds;
            // A loop rather than an if, so a long frame gap advances several frames and keeps the
            // leftover time.
            while (time > spriteSheet.FrameTime)
            {
                time -= spriteSheet.FrameTime;

                // Advance the frame index; looping or clamping as appropriate.
                if (spriteSheet.IsLooping)
                {
                    frameIndex = (frameIndex + 1) % (spriteSheet.FrameCount);
                }
                else
                {
                    // Advancing the frame index will result will go beyond the last frame. 
                    // we need to get stuck at the last frame.
                    frameIndex = Math.Min(frameIndex + 1, spriteSheet.FrameCount - 1);
                }
            }

            // The hold countdown only starts once the last frame is reached; IsFinished waits for
            // it to reach zero.
            if (frameIndex >= spriteSheet.FrameCount - 1 &&
                timeToHoldLastFrame > 0)
                timeToHoldLastFrame -= gameTime.ElapsedGameTime.TotalSeconds;
        }

        /// <summary>
        /// Draws the current frame of the spriteSheet if available.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Vector2 position, SpriteEffects spriteEffects)
        {
            if (spriteSheet == null)
                throw new NotSupportedException("No animation is currently playing.");

            // Draw the current frame of the spriteSheet .
            Rectangle source = new Rectangle(
                (frameIndex % spriteSheet.ColumnCount) * spriteSheet.FrameWidth,
                ((int)(Math.Floor((double)frameIndex / spriteSheet.ColumnCount))) * spriteSheet.FrameHeight,
                spriteSheet.FrameWidth,
                spriteSheet.FrameHeight);
            Vector2 origin;
            if (spriteEffects == SpriteEffects.None)
                origin = new Vector2(spriteSheet.Origin.X, spriteSheet.Origin.Y);
            else
                origin = new Vector2(spriteSheet.FrameWidth - spriteSheet.Origin.X - 1, spriteSheet.Origin.Y);

            spriteBatch.Draw(spriteSheet.Texture, position, source, Color.White, 0.0f, origin, Global.CurrentCharacterScale, spriteEffects, 0f);
        }

        public bool IsFinished
        {
            get
            {
                // With no sheet playing, the animation counts as finished.
                return spriteSheet == null || (frameIndex >= spriteSheet.FrameCount - 1 && timeToHoldLastFrame <= 0);
            }
        }
    }
}
