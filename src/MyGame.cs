/*
 * Drives the game loop. LoadContent sets up shared drawing state in Global, loads the saved data
 * and starts at the saved level. Each Update then runs either the stat screen or the current
 * level, and reacts to the level's outcome: a new life, a pass or a timeout. Passing a level folds
 * its score into the saved totals, saves them and shows the stat screen, whose back action loads
 * the next level. Key presses are found by comparing with the keyboard state stored at the end of
 * each Update.
 */
using System.Reflection;
using Android.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TaldeRia
{
    /// <summary>
    /// The game: plays the levels in turn, shows the stat screen after each one and keeps the
    /// progress saved.
    /// </summary>
    class MyGame : Game
    {
        const int LevelCount = 5;

        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        Level level;
        int levelIndex;
        StatScreen statScreen;
        bool showStatScreen = false;
        bool designMode = false;
        KeyboardState previousKeyboardState;

        public Data Data { get; private set; }

        public MyGame()
        {
            graphics = new GraphicsDeviceManager(this);
            // 800x480 is only the preferred size. The real size reaches Global through
            // SetViewport, both in LoadContent and on window changes.
            graphics.PreferredBackBufferWidth = 800;
            graphics.PreferredBackBufferHeight = 480;
            graphics.SupportedOrientations = DisplayOrientation.LandscapeLeft | DisplayOrientation.LandscapeRight;
            Content.RootDirectory = "Content";
            Window.ClientSizeChanged += (sender, e) =>
            {
                SetViewport(Window.ClientBounds.Width, Window.ClientBounds.Height);
                UI.OnWindowSizeChanged();
            };
        }

        static void SetViewport(int width, int height)
        {
            Global.ViewportWidth = width;
            Global.ViewportHeight = height;
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            SetViewport(GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height);
            Global.primitiveBatch = new PrimitiveBatch(GraphicsDevice);
            // The common content is loaded and the flag set before LoadLevel builds the first
            // Level below.
            Level.LoadCommon(Content);
            Global.commonLoaded = true;
            statScreen = new StatScreen(this);
            statScreen.LoadContent(Content);
            Data = DataLoader.Load();
            // -1 means there is no saved game yet.
            LoadLevel(Data.CurrentLevelIdx < 0 ? 0 : Data.CurrentLevelIdx);
        }

        void LoadLevel(int index)
        {
            // The previous level is disposed before its replacement is built.
            if (level != null)
                level.Dispose();
            levelIndex = index;
            level = new Level(Services, "Content/Levels/", index, "normal");
            // A fresh Level starts outside design mode, so the mode is reapplied while it is on.
            if (designMode)
                ApplyDesignMode();
        }

        /// <summary>
        /// Design mode and the player's ghost mode go on and off together.
        /// </summary>
        void ApplyDesignMode()
        {
            level.SetDesignMode(designMode);
            level.Player.ghostMode = designMode;
        }

        protected override void Update(GameTime gameTime)
        {
            Global.currentKeyboardState = Keyboard.GetState();
            Global.currentGamePadState = GamePad.GetState(PlayerIndex.One);
            // The Back button or Escape quits at once, before anything else this frame.
            if (Global.currentGamePadState.Buttons.Back == ButtonState.Pressed || Global.currentKeyboardState.IsKeyDown(Keys.Escape))
                Exit();

            // While the stat screen shows, the level is neither updated nor drawn until OnBack.
            if (showStatScreen)
            {
                statScreen.Update();
            }
            else
            {
                UpdateDesignMode();
                level.Update(gameTime);
                // The tally runs a timed level's clock down to zero too, so passing comes first.
                if (level.Player.IsDead)
                    level.StartNewLife();
                else if (level.LevelPassedAnimationFinished)
                    OnLevelPassed();
                else if (level.LevelTimedOut)
                    LoadLevel(levelIndex);
            }
            // Stored after all input handling, so that WasPressed compares this frame with the
            // previous one.
            previousKeyboardState = Global.currentKeyboardState;
            base.Update(gameTime);
        }

        bool WasPressed(Keys key)
        {
            // True only on the first frame a key is down, so holding the key doesn't repeat it.
            return Global.currentKeyboardState.IsKeyDown(key) && !previousKeyboardState.IsKeyDown(key);
        }

        /// <summary>
        /// F2 turns design mode on or off; F5 in design mode reloads the level from its files and
        /// puts the player back where it stood.
        /// </summary>
        void UpdateDesignMode()
        {
            // If F2 and F5 come on the same frame, only the toggle happens. F5 outside design mode
            // does nothing.
            if (WasPressed(Keys.F2))
            {
                designMode = !designMode;
                ApplyDesignMode();
            }
            else if (designMode && WasPressed(Keys.F5))
            {
                // The position is read before the old level is disposed, and put back on the fresh
                // one.
                Vector2 position = level.GetPlayerPosition();
                LoadLevel(levelIndex);
                level.SetPlayerPosition(position);
            }
        }

        void OnLevelPassed()
        {
            Score score = level.Score;
            // The level's score is added to the total and its points appended to the per-level
            // list. Only then is MaxPoints raised to the points just scored and the score passed
            // to SetMax.
            Data.TotalScore += score;
            Data.TotalScore.PointsPerLevel.Add(score.CurrentPoints);
            score.MaxPoints = score.CurrentPoints;
            Data.TotalScore.SetMax(score);
            // Wraps after the last level: with 5 levels, passing level index 4 saves 0.
            Data.CurrentLevelIdx = (levelIndex + 1) % LevelCount;
            Data.LastSavedByVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            // Saved before the stat screen shows, so the progress is kept even if the game ends
            // there.
            DataSaver.Save(Data);
            showStatScreen = true;
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            if (showStatScreen)
            {
                spriteBatch.Begin();
                statScreen.Draw(spriteBatch, Data.TotalScore.ToString());
                spriteBatch.End();
            }
            else
                level.Draw(gameTime, spriteBatch);
            base.Draw(gameTime);
        }

        public void OnBack()
        {
            showStatScreen = false;
            // Loads the index saved by OnLevelPassed, that is, the next level.
            LoadLevel(Data.CurrentLevelIdx);
        }

        /// <summary>
        /// Shares the totals as plain text through Android's share sheet.
        /// </summary>
        public void OnShare()
        {
            Intent share = new Intent(Intent.ActionSend);
            share.SetType("text/plain");
            share.PutExtra(Intent.ExtraText, Data.TotalScore.ToString());
            Intent chooser = Intent.CreateChooser(share, "Share");
            // Android requires NewTask to start an activity from a context that isn't an activity,
            // such as the application context used here.
            chooser.AddFlags(ActivityFlags.NewTask);
            Android.App.Application.Context.StartActivity(chooser);
        }
    }
}
