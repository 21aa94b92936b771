/*
 * Checks enemies, the boss, the cannon, collectables and path objects. Each test loads a small
 * hand-written map, or a real level, into the shared game and steps it frame by frame. Input is
 * faked by writing Global.currentKeyboardState, and private fields are read through Play.Get.
 * Play.Run steps seconds times 60 frames, rounded up, so Frame is one frame and Run(level, 0.5) is
 * 30.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace TaldeRia.Tests
{
    /// <summary>
    /// The characters of a level: enemies, the boss, the cannon, gems and path objects.
    /// </summary>
    [Collection("game")]
    public class CharacterTests : IDisposable
    {
        readonly MyGame game;

        public CharacterTests(GameFixture fixture)
        {
            game = fixture.Game;
            // Cleared here and in Dispose, so keys held by one test don't leak into the next.
            Global.currentKeyboardState = new KeyboardState();
        }

        public void Dispose()
        {
            Global.currentKeyboardState = new KeyboardState();
        }

        [Fact]
        public void EnemyTurnsAtAWallAndAtAnEdge()
        {
            Level level = Load("patrol", 3,
                "X.......................................",
                ".........A............................1.",
                "______________....______________________");
            Enemy enemy = Enemies(level)[0];
            var xs = new List<float>();
            // 360 frames, 6 s of play.
            for (int i = 0; i < 6 * 60; i++)
            {
                Frame(level);
                xs.Add(enemy.Position.X);
            }
            // The first lowest x is where the enemy stood at the wall; everything after it is the
            // walk back toward the gap.
            int atWall = xs.IndexOf(xs.Min());
            // Half its 54 px ahead of its centre: at the map's left side, then at the gap at 350.
            Assert.InRange(xs.Min(), 24f, 27f);
            Assert.InRange(xs.Skip(atWall).Max(), 323f, 326f);
            // By the last frame it has turned away from the edge.
            Assert.True(xs.Last() < xs.Skip(atWall).Max());
        }

        [Fact]
        public void ContactHurtsOncePerTouchAndThePlayerStrikesBack()
        {
            Level level = Load("contact", 3,
                "X.......................................",
                "..........1.........A...................",
                "________________________________________");
            Enemy enemy = Enemies(level)[0];
            // Stops on the first frame the player's health leaves 1001, the frame of contact.
            for (int i = 0; i < 3 * 60 && Health(level.Player) == 1001f; i++)
                Frame(level);
            // Contact took the enemy's Damage, 250, from the player, and the player's jump kick
            // took 500 of the enemy's 1000.
            Assert.Equal(751f, Health(level.Player));
            Assert.Equal(500f, Play.Get<float>(enemy, "health"));
            Assert.True(level.Player.IsJumpKickingNow);
            // Still touching: no second punch.
            Play.Run(level, 0.5);
            Assert.Equal(751f, Health(level.Player));
            // It walks on to the wall and comes back: the second touch kills it.
            Play.Run(level, 4);
            // Another 250 from the player and the enemy's last 500, so the enemy moves to Dieing.
            Assert.Equal(501f, Health(level.Player));
            Assert.Equal(Enemy.EnemyState.Dieing, enemy.State);
        }

        [Fact]
        public void AShotKillsAnEnemyForItsWorth()
        {
            Level level = Load("shot", 3,
                ".......................................X",
                "..1.....................A...............",
                "________________________________________");
            Enemy enemy = Enemies(level)[0];
            Shoot(level);
            // One shot is enough to move it to Dieing, and the score gains its worth of 100.
            for (int i = 0; i < 2 * 60 && enemy.State == Enemy.EnemyState.Alive; i++)
                Frame(level);
            Assert.Equal(Enemy.EnemyState.Dieing, enemy.State);
            Assert.Equal(100, level.Score.CurrentPoints);
            // 2.5 s lets the non-looping die animation finish, so Update sets Dead.
            Play.Run(level, 2.5);
            Assert.Equal(Enemy.EnemyState.Dead, enemy.State);
            // Drawing into a batch that was never begun throws, so this shows nothing is drawn.
            using (var batch = new SpriteBatch(game.GraphicsDevice))
                enemy.Draw(new GameTime(), batch);
            // A shot flies through the body, and the body doesn't hurt.
            Shoot(level);
            Play.Run(level, 0.3);
            // A shot of the second volley lies beyond the body's right edge, so the dead enemy
            // stopped nothing.
            Assert.Contains(Play.Get<List<Shot>>(level, "player_shots"), s => s.position.X > enemy.BoundingRectangle.Right);
            level.Player.Position = enemy.Position;
            Play.Run(level, 0.5);
            // Standing on the dead body costs no health and gains no points.
            Assert.Equal(1001f, Health(level.Player));
            Assert.Equal(100, level.Score.CurrentPoints);
        }

        [Fact]
        public void BossStrikesBackAndItsDefeatOpensTheExitAfterTheDialog()
        {
            Level level = Load("boss", 4, BossMap());
            var boss = (Bossa)Enemies(level)[0];
            // The opening dialog, then a second at the exit, which is still hidden.
            Play.Run(level, 9);
            Assert.False(level.ReachedExit);
            // Facing the boss 1,700 px away: near enough to hit it, too far for its shots, which
            // fall under her feet.
            Global.currentKeyboardState = new KeyboardState(Keys.Left);
            Frame(level);
            Global.currentKeyboardState = new KeyboardState(Keys.LeftControl);
            float health = 7000f;
            for (int i = 0; i < 15 * 60 && boss.State == Enemy.EnemyState.Alive; i++)
            {
                Frame(level);
                float now = Play.Get<float>(boss, "health");
                if (now == health)
                    continue;
                // Every change is exactly one hit of 1000. The first one lands while the boss is
                // attacking, its strike back.
                Assert.Equal(health - 1000f, now);
                if (health == 7000f)
                    Assert.True(boss.IsAttackingNow);
                health = now;
            }
            // Seven hits of 1000 bring it to 0, and its defeat scores 300.
            Assert.Equal(0f, health);
            Assert.Equal(300, level.Score.CurrentPoints);
            // Shots go on while it dies and lies dead: they take nothing and score nothing.
            Play.Run(level, 3.5);
            Global.currentKeyboardState = new KeyboardState();
            Assert.Equal(Enemy.EnemyState.Dead, boss.State);
            Assert.False(boss.IsAttackingNow);
            Assert.Equal(300, level.Score.CurrentPoints);
            // The boss's shots fell short the whole time, so the player is still alive.
            Assert.True(level.Player.IsAlive);
            // The defeat dialog began as it died, 2.8 s into the 3.5: eight phrases of 4 s.
            Play.Run(level, 30);
            // Eight phrases take 32 s. 0.7 s had passed by the end of the 3.5 s run, so after 30
            // more it is at 30.7 s and the exit is still hidden; 2 more take it past 32 s.
            Assert.False(level.ReachedExit);
            Play.Run(level, 2);
            Assert.True(level.ReachedExit);
        }

        [Fact]
        public void EachBossAttackFiresOneShot()
        {
            Level level = Load("bossshots", 4, BossMap());
            var boss = (Bossa)Enemies(level)[0];
            var shots = new HashSet<Shot>();
            var enemyShots = Play.Get<List<Shot>>(level, "enemy_shots");
            // AttackPlayer is private, so it is reached by reflection, which lets the test decide
            // when each attack starts.
            var attack = typeof(Bossa).GetMethod("AttackPlayer", BindingFlags.NonPublic | BindingFlags.Instance);
            // The first attack, then the next once the 3,000 ms pause is over, counted in whole
            // milliseconds a frame.
            for (int n = 1; n <= 2; n++)
            {
                attack.Invoke(boss, null);
                Assert.True(boss.IsAttackingNow);
                while (boss.IsAttackingNow)
                {
                    Frame(level);
                    // Shots are gathered each frame into a set, so one that leaves enemy_shots
                    // again still counts once and none counts twice.
                    shots.UnionWith(enemyShots);
                }
                Assert.Equal(n, shots.Count);
                // 3.2 s outlasts the 3,000 ms pause before the next attack.
                Play.Run(level, 3.2);
            }
        }

        [Fact]
        public void CannonFiresAfterItsPauseAndRidesThePlatform()
        {
            // Level 2 is loaded from its real files, with one cannon riding a platform.
            Level level = Play.NewLevel(game, 2);
            Enemy cannon = Enemies(level).OfType<Cannon>().Single();
            object platform = Play.Get<List<Platform>>(level, "platforms")[0];
            Func<float> platformX = () => Play.Get<Vector2>(platform, "position").X;
            float offset = cannon.Position.X - platformX(), start = platformX(), least = start;
            // Puts the player 300 px to the left of the cannon.
            level.Player.Position = new Vector2(cannon.Position.X - 300, level.Player.Position.Y);
            var shots = Play.Get<List<Shot>>(level, "enemy_shots");
            int frames = 0;
            for (; frames < 6 * 60 && shots.Count == 0; frames++)
            {
                Frame(level);
                // Each frame the cannon keeps its starting offset from the platform to within 1.5
                // px, so it is carried along.
                Assert.InRange(cannon.Position.X - platformX() - offset, -1.5f, 1.5f);
                least = Math.Min(least, platformX());
            }
            // 5 s, then the ball leaves on frame 10 of the fire animation, 0.5 s later.
            Assert.InRange(frames / 60f, 5.4f, 5.6f);
            // The platform went more than 100 px left of its start and then over 50 px back, so it
            // moved both ways while the cannon stayed on it.
            Assert.True(least < start - 100 && platformX() > least + 50);
        }

        [Fact]
        public void ACollectedGemScoresByKindAndFliesToThePlayer()
        {
            Level level = Load("gems", 3,
                "X.................................L.....",
                "..................................Q.....",
                "..............................G...I.....",
                ".....G........................1.........",
                "________________________________________");
            var following = Play.Get<List<IFollower>>(level, "followingGems");
            // After one frame, one coin has been collected for 30 points, and it is the only item
            // following the player.
            Frame(level);
            Assert.Equal(1, level.CoinsCollected);
            Assert.Equal(30, level.Score.CurrentPoints);
            Gem coin = (Gem)following.Single();
            float far = Vector2.Distance(coin.Position, ((IConsumer)level.Player).Position);
            Play.Run(level, 0.1);
            // Six frames later it is nearer the player, so it flies toward the player.
            Assert.True(Vector2.Distance(coin.Position, ((IConsumer)level.Player).Position) < far);
            Play.Run(level, 1);
            Assert.True(coin.Accepted);
            // Once accepted, it leaves followingGems.
            Assert.Empty(following);
            Global.currentKeyboardState = new KeyboardState(Keys.Right);
            Play.Run(level, 0.3);
            Global.currentKeyboardState = new KeyboardState();
            Assert.Equal(1, level.GemsCollected);
            Assert.Equal(2, level.PerlsCollected);
            // The short walk right collected one gem and two pearls, worth 3000 together.
            Assert.Equal(3030, level.Score.CurrentPoints);
            Assert.False(level.ReachedExit);
        }

        [Fact]
        public void CollectingTheLastGemPassesTheLevel()
        {
            Level level = Load("lastgem", 3,
                "X.......................................",
                "..........................1G............",
                "________________________________________");
            Frame(level);
            // With the last gem collected, one frame is enough to reach the exit.
            Assert.True(level.ReachedExit);
        }

        [Fact]
        public void PathObjectTurnsAtItsEnds()
        {
            Level level = Play.NewLevel(game, 2);
            // Level 2's fin: from x 400 to 700 and back at 30 px/s.
            AnyObject fin = Play.Get<List<AnyObject>>(Play.Get<List<Layer>>(level, "layers")[1], "objects").Single();
            var xs = new List<float>();
            // 21 s in all: 10 s out from 400 to 700 (300 px at 30 px/s), 10 s back, and 1 s on the
            // next way out.
            for (int i = 0; i < 21 * 60; i++)
            {
                Frame(level);
                xs.Add(Play.Get<Vector2>(fin, "Position").X);
                // Frame 660 is 11 s in, 1 s into the return, when the fin is drawn mirrored.
                if (xs.Count == 11 * 60)
                    Assert.Equal(SpriteEffects.FlipHorizontally, Play.Get<SpriteEffects>(fin, "flip"));
            }
            // Exact values of 700 and 400 show the path stops right at its ends, with no
            // overshoot.
            int atEnd = xs.IndexOf(700f);
            Assert.Equal(700f, xs.Max());
            Assert.Equal(400f, xs.Skip(atEnd).Min());
            Assert.True(xs.Last() > 400f && xs.Last() < 700f);
        }

        [Fact]
        public void APunchCircleHitsARectangleItReachesOrLiesIn()
        {
            var rectangle = new Rectangle(100, 100, 50, 50);
            // With radius 10, a centre inside the rectangle hits, and a centre 5 px left of its
            // left edge at x 100 reaches it. A centre 15 px away misses.
            Assert.True(new Circle(new Vector2(125, 125), 10).Intersects(rectangle));
            Assert.True(new Circle(new Vector2(95, 125), 10).Intersects(rectangle));
            Assert.False(new Circle(new Vector2(85, 125), 10).Intersects(rectangle));
        }

        [Fact]
        public void SwitchingSheetsKeepsTheFrameInsideTheNewSheet()
        {
            using (var texture = new Texture2D(game.GraphicsDevice, 8, 1))
            {
                var player = new AnimationPlayer();
                player.PlayAnimation(new SpriteSheet(texture, 0.1f, false, 8, 1, Point.Zero));
                player.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1)));
                // 1 s is ten frame times of 0.1 s. The 8-frame sheet doesn't loop, so it stays on
                // its last frame, 7.
                Assert.Equal(7, player.FrameIndex);
                // Frame 7 of 8 is seven eighths through: the last of four frames.
                player.SwitchAnimation(new SpriteSheet(texture, 0.1f, false, 4, 1, Point.Zero));
                Assert.Equal(3, player.FrameIndex);
            }
        }

        // The boss on a three-cell island, the player 1,700 px away at the exit.
        static string[] BossMap()
        {
            // The floor gaps at cells 8 and 12 cut out the island, cells 9 to 11, with the J on
            // cell 10. The 1 stands on cell 78 and the X on cell 80.
            return new[]
            {
                new string('.', 90),
                "..........J" + new string('.', 67) + "1.X.........",
                "________.___._" + new string('_', 76),
            };
        }

        Level Load(string name, int index, params string[] rows)
        {
            return Play.NewLevel(game, index, Play.Map("Characters" + name, index, rows));
        }

        static List<Enemy> Enemies(Level level)
        {
            return Play.Get<List<Enemy>>(level, "enemies");
        }

        static float Health(Player player)
        {
            return Play.Get<float>(player, "health");
        }

        // One frame: Run counts frames while i < seconds * 60.
        static void Frame(Level level)
        {
            Play.Run(level, 0.01);
        }

        // Ctrl held long enough for one shot, which leaves on the attack's sixth frame.
        static void Shoot(Level level)
        {
            Global.currentKeyboardState = new KeyboardState(Keys.LeftControl);
            Play.Run(level, 0.3);
            Global.currentKeyboardState = new KeyboardState();
        }
    }
}
