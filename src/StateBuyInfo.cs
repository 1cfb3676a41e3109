/*
 * Runs the trial-mode purchase screen and returns to the menu as soon as the game is no longer in
 * trial mode, first asking for a storage device if none is valid. Each Update adds at most one
 * fish to the shared pool until it holds 25, then checks the X and B buttons. Draw first renders
 * fish, bubbles and dna into a resolved backbuffer and passes it through the water effect over the
 * map. It then overlays particles, plants, messages, the red warning text, the feature list, the
 * buyInfo texture and the navigation bar. Buy maps the controller that pressed X to a signed-in
 * gamer and then opens the marketplace, opens the sign-in panel, or sets the warning text.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

using EasyStorage;

namespace FishHunter
{
    public class StateBuyInfo : StatePlayCommon
    {

        private NavigationBar navigation;
        private Texture2D screen;
        /// <summary>
        /// Countdown for the warning text: Buy sets it to 5, Update subtracts gt every frame, and
        /// Draw shows msg only while it is above zero.
        /// </summary>
        private float msgTime;
        private string msg = "";

        public StateBuyInfo()
            : base()
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            // A fresh ControllerPad is assigned on every Initialize, so button edge detection
            // starts from this pad's own state.
            b = new ControllerPad(GameObjectPool.Game);

            // Drawn near the end of Draw through DrawScreen, after the feature text.
            screen = Config.content.Load<Texture2D>("buyInfo");

            navigation = new NavigationBar(Fonts.MenuFont);
            // These only label the bar; the X and B presses are handled in Update.
            navigation.SetSlot(NavigationBar.Slot.TWO, NavigationBar.NavButton.X, "Buy this game", 0.35f, 0.5f);
            navigation.SetSlot(NavigationBar.Slot.THREE, NavigationBar.NavButton.B, "Back to menu", 0.35f, 0.5f);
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

            b.Update(gt);
            // The value is never clamped and keeps falling after it expires; Draw tests only
            // whether it is positive.
            msgTime -= gt;

            if (!Guide.IsTrialMode)
            {
                if (!GameState.SaveDevice.HasValidStorageDevice && !Guide.IsTrialMode)
                {
                    GameState.SaveDevice.PromptForDevice();
                }
                // ChangeState does not end this method, so the fish and button code below still
                // runs for this frame.
                StateManager.ChangeState(GAME_STATES.MENU);
            }

            List<Fish> fishPool = GameObjectPool.fishPool;

            // Only one fish is added per call, so an empty pool takes 25 frames to fill. The
            // speed-like argument is 0.2 plus 0.1 times random.Next(5); a result of 3 gives 0.5.
            if (fishPool.Count < 25)
            {
                FishSprites.SpeciesType speciesType = sprites.RandomSpecies();
                int fishIndex = sprites.RandomFish(speciesType);

                Fish f = new Fish(speciesType, sprites.GetSpecies(speciesType), fishIndex, (float)(0.2f + random.Next(5) * 0.1f), 1);
                fishPool.Add(f);
            }

            PlayerIndex index;

            // The overload with an out index tells Buy which controller pressed X; B goes back
            // regardless of which pad pressed it.
            if (b.IsButtonState(Buttons.X, ButtonStateExt.Released_New, out index))
            {
                GameObjectPool.Audio.PlaySound("MenuSelectItem");
                Buy(index);
            }
            if (b.IsButtonState(Buttons.B, ButtonStateExt.Released_New))
            {
                GameObjectPool.Audio.PlaySound("MenuSelectItem");
                StateManager.ChangeState(GAME_STATES.MENU);
            }
        }

        // draw fish into spritebatch
        public override void Draw()
        {
            base.Draw();

            // Clearing to transparent leaves only fish, bubbles and dna in the image that is
            // resolved next.
            Config.device.Clear(Color.TransparentBlack);

            sprites.DrawFishPool(GameObjectPool.SpriteBatch, ref GameObjectPool.fishPool);

            bubbles.Draw(GameObjectPool.SpriteBatch);
            dna.Draw(GameObjectPool.SpriteBatch);

            // Copies what has been drawn so far into backbuffer, which effect.Draw below distorts
            // through the map mask.
            Config.device.ResolveBackBuffer(backbuffer);

            // The second clear starts the visible frame on black.
            Config.device.Clear(Color.Black);

            Map.Draw(GameObjectPool.SpriteBatch, WaterColor.pulserColor);

            effect.Draw(GameObjectPool.SpriteBatch, Map.GetMask, backbuffer, Vector2.Zero, Color.SeaShell, 1f, 3f);

            blood.Draw();
            bubbleParticle.Draw();
            bones.Draw();
            dnaParticles.Draw();

            Map.DrawPlants(GameObjectPool.SpriteBatch, WaterColor.pulserColor, plantType);

            GameObjectPool.SpriteBatch.BeginFont(true);

            MessagePool.Draw(GameObjectPool.SpriteBatch, Vector2.Zero);

            GameObjectPool.SpriteBatch.End();

            MessagePool.DrawInfoBars();

            ShaderSpriteBatch s = GameObjectPool.SpriteBatch;                               

            // Drawn in its own batch at y 535, below the last feature line.
            if (msgTime > 0)
            {
                s.BeginFont(true);
                s.DrawString(Fonts.MenuFont, new Vector2(Config.SafeAreaLeft + 128, 535), msg, Color.Red, 0.6f);
                s.End();
            }

            s.BeginFont(true);

            // The entries sit 30 pixels apart from y 150. The multi-line entries embed \n, so the
            // entry after the four-line one at 270 starts at 390.
            s.DrawString(Fonts.MenuFont, new Vector2(Config.ScreenCenterX, Config.SafeAreaTop + 48), "Full version offers", Color.WhiteSmoke, 1, ShaderSpriteBatch.Align.Center);
            s.DrawString(Fonts.MenuFont, new Vector2(Config.SafeAreaLeft + 128, 150), "* Unlimited game time", Color.WhiteSmoke, 0.6f, ShaderSpriteBatch.Align.Left);
            s.DrawString(Fonts.MenuFont, new Vector2(Config.SafeAreaLeft + 128, 180), "* Access to 12 different fish species", Color.WhiteSmoke, 0.6f, ShaderSpriteBatch.Align.Left);
            s.DrawString(Fonts.MenuFont, new Vector2(Config.SafeAreaLeft + 128, 210), "* 4 different game modes", Color.WhiteSmoke, 0.6f, ShaderSpriteBatch.Align.Left);
            s.DrawString(Fonts.MenuFont, new Vector2(Config.SafeAreaLeft + 128, 240), "    * 2 single player modes", Color.WhiteSmoke, 0.6f, ShaderSpriteBatch.Align.Left);
            s.DrawString(Fonts.MenuFont, new Vector2(Config.SafeAreaLeft + 128, 270), "    * 2 multiplayer player modes including death match\n      and cooperative with ranking per round and whole\n      game. Challenge your friends in bloody oceans\n      battles. Be the ultimate fish !", Color.WhiteSmoke, 0.6f, ShaderSpriteBatch.Align.Left);
            s.DrawString(Fonts.MenuFont, new Vector2(Config.SafeAreaLeft + 128, 390), "* Save your game progress and hiscores", Color.WhiteSmoke, 0.6f, ShaderSpriteBatch.Align.Left);
            s.DrawString(Fonts.MenuFont, new Vector2(Config.SafeAreaLeft + 128, 420), "* Aquarium mode - you can just relax watching fish\n  in the water", Color.WhiteSmoke, 0.6f, ShaderSpriteBatch.Align.Left);
            s.End();
            // The screen texture and the navigation bar come after the text, so they are drawn
            // above it.
            s.DrawScreen(screen);
            navigation.Draw(s);
        }

        /// <summary>
        /// Scans all signed-in gamers and keeps the last one on the given controller; returns null
        /// when none is signed in there.
        /// </summary>
        public SignedInGamer getSignedInGamer(PlayerIndex pIdx)
        {
            SignedInGamer gamer = null;

            foreach (SignedInGamer g in Gamer.SignedInGamers)
            {
                if (g.PlayerIndex == pIdx)
                {
                    gamer = g;
                }
            }

            return gamer;
        }

        public void Buy(PlayerIndex i)
        {
            // While a Guide dialog is open, an X press does nothing.
            if (Guide.IsVisible)
            {
                // do nothing
            }
            else
            {
                SignedInGamer gamer = getSignedInGamer(i);
                if (gamer != null)
                {
                    // A gamer signed in only locally cannot reach the marketplace, so the warning
                    // shows instead for 5 units of the countdown.
                    if (gamer.IsSignedInToLive)
                    {
                        Guide.ShowMarketplace(i);
                    }
                    else
                    {
                        msgTime = 5;
                        msg = gamer.Gamertag + ", you cannot buy from this account.\nPlease sign in to account with purchase privileges.";
                    }
                }
                else
                {
                    // No profile on that controller: opens the sign-in panel with one pane,
                    // without requiring online profiles.
                    Guide.ShowSignIn(1, false);
                }
            }
        }
    }
}
