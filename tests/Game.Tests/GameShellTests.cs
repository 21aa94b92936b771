using System;
using System.IO;
using Microsoft.Xna.Framework;
using Xunit;

namespace TaldeRia.Tests
{
    [Collection("game")]
    public class GameShellTests
    {
        readonly MyGame game;

        public GameShellTests(GameFixture fixture)
        {
            game = fixture.Game;
        }

        [Fact]
        public void StartShowsLevelZeroWithItsOpeningDialog()
        {
            Color[] screen = Play.Render(game);
            // The narrator's bubble stands in the middle of the screen, below its text.
            Assert.Equal(new Color(0xFF, 0xF0, 0xC0), screen[290 * 800 + 230]);
        }
    }
}
