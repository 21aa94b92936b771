using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace TaldeRia
{
    /// <summary>
    /// Abstract Object; is a view and a spritesheet with position
    /// </summary>
    class AnyObject
    {
        AnyView view = null; //view to draw
        SpriteSheet spritesheet;//animation spritesheet
        AnimationPlayer animeView; 

        protected Vector2 Position;//position where draw
        protected SpriteEffects flip = SpriteEffects.None; //effect to apply while drawing; flip, mirror;

        /// <summary>
        /// Constructor for an object thats is just a view
        /// </summary>
        /// <param name="position">where to draw</param>
        /// <param name="view">view to draw</param>
        public AnyObject(Vector2 position,
                            AnyView view)
        {
            this.Position = position;
            this.view = view;
            spritesheet = null;
        }
        internal virtual void  SetPosition(Vector2 position)
        {
            this.Position = position;
        }
        /// <summary>
        /// Constructor for an object thats has a spritesheet
        /// </summary>
        /// <param name="position">where to draw</param>
        /// <param name="spritesheet">animation to play</param>
        public AnyObject(Vector2 position,
                            SpriteSheet spritesheet)
        {
            this.Position = position;
            this.view = null;
            this.spritesheet = spritesheet;
            // AnimationPlayer is a struct held in a field, so this call changes the object's own
            // copy.
            animeView.PlayAnimation(spritesheet, 0);
        }

        /// <summary>
        /// Draw the view or the animation of the spritesheet
        /// </summary>
        /// <param name="spriteBatch"></param>
        public void Draw(SpriteBatch spriteBatch)
        {
            if (view != null)
                view.Draw(spriteBatch, Position, flip);
            else
                animeView.Draw(spriteBatch, Position, flip);
        }

        /// <summary>
        /// checks if the passed point is in the view
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public bool ContainsPoint(Vector2 point)
        {
            // Uses the view, so it only works for objects built with the AnyView constructor; the
            // origin offset matches how Draw places the texture.
            Rectangle clickArea = new Rectangle((int)(Position.X), (int)(Position.Y), view.Width, view.Height);
            clickArea.Offset(-(int)view.origin.X, -(int)view.origin.Y);
            return clickArea.Contains((int)point.X, (int)point.Y);
        }

        /// <summary>
        /// advances the animation if there is a spritesheet. classes inheryted from this one may override it
        /// </summary>
        /// <param name="gameTime"></param>
        public virtual void Update(GameTime gameTime)
        {
            // Objects built from a view have no animation to advance.
            if(spritesheet!=null)
            animeView.Update(gameTime);
        }
    }
}
