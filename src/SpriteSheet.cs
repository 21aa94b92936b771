/*
 * Describes a grid-shaped animation sheet. The constructor derives the frame count and the pixel
 * size of each frame from the texture and the column and row counts. It also keeps a base frame
 * time, which ScaleFrameTime divides to speed the animation up or slow it down, and FrameTime
 * reports that scaled value. Origin falls back to the bottom centre of a frame when none was
 * given.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TaldeRia
{
    class SpriteSheet
    {
        //texture
        private Texture2D texture;
        /// <summary>
        /// Frame time after scaling; it starts equal to frameTime.
        /// </summary>
        private float effectiveFrameTime;
        //frame time
        private float frameTime;
        //if the animation loops
        private bool isLooping;

        private int columnCount;
        private int rowCount;
        private int frameCount;
        private int frameWidth;
        private int frameHeight;

        public Texture2D Texture
        {
            get { return texture; }
        }

        public float FrameTime
        {
            get { return effectiveFrameTime; }
        }

        public bool IsLooping
        {
            get { return isLooping; }
        }

        public int ColumnCount
        {
            get { return columnCount; }
        }

        public int RowCount
        {
            get { return rowCount; }
        }

        public int FrameCount
        {
            get { return frameCount; }
        }

        public int FrameWidth
        {
            get { return frameWidth; }
        }

        public int FrameHeight
        {
            get { return frameHeight; }
        }

        private Point origin;

        public Point Origin
        {
            get 
            {
                // Point.Zero is treated as "no origin given", so an explicit (0,0) cannot be
                // chosen. Example: a 64x64 frame falls back to (32, 64).
                if (origin == Point.Zero)
                {
                    return new Point(FrameWidth / 2, FrameHeight);
                }
                return origin;
            }
        }


        public SpriteSheet(Texture2D texture, float frameTime, bool loop, int columnCount, int rowCount, Point origin)
        {
            this.texture = texture;
            this.frameTime = frameTime;
            this.effectiveFrameTime = this.frameTime;
            this.isLooping = loop;

            this.columnCount = columnCount;
            this.rowCount = rowCount;
            this.origin = origin;

            this.frameCount = this.columnCount * this.rowCount;
            // Integer division drops leftover pixels: a 250 px wide texture with 4 columns gives
            // 62 px frames.
            this.frameHeight = this.texture.Height / this.rowCount;
            this.frameWidth = this.texture.Width / this.columnCount;
        }

        internal void ScaleFrameTime(float speedUpFactor)
        {
            // This always divides the unscaled frameTime, so repeated calls replace each other
            // rather than compound. A factor of 2 turns 0.1 into 0.05.
            this.effectiveFrameTime = this.frameTime / speedUpFactor;
        }

    }
}
