using FishHunter;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace FishHunter.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        private readonly GameFixture game;

        public StartTests(GameFixture fixture)
        {
            game = fixture;
        }

        [Fact]
        public void LogoGoesToStartAfterThreeSecondsAndStartOpensTheMenu()
        {
            game.Run(() =>
            {
                game.GoTo(GAME_STATES.LOGO);
                game.Seconds(2.5f);
                Assert.Equal(GAME_STATES.LOGO, game.States.CurrentState);
                game.Seconds(1.0f);
                game.Step(2);
                Assert.Equal(GAME_STATES.START, game.States.CurrentState);

                game.Tap(Keys.F1);
                game.Step(2);
                Assert.Equal(GAME_STATES.MENU, game.States.CurrentState);
            });
        }
    }
}
