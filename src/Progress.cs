using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TaldeRia
{    // A class for presenting a character's health
    class Progress
    {
        static Texture2D texture;

        float left;

        const int ColumnCount = 10;
        const int RowCount = 1;
        static int FrameWidth;
        static int FrameHeight;


        public static void LoadCommon(ContentManager commonContentManager)
        {
            // Load the health texture
            texture = commonContentManager.Load<Texture2D>("Objects/Common/heart");

            // Frame size is derived from the whole sheet, so LoadCommon must run before any Draw.
            FrameWidth = texture.Width / ColumnCount;
            FrameHeight = texture.Height / RowCount;
        }

        public Progress()
        {
            left = 1.0f;
        }


        public void Draw(SpriteBatch spriteBatch, Vector2 centerPosition)
        {
            // left in (0, 1] picks one of ten frames: 1.0 gives index 9, 0.35 gives ceil(3.5)-1 =
            // 3. A value of 0 or less shows the first frame too.
            int index = System.Math.Max(0, (int)(System.Math.Ceiling(left*10f))-1);
            // The row is index / 10, which always comes out as 0 with a single row of ten frames.
            Rectangle srcRect = new Rectangle(index % ColumnCount * FrameWidth, (int)(System.Math.Floor((double)(index / 10f))) * FrameHeight, FrameWidth, FrameHeight);
            spriteBatch.Draw(texture, centerPosition, srcRect, Color.White);
        }

        /// <summary>
        /// Stores the fraction without clamping; Draw expects it in [0, 1].
        /// </summary>
        public void Set(float left)
        {
            this.left = left;
        }
    }
}
