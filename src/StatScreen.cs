/*
 * Statistics menu screen with a share item and a back item. It draws a caller-supplied stat string
 * in orange on top of the normal menu drawing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TaldeRia
{
    class StatScreen : Menu
    {
        public StatScreen(MyGame theGame)
        {
            backgroundName = "Backgrounds/Menu/StatScreen";

            SetPos(new Vector2(0, 0));

            items.Add(new MenuItem(theGame.OnShare, new Point(3, 93), new Point(440, 160))); 

            items.Add(new MenuItem(theGame.OnBack, new Point(520, 400), new Point(520 + 272, 400 + 72)));
        
        }

        internal void Draw(SpriteBatch spriteBatch, string stat)
        {
            // The menu itself is drawn first so the text lands on top of the background.
            Draw(spriteBatch);

            // The text uses a fixed offset from the screen position, so it moves with the menu.
            Vector2 position = pos + new Vector2(277, 87);

            spriteBatch.DrawString(menuFont, stat, position, Color.Orange);
        }
    }
}
