using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using FishHunter;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace FishHunter.Tests
{
    /// <summary>
    /// One game for the whole run, on a thread of its own (its GL context lives there). Tests hand
    /// their bodies to that thread with Run and step the game frame by frame, 1/30 s of game time
    /// each, through Game.RunOneFrame. Keys reach Keyboard.GetState as the platform would put them
    /// there.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        public const float FrameTime = 1f / 30f;

        private readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        private readonly Thread thread;
        private List<Keys> keys;
        private Action pumpEvents;
        private readonly FieldInfo accumulated = typeof(Microsoft.Xna.Framework.Game).GetField("_accumulatedElapsedTime", BindingFlags.NonPublic | BindingFlags.Instance);

        public GameEngine Game;
        public bool ExitRequested;

        public GameFixture()
        {
            thread = new Thread(() =>
            {
                foreach (Action action in work.GetConsumingEnumerable())
                {
                    action();
                }
            });
            thread.Start();
            Run(() =>
            {
                Game = new GameEngine();
                Game.IsFixedTimeStep = true;
                Game.TargetElapsedTime = TimeSpan.FromSeconds(FrameTime);
                Game.Exiting += (s, e) => { ExitRequested = true; e.Cancel = true; };
                Game.RunOneFrame();

                // What the platform's own run loop does around each frame: show the window once,
                // then handle its events (focus, size) before every frame.
                Assembly monoGame = typeof(Microsoft.Xna.Framework.Game).Assembly;
                ((Delegate)monoGame.GetType("Sdl+Window").GetField("Show").GetValue(null)).DynamicInvoke(Game.Window.Handle);
                object platform = typeof(Microsoft.Xna.Framework.Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game);
                MethodInfo handleEvents = platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance);
                pumpEvents = () => handleEvents.Invoke(platform, null);
                keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            });
        }

        /// <summary>
        /// Runs the action on the game thread and waits for it; its exception fails the test.
        /// </summary>
        public void Run(Action action)
        {
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
            {
                throw new Exception(error.Message, error);
            }
        }

        /// <summary>
        /// Run, in the trial or the full version as asked; the mode is put back afterwards.
        /// </summary>
        public void RunInTrial(bool trial, Action action)
        {
            Run(() =>
            {
                bool before = Guide.SimulateTrialMode;
                Guide.SimulateTrialMode = trial;
                try
                {
                    action();
                }
                finally
                {
                    Guide.SimulateTrialMode = before;
                }
            });
        }

        public GameStateManager States => GameObjectPool.StateManager;

        public void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                pumpEvents();
                // One frame's time is already due, so the frame runs at once with exactly that time.
                Game.ResetElapsedTime();
                accumulated.SetValue(Game, Game.TargetElapsedTime);
                Game.RunOneFrame();
            }
            List<string> errors = XTrace.getErrors();
            if (errors.Count > 0)
            {
                string first = errors[0];
                errors.Clear();
                Assert.Fail(first);
            }
        }

        /// <summary>
        /// Steps with no fish in the water but the given ones, so no random fish meets a player.
        /// </summary>
        public void StepWith(int frames, params Fish[] fish)
        {
            for (int i = 0; i < frames; i++)
            {
                GameObjectPool.fishPool.RemoveAll(f => Array.IndexOf(fish, f) < 0);
                Step();
            }
        }

        /// <summary>
        /// A fish of the given species and size that stays where it is put.
        /// </summary>
        public static Fish Place(FishSprites.SpeciesType type, float size, Vector2 position)
        {
            Fish fish = GameObjectPool.Sprites.SpawnFish(type, size, 1f);
            fish.Position = position;
            fish.Speed = 0;
            GameObjectPool.fishPool.Add(fish);
            return fish;
        }

        public void Seconds(float seconds)
        {
            Step((int)Math.Ceiling(seconds / FrameTime));
        }

        /// <summary>
        /// Steps until the condition holds, failing after the given seconds of game time.
        /// </summary>
        public void StepUntil(Func<bool> condition, float seconds = 10f)
        {
            for (float t = 0; !condition(); t += FrameTime)
            {
                Assert.True(t < seconds, "timed out");
                Step();
            }
        }

        public void Hold(Keys key)
        {
            if (!keys.Contains(key))
            {
                keys.Add(key);
            }
        }

        public void Release(Keys key)
        {
            keys.Remove(key);
        }

        /// <summary>
        /// One frame down, one frame up.
        /// </summary>
        public void Tap(params Keys[] sequence)
        {
            foreach (Keys key in sequence)
            {
                Hold(key);
                Step();
                Release(key);
                Step();
            }
        }

        public void GoTo(GAME_STATES state)
        {
            keys.Clear();
            States.ChangeState(state);
            StepUntil(() => States.CurrentState == state);
            Step();
        }

        /// <summary>
        /// From the menu: up to the first item, across to the second column, down, then A.
        /// </summary>
        public void ChooseMenuItem(int item)
        {
            for (int i = 0; i < 9; i++)
            {
                Tap(Keys.Up);
            }
            if (item >= 5)
            {
                Tap(Keys.Right);
            }
            for (int i = 0; i < item % 5; i++)
            {
                Tap(Keys.Down);
            }
            Tap(Keys.Enter);
        }

        public T State<T>(GAME_STATES state) where T : GameState
        {
            return (T)States.getState(state);
        }

        public static T Get<T>(object owner, string field)
        {
            return (T)Find(owner, field).GetValue(owner);
        }

        public static void Set(object owner, string field, object value)
        {
            Find(owner, field).SetValue(owner, value);
        }

        private static FieldInfo Find(object owner, string field)
        {
            for (Type t = owner.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (f != null)
                {
                    return f;
                }
            }
            throw new MissingFieldException(owner.GetType().Name, field);
        }

        /// <summary>
        /// What the last frame drew, top row first.
        /// </summary>
        public Color[] Screen()
        {
            Color[] pixels = new Color[Config.ScreenWidth * Config.ScreenHeight];
            Config.device.GetBackBufferData(pixels);
            return pixels;
        }

        public void Dispose()
        {
            work.CompleteAdding();
            thread.Join();
        }
    }

    /// <summary>
    /// Four pads whose states a test sets; it takes GameObjectPool.ctrl's place for several players.
    /// </summary>
    public class ScriptedPad : Controller
    {
        public GamePadState[] States = new GamePadState[4];

        public ScriptedPad()
            : base(GameObjectPool.Game)
        {
        }

        public void Set(PlayerIndex pad, params Buttons[] buttons)
        {
            States[(int)pad] = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, buttons);
        }

        protected override GamePadState GetControllerState(PlayerIndex pIdx)
        {
            return States[(int)pIdx];
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
