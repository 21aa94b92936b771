using System;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TaldeRia
{
    /// <summary>
    /// State shared by the whole game: input of this frame, the viewport, the current level and
    /// the common drawing helpers.
    /// </summary>
    static class Global
    {
        public static float CurrentCharacterScale = 1f;

        public static KeyboardState currentKeyboardState;
        public static GamePadState currentGamePadState;

        public static int ViewportWidth;
        public static int ViewportHeight;
        public static Vector2 ScreenCenter { get { return new Vector2(ViewportWidth / 2, ViewportHeight / 2); } }

        public static Level level;
        public static Vector2 CameraPos { get { return level.cameraPosition; } }
        public static int MaxX { get { return level.WorldWidth; } }

        public static PrimitiveBatch primitiveBatch;
        public static SpriteSortMode sortMode = SpriteSortMode.Deferred;
        public static CultureInfo culture = CultureInfo.InvariantCulture;
        public static bool commonLoaded = false;

        public static void MyExceptionHandler(Exception exc)
        {
            Console.Error.WriteLine(exc);
        }

        public static void MyExceptionSoftHandler(Exception exc)
        {
            Console.Error.WriteLine("warning: " + exc.Message);
        }

        /// <summary>
        /// Writes the text to a test file in the app's isolated store and reads it back, so a store
        /// that can't be used is reported before the saved game is read.
        /// </summary>
        public static void TestAndroidAppApplicationContext(string text)
        {
            try
            {
                using IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication();
                using (var writer = new StreamWriter(new IsolatedStorageFileStream("test.txt", FileMode.Create, isolatedStorage)))
                    writer.Write(text);
                using (var reader = new StreamReader(new IsolatedStorageFileStream("test.txt", FileMode.Open, isolatedStorage)))
                    if (reader.ReadToEnd() != text)
                        throw new IOException("The app storage gave back other text than was written");
            }
            catch (Exception exc)
            {
                MyExceptionSoftHandler(exc);
            }
        }
    }
}
