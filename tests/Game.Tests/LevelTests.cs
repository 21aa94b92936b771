/*
 * Builds levels from the shipped files and from small maps and layouts written to disk by Play.Map
 * and Layout90, then checks loading, refusal messages, time limits by mode, and the mapping
 * between tiles and pixels. Building a Level makes it Global.level, so Dispose gives Global.level
 * back to the game's own level.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Xunit;

namespace TaldeRia.Tests
{
    [Collection("game")]
    public class LevelTests : IDisposable
    {
        readonly MyGame game;

        public LevelTests(GameFixture fixture)
        {
            game = fixture.Game;
        }

        // A new Level makes itself Global.level; the game's own level gets it back.
        public void Dispose()
        {
            Global.level = Play.Get<Level>(game, "level");
        }

        [Fact]
        public void EveryShippedLevelLoadsWithoutAMissingAsset()
        {
            // Failures are gathered from levels 0 to 4, so a single run names every broken level,
            // and each level is disposed as soon as it has loaded.
            var failures = new List<string>();
            for (int index = 0; index <= 4; index++)
            {
                Exception error = Record.Exception(() => Play.NewLevel(game, index).Dispose());
                if (error != null)
                    failures.Add("level " + index + ": " + error.Message);
            }
            Assert.Empty(failures);
        }

        [Theory]
        [InlineData("1X|___", "The length of line 2 is different")]
        [InlineData("1XZ|___", "Unsupported tile type character 'Z' at position 2, 0.")]
        [InlineData("..X|___", "A level must have a starting point.")]
        [InlineData("11X|___", "A level may only have one starting point.")]
        [InlineData("1XX|___", "A level may only have one exit.")]
        [InlineData("1X.|.__", "No ground?")]
        public void BrokenMapIsRefusedWithItsReason(string rows, string reason)
        {
            // Level 3's layout, which loads.
            string folder = Play.Map("BrokenMap", 3, rows.Split('|'));

            // The map in each case changes one rule. For example, "11X" has two '1' cells, so two
            // starting points, and "1XZ" puts 'Z' at x 2, y 0.
            Exception error = Record.Exception(() => Play.NewLevel(game, 3, folder));

            Assert.NotNull(error);
            Assert.Contains(reason, error.Message);
        }

        [Theory]
        [InlineData("landscape|speed 3", "Unknown setting - speed - in level layout file Backgrounds/90/layout.txt")]
        [InlineData("infrontplane x", "Invalid InFrontPlane number in Backgrounds/90/layout.txt")]
        [InlineData("landscape|time 3", "No layers specified for level 90")]
        [InlineData("planes 0 0.2 0", "Error while loading planes from Backgrounds/90/")]
        [InlineData("planes 0 0.2 0 0.5", "Error while loading planes from Backgrounds/90/")]
        [InlineData("planes 0 0.2|object fly", "add code for this setting")]
        [InlineData("planes 0 0.2|object view stars", "unknown View name")]
        [InlineData("planes 0 0.2|object animeview stars", "unknown View name")]
        public void BrokenLayoutIsRefusedWithItsReason(string layout, string reason)
        {
            // Each layout case is written as level 90's layout.txt, so every message names
            // Backgrounds/90.
            string folder = Layout90(layout.Split('|'));

            Exception error = Record.Exception(() => Play.NewLevel(game, 90, folder));

            Assert.NotNull(error);
            Assert.Contains(reason, error.Message);
        }

        [Theory]
        [InlineData(1, "normal", 3.0)]
        [InlineData(1, "easy", 4.0)]
        [InlineData(0, "normal", null)]
        public void TimeAndEasyTimeTakeEffectInTheirOwnModeOnly(int index, string mode, double? minutes)
        {
            using Level level = Play.NewLevel(game, index, mode: mode);

            // noTimeLimit must be set exactly when no minutes are expected. Level 1 gives 3
            // minutes in normal mode and 4 in easy mode.
            Assert.Equal(minutes == null, level.noTimeLimit);
            if (minutes != null)
                Assert.Equal(TimeSpan.FromMinutes(minutes.Value), level.TimeRemaining);
        }

        [Fact]
        public void GetTileFindsTheCellOfEveryPointInsideItsBounds()
        {
            using Level level = Play.NewLevel(game, 3, Play.Map("Cells", 3, "......", "1....X", "______"));

            for (int y = 0; y < level.Height; y++)
                for (int x = 0; x < level.Width; x++)
                {
                    Rectangle r = level.GetBounds(x, y);
                    // Right and Bottom lie one past the rectangle's last pixel, so Right - 1 and
                    // Bottom - 1 are its bottom-right pixel.
                    foreach (var corner in new[] { new Vector2(r.Left, r.Top), new Vector2(r.Right - 1, r.Bottom - 1) })
                        Assert.Equal(new Point(x, y), level.GetTile(corner));
                }
        }

        [Fact]
        public void MultiCellObjectFillsAllItsCellsAndNoOther()
        {
            // 'E' is a chest, 3 cells wide and 3 high, a platform.
            using Level level = Play.NewLevel(game, 3, Play.Map("Chest", 3,
                "......", ".E....", "......", "......", "1....X", "______"));
            Rectangle chest = level.GetBounds(1, 1);

            // The 6-row map is worked out from the viewport bottom, with 25-pixel cells: row 1
            // starts 5 cells up, and the 3×3 chest is 75×75 at x 25.
            Assert.Equal(new Rectangle(25, Global.ViewportHeight - 5 * 25, 75, 75), chest);
            // Rows 0 to 4 cover every row except the ground row. Cells with x and y in 1..3 are
            // Platform and report the chest's bounds, and all others are Passable.
            for (int y = 0; y < 5; y++)
                for (int x = 0; x < 6; x++)
                {
                    bool inside = x >= 1 && x <= 3 && y >= 1 && y <= 3;
                    Assert.Equal(inside ? TileCollision.Platform : TileCollision.Passable, level.GetCollision(x, y));
                    Assert.Equal(inside, level.GetBounds(x, y) == chest);
                }
        }

        /// <summary>
        /// Writes the layout of level 90, with the first background texture of level 0 as its
        /// only one, and a map for it; returns the map's folder.
        /// </summary>
        static string Layout90(params string[] lines)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Content/Backgrounds/90");
            Directory.CreateDirectory(dir);
            // Overwriting the copy lets repeated runs reuse the folder. The minimal map "1X"/"__"
            // leaves any error to the layout.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Content/Backgrounds/0/Layer0_0.xnb"), Path.Combine(dir, "Layer0_0.xnb"), true);
            File.WriteAllLines(Path.Combine(dir, "layout.txt"), lines);
            return Play.Map("BrokenLayout", 90, "1X", "__");
        }
    }
}
