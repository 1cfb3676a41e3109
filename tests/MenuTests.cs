/*
 * Drives the main menu and the screens it opens through the shared game fixture: each test presses
 * keys, steps frames, then checks the current game state and private fields that the fixture reads
 * by name. Open and BackToMenu pair up, so a screen is entered from a fresh menu and left with B,
 * and the next test finds the game back at the menu. ExitEndsTheGame does not return to the menu.
 * Tests that touch shared data put it back before they finish, such as catalogue unlocks and DNA
 * counts. Region copies a 14 by 20 block out of the rendered screen so that two frames can be
 * compared pixel for pixel.
 */
using System.Collections.Generic;
using System.IO;
using FishHunter;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace FishHunter.Tests
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel. The fixture handed to the constructor
    /// keeps game state from one test to the next, which is why every test returns the game to a
    /// known screen.
    /// </summary>
    [Collection("Game")]
    public class MenuTests
    {
        private readonly GameFixture game;

        public MenuTests(GameFixture fixture)
        {
            game = fixture;
        }

        /// <summary>
        /// Going to the menu first makes the item number mean the same entry whatever screen was
        /// left open before. The tests use these items: 4 aquarium, 5 catalogue, 6 hi scores, 7
        /// help, 8 credits.
        /// </summary>
        private void Open(int item, GAME_STATES expected)
        {
            game.GoTo(GAME_STATES.MENU);
            game.ChooseMenuItem(item);
            game.StepUntil(() => game.States.CurrentState == expected);
        }

        /// <summary>
        /// B is the back key on each screen opened here. Waiting for MENU means the caller's next
        /// step never starts in the middle of a transition.
        /// </summary>
        private void BackToMenu()
        {
            game.Tap(Keys.B);
            game.StepUntil(() => game.States.CurrentState == GAME_STATES.MENU);
        }

        [Fact]
        public void TrialMenuOffersTheFullVersionAndTheBuyScreenStaysInTrial()
        {
            // Items 1 to 4 (Evolve, Coop, Death Match, Aquarium in the other tests) belong to the
            // full version, so in trial mode each of them must keep the menu and raise the buy
            // bar.
            game.RunInTrial(true, () =>
            {
                game.GoTo(GAME_STATES.MENU);
                StateMenu menu = game.State<StateMenu>(GAME_STATES.MENU);
                for (int item = 1; item <= 4; item++)
                {
                    // Clearing the bar before each item means that an active bar found afterwards
                    // was raised by this item, not left over from the previous pass.
                    GameFixture.Set(menu, "buyBar", null);
                    game.ChooseMenuItem(item);
                    game.Step(2);
                    Assert.Equal(GAME_STATES.MENU, game.States.CurrentState);
                    Assert.True(GameFixture.Get<InfoBar>(menu, "buyBar").IsActive);
                }

                // With the bar up, Y leads to the buy screen.
                game.Tap(Keys.Y);
                game.StepUntil(() => game.States.CurrentState == GAME_STATES.BUY_SCREEN);
                // X on the buy screen must not end trial mode, and three frames later the buy
                // screen is still current.
                game.Tap(Keys.X);
                game.Step(3);
                Assert.True(Guide.IsTrialMode);
                Assert.Equal(GAME_STATES.BUY_SCREEN, game.States.CurrentState);
                BackToMenu();
            });
        }

        [Fact]
        public void AKeyHeldForSeveralFramesActsOnce()
        {
            game.Run(() =>
            {
                game.GoTo(GAME_STATES.MENU);
                SMenu menu = GameFixture.Get<SMenu>(game.State<StateMenu>(GAME_STATES.MENU), "menu");
                menu.SetIndex(0);
                // Five held frames move the cursor from 0 to 1 only, so the menu acts on the press
                // itself and not once per held frame.
                game.Hold(Keys.Down);
                game.Step(5);
                game.Release(Keys.Down);
                game.Step();
                Assert.Equal(1, menu.GetIndex);

                // Enter on Single, held on into the catalogue, does not also pick its first fish.
                GameFixture.Get<ElementList>(game.State<StateFishCatalog>(GAME_STATES.CATALOG), "index")?.SetIndex(0);
                // Index 0 is Single, which opens the catalogue in select mode.
                menu.SetIndex(0);
                game.Hold(Keys.Enter);
                game.StepUntil(() => game.States.CurrentState == GAME_STATES.CATALOG);
                game.Step(5);
                game.Release(Keys.Enter);
                game.Step();
                Assert.Equal(GAME_STATES.CATALOG, game.States.CurrentState);
                // SelectMode tells the catalogue opened by Single apart from the browse-only one
                // opened by item 5, which the Fishopedia test checks.
                Assert.True(game.State<StateFishCatalog>(GAME_STATES.CATALOG).SelectMode);
                BackToMenu();
            });
        }

        [Fact]
        public void HelpTurnsItsThreePagesAndGoesBack()
        {
            game.Run(() =>
            {
                Open(7, GAME_STATES.HELP);
                ElementList page = GameFixture.Get<ElementList>(game.State<StateHelp>(GAME_STATES.HELP), "page");
                // Three taps of A on the first page leave it at 0, so the page list stops at its
                // ends instead of wrapping.
                game.Tap(Keys.A, Keys.A, Keys.A);
                Assert.Equal(0, page.Index);
                game.Tap(Keys.D);
                Assert.Equal(1, page.Index);
                // Three more taps of D from page 1 stop at 2, the last of three pages.
                game.Tap(Keys.D, Keys.D, Keys.D);
                Assert.Equal(2, page.Index);
                game.Tap(Keys.A);
                Assert.Equal(1, page.Index);
                BackToMenu();
            });
        }

        [Fact]
        public void CreditsOpenFromTheMenuAndGoBack()
        {
            game.Run(() =>
            {
                Open(8, GAME_STATES.CREDITS);
                // Half a second lets the credits screen run some updates before B is tested.
                game.Seconds(0.5f);
                BackToMenu();
            });
        }

        [Fact]
        public void ExitEndsTheGame()
        {
            game.Run(() =>
            {
                // The fixture is shared, so a flag left set by earlier code would make the
                // assertion pass without the exit item doing anything.
                game.ExitRequested = false;
                game.GoTo(GAME_STATES.MENU);
                game.ChooseMenuItem(9);
                Assert.True(game.ExitRequested);
            });
        }

        [Fact]
        public void AquariumFishSwimUntilB()
        {
            // The aquarium is blocked in trial mode, as the first test shows.
            game.RunInTrial(false, () =>
            {
                Open(4, GAME_STATES.AQUARIUM);
                // One second gives the aquarium time to fill fishPool before fishPool[0] is read.
                game.Seconds(1f);
                Fish fish = GameObjectPool.fishPool[0];
                Vector2 start = fish.Position;
                game.Step(5);
                Assert.NotEqual(start, fish.Position);
                BackToMenu();
            });
        }

        [Fact]
        public void FishopediaMovesThroughTheCatalogueAndShowsDnaProgressOfLockedFish()
        {
            game.Run(() =>
            {
                // param[1] of the NORMAL species is taken as the catalogue's second slot. It is
                // locked with no DNA so that its label shows a DNA count that can change.
                FishSprites.SpeciesParams blake = GameObjectPool.Sprites.GetSpecies(FishSprites.SpeciesType.NORMAL).param[1];
                blake.Locked = true;
                blake.DnaCollected = 0;
                Open(5, GAME_STATES.CATALOG);
                StateFishCatalog catalog = game.State<StateFishCatalog>(GAME_STATES.CATALOG);
                Assert.False(catalog.SelectMode);
                ElementList cursor = GameFixture.Get<ElementList>(catalog, "index");
                // The cursor keeps its index from earlier visits, so it is walked back to 0 first.
                while (cursor.Index > 0)
                {
                    game.Tap(Keys.Left);
                }
                // Two Rights from 0 reach 2 and one Left returns to 1, which shows that both
                // directions move one slot per tap.
                game.Tap(Keys.Right, Keys.Right);
                Assert.Equal(2, cursor.Index);
                game.Tap(Keys.Left);
                Assert.Equal(1, cursor.Index);

                // (35, 40) from the slot's position is where the count is sampled.
                Vector2 label = GameFixture.Get<List<StateFishCatalog.Selection>>(catalog, "select")[1].Position + new Vector2(35, 40);
                Color[] before = Region(label);
                // Going from 0 to 7 DNA and drawing one frame must redraw the count, so the same
                // block of pixels differs.
                blake.DnaCollected = 7;
                game.Step();
                Assert.NotEqual(before, Region(label));
                // Restored so that later tests see the catalogue as it was.
                blake.DnaCollected = 0;
                BackToMenu();
            });
        }

        /// <summary>
        /// The pixels of the DNA count that the catalogue draws at a slot's label.
        /// </summary>
        private Color[] Region(Vector2 topLeft)
        {
            // The screen array is row-major, ScreenWidth pixels per row.
            Color[] screen = game.Screen();
            List<Color> region = new List<Color>();
            for (int y = 0; y < 20; y++)
            {
                for (int x = 0; x < 14; x++)
                {
                    // With topLeft (100, 50), the block's pixel at x 3, y 2 is read from index 52
                    // × ScreenWidth + 103.
                    region.Add(screen[((int)topLeft.Y + y) * Config.ScreenWidth + (int)topLeft.X + x]);
                }
            }
            return region.ToArray();
        }

        [Fact]
        public void HiScoresPlaceANewScoreInOrderKeepFifteenAndGoBack()
        {
            game.Run(() =>
            {
                StateHiScore hiScores = game.State<StateHiScore>(GAME_STATES.HISCORE);
                // SetScore places the entry by score, and LastPos records the rank it landed on,
                // which must be within the fifteen kept places.
                hiScores.SetScore("Tester", 5050);
                int rank = GameFixture.Get<int>(hiScores, "LastPos");
                Assert.InRange(rank, 0, 14);

                MemoryStream saved = new MemoryStream();
                // The stream is read back as a count followed by that many name and score pairs,
                // so this test also fixes the save layout.
                hiScores.Save(saved);
                saved.Position = 0;
                BinaryReader table = new BinaryReader(saved);
                Assert.Equal(15, table.ReadInt32());
                // Starting from int.MaxValue lets the first entry pass. Each later score must be
                // no higher than the one above it.
                int last = int.MaxValue;
                for (int i = 0; i < 15; i++)
                {
                    string name = table.ReadString();
                    int score = table.ReadInt32();
                    Assert.True(score <= last);
                    last = score;
                    // The entry at the recorded rank must be the one just added.
                    if (i == rank)
                    {
                        Assert.Equal("Tester", name);
                        Assert.Equal(5050, score);
                    }
                }

                // The table sits in the safe area, a 5 percent margin on each side.
                Assert.Equal(new Rectangle(64, 36, 1152, 648), new Rectangle(Config.SafeAreaLeft, Config.SafeAreaTop, Config.SafeAreaWidth, Config.SafeAreaHeight));
                Open(6, GAME_STATES.HISCORE);
                // Enter does not close the table opened from the menu; only B, in BackToMenu,
                // does.
                game.Tap(Keys.Enter);
                game.Step(2);
                Assert.Equal(GAME_STATES.HISCORE, game.States.CurrentState);
                BackToMenu();
            });
        }
    }
}
