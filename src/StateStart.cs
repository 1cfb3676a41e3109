/*
 * Runs the title screen. Each Update advances two water effects, the water map, the bubbles, a
 * colour pulser and the shared fish pool. It tops the pool up to 25 fish, drops fish that are no
 * longer active, and goes to the menu when Start is freshly released. Outside trial mode, that
 * press first asks for a save device when none is valid. Draw resolves fish and bubbles into a
 * backbuffer, then draws the tinted water map, that backbuffer, and the title and shark textures
 * through the water effects. Plants, messages and the navigation bar come last. XTrace holds
 * static lists of trace and error strings, and two enums list game states and button transition
 * flags.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace FishHunter
{
    public class StateStart : StateSoundControl
    {
        private Texture2D title;
        private Texture2D shark;

        private WaterMap waterMap;
        private FishSprites sprites;
        private EffectWater effect; // effect for red/blue title
        private EffectWater effect2; // effect for background

        private ShaderSpriteBatch batch;
        private SRandom random;
        private Bubbles bubbles;
        private ResolveTexture2D backbuffer;

        private Controller ctrl;   // controller for continue to menu

        /// <summary>
        /// Cycles between the two colours added in Initialize at speed 10; its pulserColor tints
        /// both the water map and the plants.
        /// </summary>
        private Pulser backColor;
        private NavigationBar navigation;

        public override void Initialize()
        {
            base.Initialize();

            title = Config.content.Load<Texture2D>("title");
            shark = Config.content.Load<Texture2D>("title_shark");

            effect = new EffectWater(100.0f, 3.0f, 0.001f, 1);
            effect2 = new EffectWater(200.0f, 6.0f, 0.001f, 1.5f);
            waterMap = new WaterMap();

            batch = GameObjectPool.SpriteBatch;
            sprites = GameObjectPool.Sprites;
            random = new SRandom();
            bubbles = new Bubbles();

            // Screen-sized and in Config.surfaceFormat, so the ResolveBackBuffer call in Draw can
            // copy the whole frame into it.
            backbuffer = new ResolveTexture2D(Config.device, Config.ScreenWidth, Config.ScreenHeight, 1, Config.surfaceFormat);

            ctrl = new ControllerPad(GameObjectPool.Game);

            backColor = new Pulser();
            backColor.addColor(new Color(208, 74, 88));
            backColor.addColor(new Color(208, 190, 88));
            backColor.setSpeed(10f);
            backColor.start();

            navigation = new NavigationBar(Fonts.MenuFont);
            navigation.SetSlot(NavigationBar.Slot.START, NavigationBar.NavButton.START, "PRESS START", 0.7f, 0.85f);
        }

        public override void OnStart()
        {
            base.OnStart();
        }

        public override void OnEnd()
        {
            base.OnEnd();
        }

        public override void Update(Single gt)
        {
            base.Update(gt);

            ctrl.Update(gt);
            MessagePool.Update(gt);
            effect.Update(gt);
            effect2.Update(gt);
            waterMap.Update(gt);
            bubbles.Update(gt);
            backColor.Update(gt);

            List<Fish> fishPool = GameObjectPool.fishPool;

            if (fishPool.Count < 25)
            {
                FishSprites.SpeciesType speciesType = sprites.RandomSpecies();
                int fishIndex = sprites.RandomFish(speciesType);

                // Same spawn rule as the buy screen: speed 0.2 to 0.6 in steps of 0.1, and at most
                // one new fish per frame.
                Fish f = new Fish(speciesType, sprites.GetSpecies(speciesType), fishIndex, 0.2f + random.Next(5) * 0.1f, 1.0f);
                fishPool.Add(f);
            }

            // After RemoveAt the next fish moves down into slot i, so i-- makes the loop visit it.
            // Removing index 3 moves the old fish 4 to index 3, which is then updated in the next
            // pass.
            for (int i = 0; i < fishPool.Count; i++)
            {
                fishPool[i].Update(gt);

                if (!fishPool[i].Active)
                {
                    fishPool.RemoveAt(i);
                    i--;
                }
            }

            if (ctrl.IsButtonState(Buttons.Start, ButtonStateExt.Released_New))
            {
                GameObjectPool.Audio.PlaySound("MenuSelectItem");

                // Trial mode skips the storage prompt, since no progress is saved then.
                if (!Guide.IsTrialMode && !GameState.SaveDevice.HasValidStorageDevice && !Guide.IsTrialMode)
                {
                    GameState.SaveDevice.PromptForDevice();
                }

                StateManager.ChangeState(GAME_STATES.MENU);
            }
        }

        // draw fish into spritebatch
        public override void Draw()
        {
            // A transparent clear means only fish and bubbles end up in the resolved backbuffer.
            Config.device.Clear(Color.TransparentBlack);

            sprites.DrawFishPool(GameObjectPool.SpriteBatch, ref GameObjectPool.fishPool);
            bubbles.Draw(batch);

            Config.device.ResolveBackBuffer(backbuffer);

            waterMap.Draw(batch, backColor.pulserColor);

            effect2.Draw(batch, waterMap.GetMask, backbuffer, Vector2.Zero, Color.SeaShell, 0.9f, 3f);
            // Title and shark are drawn straight through the effect, not captured first, using the
            // same effect with different strengths.
            effect.Draw(batch, waterMap.GetMask, title, Vector2.Zero, Color.White, 0.5f, 1f);
            effect.Draw(batch, waterMap.GetMask, shark, Vector2.Zero, Color.White, 1.5f, 1f);

            waterMap.DrawPlants(batch, backColor.pulserColor, 0);

            MessagePool.Draw(batch, Vector2.Zero);

            MessagePool.DrawInfoBars();
            navigation.Draw(batch);
        }
    }

    /// <summary>
    /// Collects strings in two static lists shared by the whole program; this class never removes
    /// entries.
    /// </summary>
    public sealed class XTrace
    {
        private static List<string> normalTrace = new List<string>();
        private static List<string> errorTrace = new List<string>();

        public static void traceCode(string message)
        {
            normalTrace.Add(message);
        }

        public static void traceError(Exception e)
        {
            // The exception's message and stack trace are stored together as a single
            // newline-separated entry.
            errorTrace.Add(e.Message + "\n" + e.StackTrace.ToString());
        }

        public static void traceError(string message)
        {
            errorTrace.Add(message);
        }

        public static List<string> getMessages()
        {
            // Returns the live list itself, so later traces show up in it and callers can change
            // it.
            return normalTrace;
        }

        public static List<string> getErrors()
        {
            return errorTrace;
        }

        public static bool hasErrors()
        {
            if (errorTrace.Count > 0)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Target values for StateManager.ChangeState, with MENU the one these screens use.
    /// </summary>
    public enum GAME_STATES
    {
        NONE,
        START,
        PLAY,
        CATALOG,
        DEATH_MATCH,
        MENU,
        AQUARIUM,
        COOPMODE,
        HISCORE,
        CREDITS,
        HELP,
        LOGO,
        BUY_SCREEN,
    }

    /// <summary>
    /// Flag bits for button transitions. Pressed matches a new press only; Released and STATE_ON
    /// match either the new or the held state.
    /// </summary>
    [FlagsAttribute]
    public enum ButtonStateExt : short
    {
        /// <summary>
        /// Each base value is a single bit, and the names below combine these bits.
        /// </summary>
        Pressed_New = 0x0001,
        Pressed_Hold = 0x0002,
        Released_New = 0x0004,
        Released_Hold = 0x0008,
        Pressed = Pressed_New,
        Released = Released_New | Released_Hold,
        /// <summary>
        /// These aliases share one value: PRESSED, DownOne and STATE_CLICKED all equal Pressed_New,
        /// which is 0x0001.
        /// </summary>
        PRESSED = Pressed_New, DownOne = Pressed_New, STATE_CLICKED = Pressed_New,
        /// <summary>
        /// STATE_ON is 0x0003, covering both a fresh press and a held button.
        /// </summary>
        UP = Released_New, STATE_ON = Pressed_New | Pressed_Hold,
    }
}
