/*
 * Drives the one shared game through its shell (starting, finishing, dying and timing out on
 * levels, saving, sharing, design mode) by stepping frames and pressing keys through Play. Each
 * test picks a level with Start, which sets the level index and calls OnBack so the game builds
 * that level into Global.level. Until and Key then advance the game in 1/60 s frames, and private
 * fields are read by name with Play.Get. The constructor records the level index, and Dispose puts
 * it back after clearing keys, design mode, the save and the level, because every class in the
 * "game" collection reuses this game.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace TaldeRia.Tests
{
    /// <summary>
    /// xUnit gives every class in the "game" collection the same fixture and never runs them in
    /// parallel, so each test must undo what it changes.
    /// </summary>
    [Collection("game")]
    public class GameShellTests : IDisposable
    {
        readonly MyGame game;
        /// <summary>
        /// The level index the game had before the test; Dispose restores it after Start(0) has
        /// overwritten it.
        /// </summary>
        readonly int savedIdx;

        public GameShellTests(GameFixture fixture)
        {
            game = fixture.Game;
            savedIdx = game.Data.CurrentLevelIdx;
        }

        // Leaves the game as it starts: level 0 fresh, no keys, no save, no stat screen, no design mode.
        public void Dispose()
        {
            // Press with no keys releases anything a test left held, so the F2 below counts as a
            // fresh press.
            Play.Press();
            // F2 toggles design mode, so it is pressed only while the mode is on; pressing it
            // otherwise would switch the mode on.
            if (Play.Get<bool>(game, "designMode"))
                Key(Keys.F2);
            Play.DeleteSave();
            Start(0);
            game.Data.CurrentLevelIdx = savedIdx;
        }

        [Fact]
        public void StartShowsLevelZeroWithItsOpeningDialog()
        {
            // The frame comes back row by row, 800 pixels wide, so this index is column 230 of row
            // 290.
            Color[] screen = Play.Render(game);
            // The narrator's bubble stands in the middle of the screen, below its text.
            Assert.Equal(new Color(0xFF, 0xF0, 0xC0), screen[290 * 800 + 230]);
        }

        [Theory]
        [InlineData(0, 1)] // no time limit: the tally counts the clock up to 5 min
        [InlineData(1, 2)] // 3 min limit: the tally runs the clock down to 0, which is no time-out
        [InlineData(4, 0)] // the boss's fall shows the exit; the last level leads back to the first
        public void ReachingTheExitTalliesSavesShowsTheStatsAndGoesOn(int index, int next)
        {
            // Level 4's boss is punched with float.MaxValue so the fight ends at once and the exit
            // can appear.
            Level level = Start(index);
            if (index == 4)
                Play.Get<List<Enemy>>(level, "enemies").OfType<Bossa>().Single().OnPunched(float.MaxValue);
            // Waits up to 60 s for a visible exit and no running talk before the player is moved
            // onto it.
            Until(() => !Play.Get<bool>(level, "exitHidden") && Play.Get<object>(level, "currentTalk") == null, 60);
            Score total = game.Data.TotalScore;
            // The level's points must add to these, and the best must be kept against 2000.
            total.CurrentPoints += 100;
            total.MaxPoints = 2000;
            long points = total.CurrentPoints;
            int passed = total.PointsPerLevel.Count;

            // Places the player on the 'X' cell found in the level's own map file.
            level.Player.Position = Play.Find(level, $"Content/Levels/{index}.txt", 'X');
            // Stopping also when the level changes makes a skipped stat screen fail on the assert
            // below instead of waiting out the time.
            Until(() => StatScreenShown || Global.level != level, 10);

            // The finished level stays current while its stat screen shows.
            Assert.Same(level, Global.level);
            long won = level.Score.CurrentPoints;
            Assert.Equal(index == 1 ? 1800 : 3000, won);
            // For level 0 the total grows by 3000 and one per-level entry of 3000 is added, so
            // MaxPoints becomes Math.Max(2000, 3000) = 3000.
            Assert.Equal(points + won, total.CurrentPoints);
            Assert.Equal(passed + 1, total.PointsPerLevel.Count);
            Assert.Equal(won, total.PointsPerLevel.Last());
            Assert.Equal(Math.Max(2000, won), total.MaxPoints);
            Assert.Equal(next, game.Data.CurrentLevelIdx);
            // Loading from disk already gives the next index, so the save is written before the
            // player leaves the stat screen.
            Assert.Equal(next, DataLoader.Load().CurrentLevelIdx);
            Assert.Equal(new Color(32, 48, 64), Play.Render(game)[470 * 800 + 5]);

            // Going back closes the stat screen and builds the next level.
            game.OnBack();
            Assert.False(StatScreenShown);
            Assert.NotSame(level, Global.level);
            // The new level's width must equal the length of the first row of the next map file,
            // which shows that the right map was loaded.
            Assert.Equal(File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, $"Content/Levels/{next}.txt"))[0].Length, Global.level.Width);
        }

        [Fact]
        public void AKilledPlayerLivesAgainAtTheStartOnceTheDieAnimationEnds()
        {
            Level level = Start(2);
            // Moving the player 300 px from the start makes a later return to the start visible.
            level.Player.Position = new Vector2(level.Player.Position.X + 300, level.Player.Position.Y);
            level.Player.OnImpact(50, new Vector2(30, 0));
            Play.Step(game, 0.5);
            Assert.False(level.Player.IsAlive);

            Until(() => level.Player.IsAlive, 2);
            // The player returns to the level's stored start point and the Level object is kept,
            // while a time-out builds a new one.
            Assert.Equal(Play.Get<Vector2>(level, "start"), level.Player.Position);
            Assert.Same(level, Global.level);
        }

        [Fact]
        public void RunningOutOfTimeBuildsTheSameLevelAnew()
        {
            Level level = Start(1);
            // Level 1 allows 3 minutes, and 181 s leaves one spare second for the new level to be
            // built.
            Until(() => Global.level != level, 181);

            Assert.True(level.LevelTimedOut);
            Assert.Equal(1, Play.Get<int>(game, "levelIndex"));
            Assert.Equal(TimeSpan.FromMinutes(3), Global.level.TimeRemaining);
        }

        [Fact]
        public void SaveLoadsBackWhileAMissingOrBrokenSaveGivesTheDefaults()
        {
            // Every field is set away from its default, so the strict comparison fails if any
            // field is lost between save and load.
            var data = new Data
            {
                CurrentLevelIdx = 3,
                LastSavedByVersion = "1.2.3.4",
                TotalScore = new Score { CoinsCollected = 7, GemsCollected = 2, PerlsCollected = 1, CurrentPoints = 4800, MaxPoints = 3000, Artifacts = new List<long> { 5 }, PointsPerLevel = new List<long> { 1800, 3000 } },
            };
            DataSaver.Save(data);
            Assert.Equivalent(data, DataLoader.Load(), strict: true);

            // No file, then a file that is no JSON, then JSON without a score.
            foreach (string text in new[] { null, "}{ garbage", "{\"CurrentLevelIdx\":2}" })
            {
                // With null no file is left; the other texts are written straight into the user's
                // isolated store under DataFolder\KvP.json.
                Play.DeleteSave();
                if (text != null)
                    using (var writer = new StreamWriter(new IsolatedStorageFileStream("DataFolder\\KvP.json", FileMode.Create, IsolatedStorageFile.GetUserStoreForApplication())))
                        writer.Write(text);
                Data loaded = DataLoader.Load();
                Assert.Equal(-1, loaded.CurrentLevelIdx);
                // Assert.Empty also fails on null, so the defaults must have a real, empty list.
                Assert.Empty(loaded.TotalScore.PointsPerLevel);
            }
        }

        [Fact]
        public void ShareSendsTheTotals()
        {
            var output = new StringWriter();
            TextWriter console = Console.Out;
            // The finally block restores the real console even if OnShare throws, so later tests
            // still write to it.
            Console.SetOut(output);
            try
            {
                game.OnShare();
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains(game.Data.TotalScore.ToString(), output.ToString());
        }

        [Fact]
        public void DesignModeMakesAGhostThatCantBeHurtCountsUpAndF5ReloadsInPlace()
        {
            Level level = Start(1);
            Key(Keys.F2);
            Assert.True(level.Player.IsInvulnerable && level.Player.ghostMode);
            // Longer than the 1 s design mode leaves on the clock.
            Play.Step(game, 2);
            Assert.Same(level, Global.level);
            Assert.True(level.TimeElapsed >= TimeSpan.FromSeconds(2));
            Assert.False(level.LevelTimedOut);

            // The half-second step after the move lets the player settle, so the position that F5
            // must keep is not the start.
            level.Player.Position += new Vector2(200, 0);
            Play.Step(game, 0.5);
            Vector2 position = level.Player.Position;
            // F5 builds a new Level in place, with the player's position and design-mode state
            // carried over.
            Key(Keys.F5);
            Level reloaded = Global.level;
            Assert.NotSame(level, reloaded);
            Assert.Equal(position, reloaded.Player.Position);
            Assert.True(reloaded.Player.IsInvulnerable && reloaded.Player.ghostMode);

            Key(Keys.F2);
            Assert.False(reloaded.Player.IsInvulnerable || reloaded.Player.ghostMode);
            // Once design mode is off, the elapsed time must stay the same across the next half
            // second.
            TimeSpan elapsed = reloaded.TimeElapsed;
            Play.Step(game, 0.5);
            Assert.Equal(elapsed, reloaded.TimeElapsed);
            Assert.True(reloaded.TimeRemaining < TimeSpan.FromMinutes(3));
        }

        bool StatScreenShown => Play.Get<bool>(game, "showStatScreen");

        Level Start(int index)
        {
            game.Data.CurrentLevelIdx = index;
            // OnBack builds the level at the index just set, and the result is read from
            // Global.level.
            game.OnBack();
            return Global.level;
        }

        void Key(Keys key)
        {
            // The key is held for exactly one frame and then released, so a toggle such as F2
            // fires once.
            Play.Press(key);
            Play.Step(game, 1 / 60.0);
            Play.Press();
        }

        // Steps the game a frame at a time until the condition holds, at most the given seconds.
        void Until(Func<bool> condition, double seconds)
        {
            // The bound is seconds × 60 frames, for example 181 s gives 10860 steps. The final
            // assert checks the condition again, so running out of time fails the test.
            for (int i = 0; i < seconds * 60 && !condition(); i++)
                Play.Step(game, 1 / 60.0);
            Assert.True(condition());
        }
    }
}
