using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TaldeRia
{
    /// <summary>
    /// Something speaks. Someone is speaking. Speaker is speaking.
    /// </summary>
    class Conversation
    {
        /// <summary>
        /// store each speakers text
        /// </summary>
        struct Frase
        {
            public GameObject who;//Player or Me or Enemy
            public string what; //words they speak
            public Texture2D img; //if not null: a image to show
            public Frase(GameObject who, string what, Texture2D pic = null)
            {
                this.who = who;
                this.what = what;
                this.img = pic;
            }

        }

        int idx = 0;
        private static Texture2D dialog;
        private static Texture2D narratorDialog;
        private static SpriteFont font;

        float time;
        public bool Finished { get; private set; }

        public static void LoadCommon(ContentManager commonContentManager)
        {
            Conversation.dialog = commonContentManager.Load<Texture2D>("Objects/Common/dialog");
            Conversation.narratorDialog = commonContentManager.Load<Texture2D>("Objects/Common/narratordialog");
            Conversation.font = commonContentManager.Load<SpriteFont>("Fonts/Dialog");
        }

        List<Frase> frases = new List<Frase>();

        public Conversation()
        {
            this.Finished = false;
        }

        /// <summary>
        /// adds a prase to the story. each text are presened for 4 seconds. store them and show over Draw() function.
        /// </summary>
        /// <param name="who">char who's speaking (there is no one)</param>
        /// <param name="what">words to be said (multiline hard)</param>
        public void Say(GameObject who, string what)
        {
            frases.Add(new Frase(who, what));
        }

        /// <summary>
        /// generates the fraes list and times them. quitting at the end
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            time += (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Each phrase stays for 4 seconds; Finished is set once the index passes the last one.
            if (time > 4)
            {
                idx++;
                time = 0;

                if (idx >= frases.Count)
                {
                    Finished = true;
                }
            }
        }

        /// <summary>
        /// start with the first talk
        /// </summary>
        public void StartConversation()
        {
            Finished = false;
            idx = 0;
            time = 0;
        }

        /// <summary>
        /// if there is images. show them. otherwise speak
        /// </summary>
        /// <param name="spriteBatch"></param>
        public void Draw(SpriteBatch spriteBatch)
        {
            // Draw indexes frases without a bounds check, so it must not run with an empty list or
            // after the last phrase is passed.
            if (frases[idx].img != null)
                DrawImage(spriteBatch);
            else
                DrawFrase(spriteBatch);
        }

        /// <summary>
        /// draw image
        /// </summary>
        /// <param name="spriteBatch"></param>
        protected void DrawImage(SpriteBatch spriteBatch)
        {
            if (Finished)
                return;

            var position = Global.ScreenCenter;
            position.Y -= frases[idx].img.Height / 2;
            position.X -= frases[idx].img.Width / 2;

            // The X camera offset is added but Y is subtracted, matching the sign convention of
            // Global.CameraPos used here.
            position.X += Global.CameraPos.X;
            position.Y -= Global.CameraPos.Y;

            spriteBatch.Draw(frases[idx].img, position, Color.Wheat);
        }

        /// <summary>
        /// Speak aka print
        /// </summary>
        /// <param name="spriteBatch"></param>
        protected void DrawFrase(SpriteBatch spriteBatch)
        {
            if (Finished)
                return;

            SpriteEffects mirror = SpriteEffects.None;

            var position = Vector2.Zero;

            if (frases[idx].who != null)
            {
                position = frases[idx].who.Speaker();
                position.Y -= dialog.Height;

                // The next four checks push the bubble back inside the visible viewport on each
                // edge.
                float diff = position.X + dialog.Width - Global.CameraPos.X - Global.ViewportWidth;
                if (diff > 0)
                {
                    position.X -= diff;
                }

                diff = position.X - Global.CameraPos.X;
                if (diff < 0)
                {
                    position.X -= diff;
                }

                diff = position.Y + Global.CameraPos.Y;
                if (diff < 0)
                {
                    position.Y -= diff;
                }

                diff = position.Y + dialog.Height + Global.CameraPos.Y - Global.ViewportHeight;
                if (diff > 0)
                {
                    position.Y -= diff;
                }

                // The bubble is mirrored when its middle lies left of the speaker, so its tail
                // points at them.
                if (position.X + dialog.Width / 2 < frases[idx].who.Speaker().X)
                    mirror = SpriteEffects.FlipHorizontally;
            }
            else
            {
                // With no speaker, the narrator bubble is centred on the screen.
                position.Y = (Global.ViewportHeight - dialog.Height) / 2;
                position.X = (Global.ViewportWidth - dialog.Width) / 2;

                position.X += Global.CameraPos.X;
                position.Y -= Global.CameraPos.Y;
            }

            var bubble = frases[idx].who != null ? dialog : narratorDialog;
            spriteBatch.Draw(bubble, position, null, Color.White, 0, Vector2.Zero, 1, mirror, 0);

            //now write the words in the bubble
            var write = position;
            write.X += 20;
            write.Y += 20;

            var words = frases[idx].what.Split(' ');
            foreach (var item in words)
            {
                // Wraps before a word that would overrun the bubble, except as the first word of a
                // line, so a long word never loops.
                if (font.MeasureString(item).X > bubble.Width - 20 - (write.X - position.X) && write.X != position.X + 20)
                {
                    write.X = position.X + 20;
                    write.Y += font.MeasureString(item).Y;
                }

                spriteBatch.DrawString(font, item, write, Color.Black);
                write.X += font.MeasureString(item).X;

                spriteBatch.DrawString(font, " ", write, Color.Black);
                write.X += font.MeasureString(" ").X;
            }
        }

        internal void Show(GameObject who, string what, Texture2D texture)
        {
            frases.Add(new Frase(who, what, texture));
        }
    }
}
