/*
 * Exercises game rules through xUnit facts: fish collision and eating, DNA unlocking, hi-score
 * order and persistence, list scrolling, state changes, controller edge detection, event
 * re-entrancy and HP bar glow pulses. Facts that touch sprites, the controller, events or content
 * run their bodies through the shared GameFixture's Run. The hi-score, list and state-manager
 * facts build their own objects directly. Because facts in one collection share a fixture, several
 * of them undo the shared species, event or state changes they make before returning.
 */
using System.Collections.Generic;
using System.IO;
using FishHunter;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace FishHunter.Tests
{
    /// <summary>
    /// xUnit runs facts in the same collection one at a time and hands each test class the same
    /// collection fixture.
    /// </summary>
    [Collection("Game")]
    public class RuleTests
    {
        private readonly GameFixture game;

        public RuleTests(GameFixture fixture)
        {
            game = fixture;
        }

        /// <summary>
        /// Spawns a fish from the shared sprite pool and overwrites its collision rectangle, so a
        /// fact decides overlap exactly.
        /// </summary>
        private static Fish Fish(FishSprites.SpeciesType type, Rectangle collision)
        {
            Fish fish = GameObjectPool.Sprites.SpawnFish(type, 0.5f, 1f);
            fish.CollRect = collision;
            return fish;
        }

        [Fact]
        public void FishCollideWhereTheyOverlapAndOnlyAHigherSpeciesEatsAnother()
        {
            game.Run(() =>
            {
                FishSprites sprites = GameObjectPool.Sprites;
                // Worked bounds: small covers x 100–160 and y 100–130. Overlapping covers 130–210
                // and 110–150, so they share 130–160 by 110–130. Inside covers 80–200 and 90–150,
                // enclosing small completely. Apart starts at x 300, past small's right edge.
                Fish small = Fish(FishSprites.SpeciesType.NORMAL, new Rectangle(100, 100, 60, 30));
                Fish overlapping = Fish(FishSprites.SpeciesType.SHARK, new Rectangle(130, 110, 80, 40));
                Fish inside = Fish(FishSprites.SpeciesType.SHARK, new Rectangle(80, 90, 120, 60));
                Fish apart = Fish(FishSprites.SpeciesType.SHARK, new Rectangle(300, 300, 80, 40));
                // A hit returns the second fish and a miss returns null, whether the rectangles
                // cross or one contains the other.
                Assert.Same(overlapping, sprites.checkCollisionFish2Fish(small, overlapping));
                Assert.Same(inside, sprites.checkCollisionFish2Fish(small, inside));
                Assert.Null(sprites.checkCollisionFish2Fish(small, apart));

                StatePlayCommon play = game.State<StatePlayCommon>(GAME_STATES.PLAY);
                // With the NORMAL fish first and a SHARK second the answer is true, swapping them
                // gives false, and two SHARKs give false, so equal species cannot eat each other.
                Assert.True(play.CanIEatYou(small, overlapping));
                Assert.False(play.CanIEatYou(overlapping, small));
                Assert.False(play.CanIEatYou(overlapping, apart));
            });
        }

        /// <summary>
        /// Wraps a freshly spawned fish in an event parameter dictionary. Body picks the variant
        /// the DNA goes to; Body 1 feeds normal.param[1] in the fact below.
        /// </summary>
        private static Dictionary<Events.PARAM_TYPE, object> Dna(FishSprites.SpeciesType type, int body)
        {
            Fish fish = GameObjectPool.Sprites.SpawnFish(type, 0.5f, 1f);
            fish.Body = body;
            return new Dictionary<Events.PARAM_TYPE, object> { { Events.PARAM_TYPE.FISH, fish } };
        }

        [Fact]
        public void DnaUnlocksAVariantWhenCompleteThenTheNextSpeciesThenFeedsTheHero()
        {
            game.Run(() =>
            {
                FishSprites sprites = GameObjectPool.Sprites;
                FishSprites.Species normal = sprites.GetSpecies(FishSprites.SpeciesType.NORMAL);
                FishSprites.Species hero = sprites.GetSpecies(FishSprites.SpeciesType.HERO);
                // Locks every NORMAL variant after the first and zeroes its DNA, plus NORMAL2 and
                // the hero, so counting starts from a known state whatever earlier facts did.
                for (int i = 1; i < normal.param.Count; i++)
                {
                    normal.param[i].Locked = true;
                    normal.param[i].DnaCollected = 0;
                }
                sprites.GetSpecies(FishSprites.SpeciesType.NORMAL2).Locked = true;
                hero.Locked = true;
                hero.param[0].DnaCollected = 0;

                FishSprites.SpeciesParams blake = normal.param[1];
                // Sends one event fewer than DnaAmount. If DnaAmount were 5, four events leave the
                // variant locked and the fifth unlocks it.
                for (int i = 1; i < blake.DnaAmount; i++)
                {
                    sprites.DNAGetEvent(Dna(FishSprites.SpeciesType.NORMAL, 1));
                }
                Assert.True(blake.Locked);
                sprites.DNAGetEvent(Dna(FishSprites.SpeciesType.NORMAL, 1));
                Assert.False(blake.Locked);
                Assert.Equal(blake.DnaAmount, blake.DnaCollected);
                // Completing a single variant is not enough to unlock the next species.
                Assert.True(sprites.GetSpecies(FishSprites.SpeciesType.NORMAL2).Locked);

                // A complete variant passes its DNA on to the hero.
                sprites.DNAGetEvent(Dna(FishSprites.SpeciesType.NORMAL, 1));
                // The variant's count stays capped at DnaAmount while the extra DNA goes to the
                // hero's first variant instead.
                Assert.Equal(blake.DnaAmount, blake.DnaCollected);
                Assert.Equal(1, hero.param[0].DnaCollected);

                // With variants 1, 2 and 3 unlocked, one Body 0 DNA event is enough to unlock
                // NORMAL2.
                normal.param[2].Locked = false;
                normal.param[3].Locked = false;
                sprites.DNAGetEvent(Dna(FishSprites.SpeciesType.NORMAL, 0));
                Assert.False(sprites.GetSpecies(FishSprites.SpeciesType.NORMAL2).Locked);

                // Puts the NORMAL variants and NORMAL2 back to locked with no DNA, so later facts
                // sharing the fixture see the starting state.
                for (int i = 1; i < normal.param.Count; i++)
                {
                    normal.param[i].Locked = true;
                    normal.param[i].DnaCollected = 0;
                }
                sprites.GetSpecies(FishSprites.SpeciesType.NORMAL2).Locked = true;
            });
        }

        [Fact]
        public void HiScoresKeepTheirOrderThroughSaveAndLoad()
        {
            HiScore table = new HiScore();
            // AddScore returns the insertion index, or -1 when the score is too low to enter. A
            // new table rejects 100 and places 8000 at index 4, so it already holds entries.
            Assert.Equal(-1, table.AddScore("Low", 100));
            Assert.Equal(0, table.AddScore("Top", 20000));
            Assert.Equal(4, table.AddScore("Fifth", 8000));

            // Round trip: save, load into a fresh table, save again, and require identical bytes.
            // The missing "Low" text confirms a rejected score is never stored.
            MemoryStream saved = new MemoryStream();
            table.Save(saved);
            HiScore loaded = new HiScore();
            loaded.Load(new MemoryStream(saved.ToArray()));
            MemoryStream again = new MemoryStream();
            loaded.Save(again);
            Assert.Equal(saved.ToArray(), again.ToArray());
            Assert.DoesNotContain("Low", System.Text.Encoding.UTF8.GetString(saved.ToArray()));

            // CmpPosition sorts by descending Score and moves null slots last: null, 20, 10
            // becomes 20, 10, null.
            HiScore.Position low = new HiScore.Position { Score = 10 }, high = new HiScore.Position { Score = 20 };
            List<HiScore.Position> slots = new List<HiScore.Position> { null, high, low };
            slots.Sort(new CmpPosition());
            Assert.Equal(new[] { high, low, null }, slots);
        }

        [Fact]
        public void AListScrolledPastItsWindowTellsTheSelectionsRowInIt()
        {
            ElementList list = new ElementList(10, 4);
            for (int i = 0; i < 5; i++)
            {
                list.Down();
            }
            // After five Down calls the window covers rows 2 through 5, and the selection sits at
            // its fourth row: RelativeIndex 3 is Index 5 minus From 2.
            Assert.Equal(new[] { 5, 2, 5, 3 }, new[] { list.Index, list.From, list.To, list.RelativeIndex });
        }

        /// <summary>
        /// Counts OnStart and Update calls. While Busy, it skips base.OnEnd, which the fact below
        /// uses to hold the manager in the outgoing state.
        /// </summary>
        private class Probe : GameState
        {
            public int Started, Updated;
            public bool Busy;

            public override void OnStart()
            {
                base.OnStart();
                Started++;
            }

            public override void OnEnd()
            {
                if (!Busy)
                {
                    base.OnEnd();
                }
            }

            public override void Update(float gt)
            {
                Updated++;
            }

            public override void Draw()
            {
            }
        }

        [Fact]
        public void AStateChangeWaitsUntilTheOutgoingStateHasFinished()
        {
            GameStateManager manager = new GameStateManager();
            Probe menu = new Probe(), play = new Probe();
            manager.Add(GAME_STATES.MENU, menu);
            manager.Add(GAME_STATES.PLAY, play);
            GameTime frame = new GameTime(System.TimeSpan.Zero, System.TimeSpan.FromSeconds(0.1));

            manager.ChangeState(GAME_STATES.MENU);
            // The first Update starts MENU but does not update it in that same frame.
            manager.Update(frame);
            Assert.Equal(1, menu.Started);
            Assert.Equal(0, menu.Updated);

            menu.Busy = true;
            // Requested while MENU is busy, so the manager stays in MENU and keeps updating it.
            manager.ChangeState(GAME_STATES.PLAY, GAME_STATES.HISCORE);
            manager.Update(frame);
            Assert.Equal(GAME_STATES.MENU, manager.CurrentState);
            Assert.Equal(1, menu.Updated);

            menu.Busy = false;
            // Once Busy is cleared, the base OnEnd runs. The next Update switches to PLAY, records
            // MENU as LastState, and starts PLAY without updating it.
            menu.OnEnd();
            manager.Update(frame);
            Assert.Equal(GAME_STATES.PLAY, manager.CurrentState);
            Assert.Equal(GAME_STATES.MENU, manager.LastState);
            Assert.Equal(1, play.Started);
            Assert.Equal(0, play.Updated);
        }

        [Fact]
        public void ControllerTellsNewAndHeldPressesAndReleasesApart()
        {
            game.Run(() =>
            {
                ScriptedPad pad = new ScriptedPad();
                ButtonStateExt[] seen = new ButtonStateExt[4];
                for (int frame = 0; frame < 4; frame++)
                {
                    if (frame < 2)
                    {
                        // Player two (index 1) pushes the left stick to -0.5, the left trigger to
                        // 0.2, the right trigger to 0.9 and holds A. The stick and right trigger
                        // must read like A, while the 0.2 left trigger stays unpressed.
                        pad.States[1] = new GamePadState(new Vector2(-0.5f, 0), Vector2.Zero, 0.2f, 0.9f, Buttons.A);
                    }
                    else
                    {
                        pad.States[1] = new GamePadState();
                    }
                    pad.Update(GameFixture.FrameTime);
                    seen[frame] = pad.getButtonState(PlayerIndex.Two, Buttons.A);
                    Assert.Equal(seen[frame], pad.getButtonState(PlayerIndex.Two, Buttons.LeftThumbstickLeft));
                    Assert.Equal(seen[frame], pad.getButtonState(PlayerIndex.Two, Buttons.RightTrigger));
                    Assert.Equal(ButtonStateExt.Released_Hold, pad.getButtonState(PlayerIndex.Two, Buttons.LeftTrigger));
                    Assert.Equal(ButtonStateExt.Released_Hold, pad.getButtonState(PlayerIndex.One, Buttons.A));
                }
                // Two pressed frames then two released frames give new, held, new release, held
                // release.
                Assert.Equal(new[] { ButtonStateExt.Pressed_New, ButtonStateExt.Pressed_Hold, ButtonStateExt.Released_New, ButtonStateExt.Released_Hold }, seen);
            });
        }

        [Fact]
        public void KeyboardReachesTheGamesPadAsPlayerOne()
        {
            game.Run(() =>
            {
                game.GoTo(GAME_STATES.MENU);
                // Enter and Left must show up as player one's A and left-stick-left on the next
                // step, with player two untouched.
                game.Hold(Keys.Enter);
                game.Hold(Keys.Left);
                game.Step();
                Assert.True(GameObjectPool.ctrl.IsButtonState(PlayerIndex.One, Buttons.A, ButtonStateExt.Pressed_New));
                Assert.True(GameObjectPool.ctrl.IsButtonState(PlayerIndex.One, Buttons.LeftThumbstickLeft, ButtonStateExt.Pressed_New));
                Assert.False(GameObjectPool.ctrl.IsButtonState(PlayerIndex.Two, Buttons.A, ButtonStateExt.Pressed));
                game.Release(Keys.Enter);
                game.Release(Keys.Left);
                game.Step();
                Assert.True(GameObjectPool.ctrl.IsButtonState(PlayerIndex.One, Buttons.A, ButtonStateExt.Released_New));
                // Returns to the menu so later facts start from the same state.
                game.GoTo(GAME_STATES.MENU);
            });
        }

        [Fact]
        public void HandlersMayRaiseAndClearEventsWhileOneIsRaised()
        {
            game.Run(() =>
            {
                List<string> calls = new List<string>();
                // This handler clears every FART handler and raises GAME_OVER while FART is still
                // being dispatched.
                Events.Add(new Event(Event.EventType.FART, () =>
                {
                    calls.Add("first");
                    Events.ClearHandlers(Event.EventType.FART);
                    Events.RaiseEvent(Event.EventType.GAME_OVER, null);
                }));
                Events.Add(new Event(Event.EventType.FART, p => calls.Add("second")));
                Events.Add(new Event(Event.EventType.GAME_OVER, () => calls.Add("nested")));

                // The first raise still reaches the second handler after the clear, with the
                // nested GAME_OVER in between. The second raise, with null parameters, finds no
                // handlers left, so the expected calls are first, nested, second.
                Events.RaiseEvent(Event.EventType.FART, new Dictionary<Events.PARAM_TYPE, object>());
                Events.RaiseEvent(Event.EventType.FART, null);
                // Removes the GAME_OVER handler so it cannot fire in later facts.
                Events.ClearHandlers(Event.EventType.GAME_OVER);
                Assert.Equal(new[] { "first", "nested", "second" }, calls);
            });
        }

        [Fact]
        public void APulseGlowFlashesOnceAndRestartsOnlyWhenFinished()
        {
            game.Run(() =>
            {
                HPBar bar = new HPBar(Config.content, "bar", "bar_frame", "bar_glow", HPBar.GlowType.PULSE,
                    HPBar.GlowOn.MANUAL, 1f, 1f, Color.White, Color.Black, Color.White, 1f);
                // Reads the bar's glow pulser through the fixture's Get helper to watch its color.
                Pulser glow = GameFixture.Get<Pulser>(bar, "glowPulser");
                // Without GlowStart in MANUAL mode, the glow stays dark.
                bar.Update(0.5f);
                Assert.Equal(0, glow.pulserColor.R);

                bar.GlowStart();
                bar.Update(0.5f);
                Assert.Equal(255, glow.pulserColor.R);
                // A second GlowStart mid-pulse does not restart it. After 0.25 s more, red is
                // about halfway down, and 0.5 s later the pulse has finished at 0.
                bar.GlowStart();
                bar.Update(0.25f);
                Assert.InRange(glow.pulserColor.R, 120, 135);
                bar.Update(0.5f);
                Assert.True(glow.Finished);
                Assert.Equal(0, glow.pulserColor.R);

                // Once finished, GlowStart restarts the pulse, so 0.25 s later red is about
                // halfway up again.
                bar.GlowStart();
                bar.Update(0.25f);
                Assert.InRange(glow.pulserColor.R, 120, 135);
            });
        }
    }
}
