using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TaldeRia.Tests
{
    /// <summary>
    /// MonoGame allows one Game at a time, so every test shares this one, started with no save.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        internal MyGame Game { get; }

        public GameFixture()
        {
            Play.DeleteSave();
            // As Activity1 creates it.
            Game = new MyGame();
            Game.RunOneFrame();
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }

    /// <summary>
    /// Drives the game and its levels frame by frame, at 60 frames a second of game time.
    /// </summary>
    static class Play
    {
        public static readonly TimeSpan Frame = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);
        static TimeSpan total;

        static GameTime NextFrame()
        {
            total += Frame;
            return new GameTime(total, Frame);
        }

        public static void Run(Level level, double seconds)
        {
            for (int i = 0; i < seconds * 60; i++)
                level.Update(NextFrame());
        }

        /// <summary>
        /// Runs the game's own Update, which reads the keys set by Press.
        /// </summary>
        public static void Step(MyGame game, double seconds)
        {
            MethodInfo update = typeof(Game).GetMethod("Update", BindingFlags.NonPublic | BindingFlags.Instance);
            for (int i = 0; i < seconds * 60; i++)
                update.Invoke(game, new object[] { NextFrame() });
        }

        /// <summary>
        /// Draws the game into an 800x480 picture, as it draws the screen.
        /// </summary>
        public static Color[] Render(MyGame game)
        {
            using (var target = new RenderTarget2D(game.GraphicsDevice, 800, 480))
            {
                game.GraphicsDevice.SetRenderTarget(target);
                typeof(Game).GetMethod("Draw", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(game, new object[] { NextFrame() });
                game.GraphicsDevice.SetRenderTarget(null);
                var pixels = new Color[800 * 480];
                target.GetData(pixels);
                return pixels;
            }
        }

        /// <summary>
        /// The keys held down from now on, as the keyboard reports them to the game.
        /// </summary>
        public static void Press(params Keys[] keys)
        {
            typeof(Keyboard).GetMethod("SetKeys", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { keys.ToList() });
        }

        public static T Get<T>(object o, string field)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (f != null)
                    return (T)f.GetValue(o);
            }
            throw new MissingFieldException(o.GetType().Name, field);
        }

        public static Level NewLevel(MyGame game, int index, string folder = "Content/Levels/", string mode = "normal")
        {
            return new Level(game.Services, folder, index, mode);
        }

        /// <summary>
        /// Writes a map for level index under the test's own folder and returns that folder.
        /// </summary>
        public static string Map(string name, int index, params string[] rows)
        {
            string folder = "TestMaps/" + name + "/";
            Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, folder));
            File.WriteAllLines(Path.Combine(AppContext.BaseDirectory, folder, index + ".txt"), rows);
            return folder;
        }

        /// <summary>
        /// Where a character of the map stands: the bottom centre of its cell.
        /// </summary>
        public static Vector2 Find(Level level, string mapPath, char c)
        {
            string[] rows = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, mapPath));
            int y = Array.FindIndex(rows, r => r.Contains(c));
            return level.GetBounds(rows[y].IndexOf(c), y).GetBottomCenter();
        }

        public static void DeleteSave()
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            if (store.FileExists("DataFolder\\KvP.json"))
                store.DeleteFile("DataFolder\\KvP.json");
        }
    }
}
