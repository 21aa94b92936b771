/*
 * Provides on-screen touch controls. LoadCommonContent checks for a touch panel and builds four
 * buttons, choosing their textures by viewport size. RepositionButtons lays them out along the
 * bottom edge and is rerun on resize and on every Draw. GetInput sets each button's pressed state
 * from the current touches. The static MoveLeft, MoveRight, Jump and Attack flags read those
 * states and stay false while a button is null. Draw and GetInput do nothing when no touch panel
 * is connected.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using System;

namespace TaldeRia
{
    internal static class UI
    {
        /// <summary>
        /// This is set once in LoadCommonContent. When it is false, Draw and GetInput return before
        /// touching the buttons.
        /// </summary>
        static bool touch_available;

        static Button left = null;
        static Button right = null;
        static Button jump = null;
        static Button attack = null;

        static ContentManager commonContentManager;

        /// <summary>
        /// Size of the attack texture, reused as the slot size for laying out all four buttons.
        /// </summary>
        static int viewWidth;
        static int viewHeight;

        public static bool MoveLeft
        {
            get
            {
                return left != null && left.IsDown;
            }
        }

        public static bool MoveRight
        {
            get
            {
                return right != null && right.IsDown;
            }
        }

        public static bool Jump
        {
            get
            {
                return jump != null && jump.IsDown;
            }
        }

        public static bool Attack
        {
            get
            {
                return attack != null && attack.IsDown;
            }
        }



        public static void Draw(SpriteBatch spriteBatch)
        {
            if (!touch_available)
                return;

            spriteBatch.Begin();
            // Positions are recomputed from the current viewport before each draw.
            RepositionButtons();

            left.Draw(spriteBatch);
            right.Draw(spriteBatch);
            jump.Draw(spriteBatch);
            attack.Draw(spriteBatch);

            spriteBatch.End();
        }

        private static string ChooseSize()
        {
            // Uses the longer viewport side. For example, 1920x1080 gives 1920 and picks
            // "_medium". Above 2000 picks "_large", and 1000 or less uses the plain names.
            int viewSize = Math.Max(Global.ViewportHeight, Global.ViewportWidth);

            if (viewSize > 2000)
                return "_large";
            else
                if (viewSize > 1000)
                return "_medium";
            else
                return "";


        }

        public static void LoadCommonContent(ContentManager commonContentManager)
        {
            UI.commonContentManager = commonContentManager;

            touch_available = TouchPanel.GetCapabilities().IsConnected;

            CreateButtons();
        }

        private static void CreateButtons()
        {
            string size = ChooseSize();
            string up = "up" + size;
            string attackname = "attack" + size;
            string leftname = "left" + size;
            string rightname = "right" + size;
            AnyView newView = null;
            Vector2 pos = Vector2.Zero;

            // Only the attack view is loaded here, because its size drives the layout. The other
            // buttons load their own textures by name.
            newView = new AnyView(commonContentManager.Load<Texture2D>("ui/" + attackname),Vector2.Zero);

            viewWidth = newView.Width;
            viewHeight = newView.Height;


            // Example with a 1280x720 viewport and a 100x100 button: attack goes to (1130, 620),
            // left to (0, 620), right to (150, 620) and jump to (1030, 620).
            pos.X = Global.ViewportWidth - newView.Width * 1.5f;
            pos.Y = Global.ViewportHeight - newView.Height;
            attack = new Button(pos, newView);


            pos.X = 0;
            left = new Button(commonContentManager, pos, leftname);

            pos.X = newView.Width * 1.5f;
            right = new Button(commonContentManager, pos, rightname);

            pos.X = Global.ViewportWidth - newView.Width * 2.5f;
            jump = new Button(commonContentManager, pos, up);

            RepositionButtons();
        }

        public static void OnWindowSizeChanged()
        {
            // Nothing is repositioned until common content has loaded. RepositionButtons also
            // returns early while any button is null.
            if (Global.commonLoaded == false)
                return;
            RepositionButtons();

        }

        public static void RepositionButtons()
        {
            if (attack == null || left == null || right == null || jump == null)
                return;

            Vector2 pos = Vector2.Zero;

            pos.X = Global.ViewportWidth - viewWidth * 1.5f;
            pos.Y = Global.ViewportHeight - viewHeight;
            attack.SetPosition(pos);
            pos.X = 0;
            left.SetPosition(pos);
            pos.X = viewWidth * 1.5f;
            right.SetPosition(pos);
            pos.X = Global.ViewportWidth - viewWidth * 2.5f;
            jump.SetPosition(pos);

        }

        internal static void GetInput()
        {
            if (!touch_available)
                return;

            TouchCollection touchLocations = TouchPanel.GetState();
            // Flags start false on each call, so lifting a finger clears its button on the next
            // call.
            bool dLeft = false;
            bool dRight = false;
            bool dJump = false;
            bool dAttack = false;

            // A touch counts only while pressed or moved. Each touch marks at most one button,
            // checked in the order jump, attack, left, right, so where areas overlap the earlier
            // button wins.
            foreach (TouchLocation tl in touchLocations)
            {
                if (tl.State == TouchLocationState.Pressed || tl.State == TouchLocationState.Moved)
                {
                    if (jump.ContainsPoint(tl.Position))
                    {
                        dJump = true;
                        continue;
                    }

                    if (attack.ContainsPoint(tl.Position))
                    {
                        dAttack = true;
                        continue;
                    }

                    if (left.ContainsPoint(tl.Position))
                    {
                        dLeft = true;
                        continue;
                    }

                    if (right.ContainsPoint(tl.Position))
                    {
                        dRight = true;
                        continue;
                    }
                }
            }

            jump.IsDown = dJump;
            attack.IsDown = dAttack;
            right.IsDown = dRight;
            // Right is assigned first so this line can read it. When both left and right are
            // touched, right wins and left is cleared.
            left.IsDown = dLeft && !right.IsDown;

        }




    }
}
