using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace TaldeRia
{
    /// <summary>
    /// A rectangle of the menu background, in background pixels, and what a press on it does.
    /// </summary>
    class MenuItem
    {
        public Rectangle Area { get; private set; }
        public Action Action { get; private set; }

        public MenuItem(Action action, Point topLeft, Point bottomRight)
        {
            Action = action;
            Area = new Rectangle(topLeft.X, topLeft.Y, bottomRight.X - topLeft.X, bottomRight.Y - topLeft.Y);
        }
    }

    /// <summary>
    /// A background picture with pressable items on it.
    /// </summary>
    class Menu
    {
        protected string backgroundName;
        protected List<MenuItem> items = new List<MenuItem>();
        protected Vector2 pos;
        protected SpriteFont menuFont;
        Texture2D background;
        MouseState previousMouseState;

        public void SetPos(Vector2 pos)
        {
            this.pos = pos;
        }

        public void LoadContent(ContentManager content)
        {
            background = content.Load<Texture2D>(backgroundName);
            menuFont = content.Load<SpriteFont>("Fonts/Dialog");
        }

        /// <summary>
        /// Draws the background inside the caller's Begin/End.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(background, pos, Color.White);
        }

        /// <summary>
        /// A touch press inside an item runs that item's action; one action a press. Where there
        /// is a mouse, a click is a touch too.
        /// </summary>
        public void Update()
        {
            var presses = new List<Vector2>();
            foreach (TouchLocation tl in TouchPanel.GetState())
            {
                if (tl.State == TouchLocationState.Pressed)
                    presses.Add(tl.Position);
            }
            MouseState mouseState = Mouse.GetState();
            if (mouseState.LeftButton == ButtonState.Pressed && previousMouseState.LeftButton == ButtonState.Released)
                presses.Add(mouseState.Position.ToVector2());
            previousMouseState = mouseState;

            foreach (var press in presses)
            {
                foreach (var item in items)
                {
                    if (item.Area.Contains(press - pos))
                    {
                        item.Action();
                        return;
                    }
                }
            }
        }
    }
}
