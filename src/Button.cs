using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace TaldeRia
{
    class Button : AnyObject
    {
        /// <summary>
        /// is it pressed down right now?
        /// </summary>
        public bool IsDown { get; set; }

        /// <summary>
        /// This should load a button with a texture
        /// </summary>
        /// <param name="position"></param>
        /// <param name="textureName"></param>
        public Button(ContentManager contentManager, Vector2 position, string textureName) : base(position, new AnyView(contentManager.Load<Texture2D>("ui/" + textureName), Vector2.Zero))
        {
            IsDown = false;
        }

        /// <summary>
        /// This should load a button with a view
        /// </summary>
        /// <param name="position"></param>
        /// <param name="view"></param>
        public Button(Vector2 position, AnyView view) : base(position, view)
        {
            IsDown = false;
        }
    }
}
