/*
 * Exercises single-player play: picking a fish in the catalogue, eating and growing, dying,
 * Evolve's move to the hi-score table, collisions across grid cells, pause, blood left by eaten
 * fish, star particles, fish schools, meal combos, and saving and reloading in the full version.
 * Fish are placed directly on or near the player and the frame is stepped until contact settles.
 * Vulnerable is called first, because a freshly spawned player cannot be hurt. Die clears the fish
 * pool afterwards so the same shark cannot kill the respawned player. Tests that change species
 * unlocks or environment variables put them back at the end. The save test points XDG_DATA_HOME at
 * a new temporary folder, so the file it writes can be found and removed.
 */
using System.IO;
using FishHunter;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace FishHunter.Tests
{
    [Collection("Game")]
    public class PlayTests
    {
        private readonly GameFixture game;

        public PlayTests(GameFixture fixture)
        {
            game = fixture;
        }

        /// <summary>
        /// Read on each use, so it returns whatever player the PLAY state holds at that moment.
        /// </summary>
        private Player ThePlayer => GameFixture.Get<Player>(game.States.getState(GAME_STATES.PLAY), "player");

        /// <summary>
        /// Waits until the player can be hurt again after spawning.
        /// </summary>
        private Player Vulnerable()
        {
            Player player = ThePlayer;
            // The first step comes before the check, so at least one frame has run since the
            // caller's last action.
            game.StepWith(1);
            while (player.Invulnerable)
            {
                game.StepWith(1);
            }
            return player;
        }

        /// <summary>
        /// Puts fish of the given sizes on the player, one after the other, until it has eaten
        /// them all.
        /// </summary>
        private void Eat(params float[] sizes)
        {
            Player player = Vulnerable();
            foreach (float size in sizes)
            {
                // The offset (4, 3) puts the fish on top of the player, so contact happens on the
                // next frames.
                Fish prey = GameFixture.Place(FishSprites.SpeciesType.NORMAL, size, player.Position + new Vector2(4, 3));
                // Up to ten frames are allowed. The fish stops being Active once it is eaten,
                // which the assertion then requires.
                for (int i = 0; i < 10 && prey.Active; i++)
                {
                    game.StepWith(1, prey);
                }
                Assert.False(prey.Active);
            }
        }

        private void Die()
        {
            Player player = Vulnerable();
            Fish shark = GameFixture.Place(FishSprites.SpeciesType.SHARK, 1.2f, player.Position + new Vector2(4, 3));
            for (int i = 0; i < 10 && !player.isDeath; i++)
            {
                game.StepWith(1, shark);
            }
            Assert.True(player.isDeath);
            GameObjectPool.fishPool.Clear();
        }

        [Fact]
        public void SingleGamePicksAnUnlockedFishEatsSmallerOnesAndDiesOnABiggerOne()
        {
            game.RunInTrial(true, () =>
            {
                // NORMAL's second fish is locked so that the catalogue has a slot that cannot be
                // picked.
                GameObjectPool.Sprites.GetSpecies(FishSprites.SpeciesType.NORMAL).param[1].Locked = true;
                // As an earlier Evolve game leaves it.
                game.State<StatePlay>(GAME_STATES.PLAY).EvolveMode = true;
                game.GoTo(GAME_STATES.MENU);

                game.ChooseMenuItem(0);
                game.StepUntil(() => game.States.CurrentState == GAME_STATES.CATALOG);
                // Choosing Single must clear EvolveMode left by an earlier game.
                Assert.False(game.State<StatePlay>(GAME_STATES.PLAY).EvolveMode);
                ElementList cursor = GameFixture.Get<ElementList>(game.State<StateFishCatalog>(GAME_STATES.CATALOG), "index");
                while (cursor.Index > 0)
                {
                    game.Tap(Keys.Left);
                }
                // Right moves to the locked slot 1; Enter there must leave the game in the
                // catalogue.
                game.Tap(Keys.Right, Keys.Enter);
                game.Step(3);
                Assert.Equal(GAME_STATES.CATALOG, game.States.CurrentState);
                // Back on slot 0, which is unlocked, Enter starts play with that fish, Body 0.
                game.Tap(Keys.Left, Keys.Enter);
                game.StepUntil(() => game.States.CurrentState == GAME_STATES.PLAY);

                Player player = ThePlayer;
                Assert.Equal(FishSprites.SpeciesType.NORMAL, player.playerFish.type);
                Assert.Equal(0, player.playerFish.Body);
                // One 0.2 fish gives points but no level. The second raises the level to 2 and the
                // size above 0.35.
                Eat(0.2f);
                Assert.True(player.Score > 0);
                Assert.Equal(1, player.GetLevel);
                Eat(0.2f);
                Assert.Equal(2, player.GetLevel);
                Assert.True(player.Size > 0.35f);

                Die();
                // Enter after a death restarts the same player object: alive again with the score
                // back to 0.
                game.Tap(Keys.Enter);
                Assert.False(player.isDeath);
                Assert.Equal(0, player.Score);

                Die();
                // Four seconds after a death in Single the game is still in PLAY, whereas the
                // Evolve test below moves on to the hi scores by itself.
                game.Seconds(4f);
                Assert.Equal(GAME_STATES.PLAY, game.States.CurrentState);
                game.Tap(Keys.B);
                game.StepUntil(() => game.States.CurrentState == GAME_STATES.MENU);
            });
        }

        [Fact]
        public void EvolveGrowsIntoTheNextFishAndADeathEntersTheHiScores()
        {
            game.RunInTrial(false, () =>
            {
                FishSprites.Species normal = GameObjectPool.Sprites.GetSpecies(FishSprites.SpeciesType.NORMAL);
                // Unlocked so that Evolve can grow the player into NORMAL's second fish, Body 1.
                normal.param[1].Locked = false;
                game.GoTo(GAME_STATES.MENU);

                // Item 1 goes straight into play without the catalogue.
                game.ChooseMenuItem(1);
                game.StepUntil(() => game.States.CurrentState == GAME_STATES.PLAY);
                Player player = ThePlayer;
                Assert.Equal(0, player.playerFish.Body);

                Eat(0.2f, 0.2f);
                Assert.Equal(2, player.GetLevel);
                Assert.Equal(1, player.playerFish.Body);

                // A size-1 ANGEL is placed on the level 2 player. Five frames later the score must
                // be above 1000; the pool is passed as a copy taken before the steps.
                GameFixture.Place(FishSprites.SpeciesType.ANGEL, 1f, player.Position + new Vector2(4, 3));
                game.StepWith(5, GameObjectPool.fishPool.ToArray());
                int score = player.Score;
                Assert.True(score > 1000);

                Die();
                game.StepUntil(() => game.States.CurrentState == GAME_STATES.HISCORE);
                MemoryStream table = new MemoryStream();
                // The table is saved to memory and searched for the player's name as UTF-8 text,
                // because Save writes names as strings.
                game.State<StateHiScore>(GAME_STATES.HISCORE).Save(table);
                Assert.Contains(player.Name, System.Text.Encoding.UTF8.GetString(table.ToArray()));
                normal.param[1].Locked = true;
            });
        }

        [Fact]
        public void AFishReachingIntoTheTopLeftCellOfTheCollisionGridMeetsThePlayerThere()
        {
            game.Run(() =>
            {
                game.GoTo(GAME_STATES.PLAY);
                Player player = Vulnerable();
                // Cells are 320 by 180: the player is in cell (0,0), the shark's centre in (1,0).
                player.Position = new Vector2(270, 90);
                // The shark's centre lies in cell (1,0), but its body reaches back over the border
                // to the player at x 270, so contact must be found across cells.
                Fish shark = GameFixture.Place(FishSprites.SpeciesType.SHARK, 1.2f, new Vector2(330, 90));
                for (int i = 0; i < 10 && !player.isDeath; i++)
                {
                    game.StepWith(1, shark);
                }
                Assert.True(player.isDeath);
                game.GoTo(GAME_STATES.MENU);
            });
        }

        [Fact]
        public void StartPausesPlayAndResumesIt()
        {
            game.Run(() =>
            {
                game.GoTo(GAME_STATES.PLAY);
                Fish fish = GameFixture.Place(FishSprites.SpeciesType.NORMAL, 0.2f, new Vector2(200, 100));
                // A speed of 60 makes movement over a few frames large enough to see.
                fish.Speed = 60;
                // F1 stands for Start: the first tap pauses, and the second resumes.
                game.Tap(Keys.F1);
                Vector2 paused = fish.Position;
                game.Step(5);
                Assert.Equal(paused, fish.Position);
                game.Tap(Keys.F1);
                game.Step(2);
                Assert.NotEqual(paused, fish.Position);
                game.GoTo(GAME_STATES.MENU);
            });
        }

        [Fact]
        public void EatenFishBleedWhereItWasUntilTheBloodIsOld()
        {
            game.Run(() =>
            {
                game.GoTo(GAME_STATES.PLAY);
                Player player = Vulnerable();
                // An extra frame makes sure the screen captured below was drawn with the player in
                // place.
                game.StepWith(1);
                // Eat will put the prey at this offset, so the blood is looked for around it.
                Point at = (player.Position + new Vector2(4, 3)).ToPoint();
                Assert.Equal(0, RedPixelsAround(at));
                Eat(0.3f);
                Assert.True(RedPixelsAround(at) > 50);
                // 1.8 seconds converted to frames; for example, a 0.02 s frame time gives 90
                // frames.
                game.StepWith((int)(1.8f / GameFixture.FrameTime));
                Assert.Equal(0, RedPixelsAround(at));
                game.GoTo(GAME_STATES.MENU);
            });
        }

        private int RedPixelsAround(Point at)
        {
            Color[] screen = game.Screen();
            int red = 0;
            // Scans a 120 by 120 square centred on the point.
            for (int y = at.Y - 60; y < at.Y + 60; y++)
            {
                for (int x = at.X - 60; x < at.X + 60; x++)
                {
                    Color c = screen[y * Config.ScreenWidth + x];
                    // A pixel counts as red when R is above 60 and more than twice both G and B.
                    // For example, (200, 80, 90) counts, but (200, 110, 50) does not, since 2 ×
                    // 110 = 220.
                    if (c.R > 60 && c.R > 2 * c.G && c.R > 2 * c.B)
                    {
                        red++;
                    }
                }
            }
            return red;
        }

        [Fact]
        public void StarsKeepTheirSize()
        {
            game.Run(() =>
            {
                StarParticleSystem stars = GameFixture.Get<StarParticleSystem>(game.State<StatePlay>(GAME_STATES.PLAY), "stars");
                for (int i = 0; i < 10; i++)
                {
                    // Ten particles at zero position and velocity; each must keep one size for its
                    // whole life.
                    stars.AddParticle(Vector3.Zero, Vector3.Zero);
                }
                foreach (object star in GameFixture.Get<System.Collections.IList>(stars, "particles"))
                {
                    Assert.Equal(GameFixture.Get<float>(star, "StartSize"), GameFixture.Get<float>(star, "EndSize"));
                }
            });
        }

        [Fact]
        public void AFishSchoolSwimsTheLeadersWay()
        {
            game.Run(() =>
            {
                game.GoTo(GAME_STATES.PLAY);
                StatePlay play = game.State<StatePlay>(GAME_STATES.PLAY);
                // A school is one spawn in about thirty of small fish.
                for (int i = 0; i < 1000 && GameObjectPool.fishPool.Count < 2; i++)
                {
                    // Each try starts from an empty pool, and the timer at -1 lets SpawnFish spawn
                    // right away. Up to 1000 tries are made until one spawn yields at least two
                    // fish.
                    GameObjectPool.fishPool.Clear();
                    GameFixture.Set(play, "SpawnTimer", -1f);
                    play.SpawnFish(20, ThePlayer, 0.2f, 0.3f);
                }
                // A school holds 7 to 12 fish, and each fish must face the same way as the first.
                Assert.InRange(GameObjectPool.fishPool.Count, 7, 12);
                foreach (Fish fish in GameObjectPool.fishPool)
                {
                    Assert.Equal(GameObjectPool.fishPool[0].Turn, fish.Turn);
                }
                game.GoTo(GAME_STATES.MENU);
            });
        }

        [Fact]
        public void MealsInTwoSecondsRaiseTheComboAndEnoughMealsGrowThePlayer()
        {
            game.Run(() =>
            {
                game.GoTo(GAME_STATES.PLAY);
                Player player = ThePlayer;
                int grown = 0;
                // Counts PLAYER_GROW events, so growth is checked as an event and not only as a
                // level.
                Events.Add(new Event(Event.EventType.PLAYER_GROW, () => grown++));
                Fish prey = GameFixture.Place(FishSprites.SpeciesType.NORMAL, 0.2f, new Vector2(-500, 0));

                // Two meals of 10 within two seconds score 10 + 20 = 30, so the second is doubled.
                // They also reach level 2 and fire one grow event.
                player.Feed(prey, 10, true);
                player.Feed(prey, 10, true);
                Assert.Equal(30, player.Score);
                Assert.Equal(2, player.GetLevel);
                Assert.Equal(1, grown);

                // Waiting 2.1 seconds breaks the combo, so the next two meals again score 10 + 20,
                // bringing the total to 60.
                game.StepWith((int)(2.1f / GameFixture.FrameTime));
                player.Feed(prey, 10, true);
                player.Feed(prey, 10, true);
                Assert.Equal(60, player.Score);
                Assert.Equal(2, player.GetLevel);
                // The fifth meal overall reaches level 3 and fires the second grow event.
                player.Feed(prey, 10, true);
                Assert.Equal(3, player.GetLevel);
                Assert.Equal(2, grown);
                game.GoTo(GAME_STATES.MENU);
            });
        }

        [Fact]
        public void LeavingPlayInTheFullVersionSavesAndALoadRestoresUnlocksAndHiScores()
        {
            // A new folder for each run keeps this test's save apart from any other.
            string folder = Path.Combine(Path.GetTempPath(), "fishhunter-save-" + System.Guid.NewGuid());
            string before = System.Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            // The test expects the save file under this variable's folder, as the File.Exists
            // check shows.
            System.Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            try
            {
                game.RunInTrial(false, () =>
                {
                    // F1 on the start screen leads to the menu, after which the save device must
                    // be ready.
                    game.GoTo(GAME_STATES.START);
                    game.Tap(Keys.F1);
                    game.StepUntil(() => game.States.CurrentState == GAME_STATES.MENU);
                    game.Step(2);
                    Assert.True(GameObjectPool.DeviceReady);

                    // Unlocking NORMAL's fourth fish with 3 DNA and adding a score gives the save
                    // something to carry.
                    FishSprites.SpeciesParams nico = GameObjectPool.Sprites.GetSpecies(FishSprites.SpeciesType.NORMAL).param[3];
                    nico.Locked = false;
                    nico.DnaCollected = 3;
                    StateHiScore hiScores = game.State<StateHiScore>(GAME_STATES.HISCORE);
                    hiScores.SetScore("Saved", 9990);
                    // Entering and then leaving play is what writes the file.
                    game.GoTo(GAME_STATES.PLAY);
                    game.GoTo(GAME_STATES.MENU);
                    game.Step(2);
                    Assert.True(File.Exists(Path.Combine(folder, "Fish Hunter", GameObjectPool.SAVE_NAME)));

                    // These changes come after the save, so a reload must undo them.
                    nico.Locked = true;
                    nico.DnaCollected = 0;
                    hiScores.SetScore("Unsaved", 9995);
                    // ReLoad reads the file back. The unlock and the DNA count return, "Saved" is
                    // in the table, and "Unsaved" is gone, which shows that the reload replaced
                    // the table in memory.
                    GameObjectPool.ReLoad();
                    game.Step(2);
                    Assert.False(nico.Locked);
                    Assert.Equal(3, nico.DnaCollected);
                    MemoryStream table = new MemoryStream();
                    hiScores.Save(table);
                    string names = System.Text.Encoding.UTF8.GetString(table.ToArray());
                    Assert.Contains("Saved", names);
                    Assert.DoesNotContain("Unsaved", names);
                    // Locked again so that later tests start with this fish locked.
                    nico.Locked = true;
                });
            }
            finally
            {
                // Runs even when an assertion fails, so later tests see the original variable and
                // no leftover folder.
                System.Environment.SetEnvironmentVariable("XDG_DATA_HOME", before);
                // The save device still points at the folder removed here.
                GameObjectPool.DeviceReady = false;
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
        }
    }
}
