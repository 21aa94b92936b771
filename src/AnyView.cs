using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Linq;

namespace TaldeRia
{
    /// <summary>
    /// AnyView - a wraper for a texture. 
    /// I guess speaks for itself. This is just a 2D image (who knows, may become sometihing more over time).
    /// </summary>
    class AnyView
    {
        Texture2D texture; //view texture
        public Vector2 origin; //where to start drawing the texture for position; (like in animation view; but for a view why not;)

        /// <summary>
        /// common for constructors
        /// </summary>
        /// <param name="texture"></param>
        /// <param name="origin"></param>
        private void Init(Texture2D texture, Vector2? origin)
        {
            this.texture = texture;
            // Without an origin, the texture is anchored at its bottom centre, e.g. 64x32 gives
            // (32, 32).
            if (origin != null)
                this.origin = origin.Value;
            else
                this.origin = new Vector2(texture.Width / 2, texture.Height);

        }

        /// <summary>
        /// set texture and optional origin from a texture
        /// </summary>
        /// <param name="texture"></param>
        public AnyView(Texture2D texture, Vector2? origin = null)//base class for drawable object
        {
            Init(texture, origin);
        }

        /// <summary>
        /// the texture of this view
        /// </summary>
        public Texture2D Texture { get { return texture; } }
        public int Width { get { return Texture.Width; } }
        public int Height { get { return Texture.Height; } }
        /// <summary>
        /// which area of the texture to show. null==whole texture
        /// </summary>
        protected virtual Rectangle? Source { get { return null ; } }

        /// <summary>
        /// draws the texture at the position
        /// </summary>
        /// <param name="spriteBatch">where to draw</param>
        /// <param name="position">position for drawing</param>
        public void Draw(SpriteBatch spriteBatch, Vector2 position, SpriteEffects spriteEffects)
        {
            // Drawn at scale 1, unlike animations, which use Global.CurrentCharacterScale.
            spriteBatch.Draw(Texture, position, Source, Color.White, 0f, origin,                                                            1, spriteEffects, 0);
        }
    }
}
