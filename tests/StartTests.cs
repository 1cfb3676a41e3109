/*
 * Drives the running game through a shared fixture and checks the logo-to-start-to-menu flow and
 * the start screen's music. Each test resets the logo's clock, moves to the logo state, then
 * advances simulated seconds or frames and taps keys. It asserts on the current game state and on
 * MediaPlayer and audio-pool state.
 */
using FishHunter;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace FishHunter.Tests
{
    /// <summary>
    /// xUnit shares one GameFixture across this collection and runs its tests one at a time, so
    /// each test must set up the state it needs itself.
    /// </summary>
    [Collection("Game")]
    public class StartTests
    {
        private readonly GameFixture game;

        public StartTests(GameFixture fixture)
        {
            game = fixture;
        }

        /// <summary>
        /// The logo runs once per start; its clock is put back so a test sees it as at start.
        /// </summary>
        private void ShowTheLogoAgain()
        {
            // The clock is reset before GoTo so the logo counts from zero on its first frame.
            GameFixture.Set(game.State<StateLogo>(GAME_STATES.LOGO), "currentTimeSec", 0f);
            game.GoTo(GAME_STATES.LOGO);
        }

        [Fact]
        public void LogoGoesToStartAfterThreeSecondsAndStartOpensTheMenu()
        {
            game.Run(() =>
            {
                ShowTheLogoAgain();
                // 2.5 s is still under three seconds; another 1.0 s brings it to 3.5 s, and two
                // steps let the switch to START land.
                game.Seconds(2.5f);
                Assert.Equal(GAME_STATES.LOGO, game.States.CurrentState);
                game.Seconds(1.0f);
                game.Step(2);
                Assert.Equal(GAME_STATES.START, game.States.CurrentState);

                game.Tap(Keys.F1);
                // Two frames pass so the F1 tap is read and the menu state takes over.
                game.Step(2);
                Assert.Equal(GAME_STATES.MENU, game.States.CurrentState);
            });
        }

        [Fact]
        public void ASongPlaysAfterTheLogoAndTSwitchesIt()
        {
            game.Run(() =>
            {
                ShowTheLogoAgain();
                // Only reaching START matters here, not its timing, so stepping stops as soon as
                // it is reached.
                game.StepUntil(() => game.States.CurrentState == GAME_STATES.START);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                string first = GameObjectPool.Audio.CurrentSong;
                Assert.Contains(first, GameObjectPool.songs);

                // The next song is picked at random, so it may take a few presses to hear another.
                for (int i = 0; i < 20 && GameObjectPool.Audio.CurrentSong == first; i++)
                {
                    game.Tap(Keys.T);
                }
                // After 20 taps that all kept the first song, this assertion fails.
                Assert.NotEqual(first, GameObjectPool.Audio.CurrentSong);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);

                // A stopped or unloaded song starts again under its own name.
                string song = GameObjectPool.Audio.CurrentSong;
                // Stop then PlaySong, and unload then LoadSong, are two separate ways back to
                // playing the same song, and each is checked.
                GameObjectPool.Audio.StopSong();
                GameObjectPool.Audio.PlaySong(song, true);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                GameObjectPool.Audio.UnloadContentMusic();
                GameObjectPool.Audio.LoadSong(song, true);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                Assert.Equal(song, GameObjectPool.Audio.CurrentSong);
            });
        }
    }
}
