/*
 * Runs the main menu screen: an animated underwater background with fish, the title art and a
 * ten-item menu whose entries switch to other game states. Initialize creates the long-lived
 * resources once, OnStart rebuilds the menu on every entry and restores the selection that OnEnd
 * saved in MenuIndex, and Update and Draw run each frame. In trial mode four entries are grayed
 * and only show a purchase notice, the Y button opens the buy screen, and a trial banner and
 * navigation prompt are drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace FishHunter
{
    public class StateMenu : StateSoundControl
    {
        private Texture2D title;
        private Texture2D shark;
        private WaterMap waterMap;
        private FishSprites sprites;
        private EffectWater effect;
        private EffectWater effect2;
        private ShaderSpriteBatch batch;
        private SRandom random;
        /// <summary>
        /// Selected menu index kept between visits; it starts at 0, is written in OnEnd and is read
        /// back in OnStart.
        /// </summary>
        private int MenuIndex;
        private Bubbles bubbles;
        /// <summary>
        /// Screen-sized texture that Draw resolves the back buffer into, so the fish and bubbles
        /// can be redrawn through the water effect.
        /// </summary>
        private ResolveTexture2D backbuffer;
        private Controller ctrl;
        private SMenu menu;
        private SMenu menu2;
        private Pulser backColor;
        /// <summary>
        /// Last purchase notice shown by MenuBuyIt, kept so a new one is not stacked while it is
        /// still active.
        /// </summary>
        private InfoBar buyBar;
        private NavigationBar navigation;

        public StateMenu()
        { }  
        
        public override void Initialize()
        {
            base.Initialize();
            title = Config.content.Load<Texture2D>("title");
            shark = Config.content.Load<Texture2D>("title_shark");
            effect = new EffectWater(100.0f, 3.0f, 0.001f, 1.0f);
            effect2 = new EffectWater(200.0f, 6.0f, 0.001f, 1.5f);
            waterMap = new WaterMap();
            batch = GameObjectPool.SpriteBatch;
            sprites = GameObjectPool.Sprites;
            random = new SRandom();
            bubbles = new Bubbles();
            // Sized to the full screen with the configured surface format to receive
            // ResolveBackBuffer in Draw.
            backbuffer = new ResolveTexture2D(Config.device, Config.ScreenWidth, Config.ScreenHeight, 1, Config.surfaceFormat);
            ctrl = new ControllerPad(GameObjectPool.Game);
            // Background tint pulses between a red and a yellow; its current color tints the water
            // map and plants in Draw.
            backColor = new Pulser();
            backColor.addColor(new Color(208, 74, 88));
            backColor.addColor(new Color(208, 190, 88));
            backColor.setSpeed(10.0f);
            backColor.start();
            navigation = new NavigationBar(Fonts.MenuFont);
            // Only the bottom-center prompt is set, and Draw shows it only in trial mode.
            navigation.SetSlot(NavigationBar.Slot.CENTER_BOTTOM,NavigationBar.NavButton.Y,"What is in full version",0.35f,0.5f);
        }

        public override void OnStart()
        {
            base.OnStart();

            // Rebuilt on each entry, so the trial-mode check below is made again every time the
            // menu is shown.
            menu = new SMenu(new Vector2(Config.ScreenCenterX, Config.ScreenCenterY), Fonts.MenuFont);
            
            Color selected = Color.AntiqueWhite;
            Color unselected = Color.Aquamarine;
            Vector2 position = Vector2.Zero;
            // First column offset: with ScreenCenterX 640 this sets X to -(640 + 160) = -800, and
            // each row below adds 50 to Y.
            position.X -= Config.ScreenCenterX + 160;

            menu.AddItem(new SMenuItem("Single", position, selected, unselected, ShaderSpriteBatch.Align.Center, "", Vector2.Zero, Color.White, ShaderSpriteBatch.Align.Left, MenuSingleGame));
            // Both branches add the same four items, so the menu always has ten entries and the
            // saved MenuIndex stays in range whether or not trial mode changes.
            if (!Guide.IsTrialMode)
            {
                position.Y += 50;
                menu.AddItem(new SMenuItem("Evolve", position, selected, unselected, ShaderSpriteBatch.Align.Center, "", Vector2.Zero, Color.White, ShaderSpriteBatch.Align.Left, MenuEvolveGame));
                position.Y += 50;
                menu.AddItem(new SMenuItem("Co-op", position, selected, unselected, ShaderSpriteBatch.Align.Center, "", Vector2.Zero, Color.White, ShaderSpriteBatch.Align.Left, MenuCoopMode));
                position.Y += 50;
                menu.AddItem(new SMenuItem("Death Match", position, selected, unselected, ShaderSpriteBatch.Align.Center, "", Vector2.Zero, Color.White, ShaderSpriteBatch.Align.Left, MenuDeathMatch));
                position.Y += 50;
                menu.AddItem(new SMenuItem("Aquarium", position, selected, unselected, ShaderSpriteBatch.Align.Center, "", Vector2.Zero, Color.White, ShaderSpriteBatch.Align.Left, MenuAquarium));
            }
            else
            {
                // In trial mode these items stay selectable but are grayed and all call MenuBuyIt
                // instead of starting a mode.
                position.Y += 50;
                menu.AddItem(new SMenuItem("Evolve", position, Color.Gray, unselected, ShaderSpriteBatch.Align.Center, "", Vector2.Zero, Color.Gray, ShaderSpriteBatch.Align.Left, MenuBuyIt));
                position.Y += 50;
                menu.AddItem(new SMenuItem("Co-op", position, Color.Gray, unselected, ShaderSpriteBatch.Align.Center, "", Vector2.Zero, Color.Gray, ShaderSpriteBatch.Align.Left, MenuBuyIt));
                position.Y += 50;
                menu.AddItem(new SMenuItem("Death Match", position, Color.Gray, unselected, ShaderSpriteBatch.Align.Center, "", Vector2.Zero, Color.Gray, ShaderSpriteBatch.Align.Left, MenuBuyIt));
                position.Y += 50;
                menu.AddItem(new SMenuItem("Aquarium", position, Color.Gray, unselected, ShaderSpriteBatch.Align.Center, "", Vector2.Zero, Color.White, ShaderSpriteBatch.Align.Left, MenuBuyIt));
            }
            // Second column of five items starts back at offset (0, 0).
            position.X = 0;
            position.Y = 0;
            menu.AddItem(new SMenuItem("Fishopedia", position, selected, unselected, ShaderSpriteBatch.Align.Center, "", Vector2.Zero, Color.White, ShaderSpriteBatch.Align.Left, MenuCatalog));
            position.Y += 50;
            menu.AddItem(new SMenuItem("Hi-Scores", position, selected, unselected, ShaderSpriteBatch.Align.Center, "", Vector2.Zero, Color.White, ShaderSpriteBatch.Align.Left, MenuHiScore));
            position.Y += 50;
            menu.AddItem(new SMenuItem("Help", position, selected, unselected, ShaderSpriteBatch.Align.Center, "", Vector2.Zero, Color.White, ShaderSpriteBatch.Align.Left, MenuHelp));
            position.Y += 50;
            menu.AddItem(new SMenuItem("Credits", position, selected, unselected, ShaderSpriteBatch.Align.Center, "", Vector2.Zero, Color.White, ShaderSpriteBatch.Align.Left, MenuCredits));
            position.Y += 50;
            menu.AddItem(new SMenuItem("Exit", position, selected, unselected, ShaderSpriteBatch.Align.Center, "", Vector2.Zero, Color.White, ShaderSpriteBatch.Align.Left, MenuExit));
            
            // Restores the selection saved by OnEnd; on the first visit MenuIndex is 0.
            menu.SetIndex(MenuIndex);


            MessagePool.Reset();

        }

        public override void OnEnd()
        {
            base.OnEnd();
            MenuIndex = menu.GetIndex;
        }

        public override void  Update(float gt)
        {
 	        base.Update(gt);
            ctrl.Update(gt);
            menu.Update(gt);
            MessagePool.Update(gt);
            effect.Update(gt);
            effect2.Update(gt);
            waterMap.Update(gt);
            bubbles.Update(gt);
            backColor.Update(gt);
            List<Fish> fishPool = GameObjectPool.fishPool;
            // Adds at most one fish per frame while fewer than 25 are in the shared pool, so the
            // background refills gradually after fish leave.
            if (fishPool.Count < 25)
            {
                FishSprites.SpeciesType s = sprites.RandomSpecies();
                int r = sprites.RandomFish(s);
                Fish f = new Fish(s, sprites.GetSpecies(s), r, 0.2f + random.Next(5) * 0.1f, 1.0f);
                fishPool.Add(f);
            }
            for (int i = 0; i < fishPool.Count; i++)
            {
                fishPool[i].Update(gt);
                if (!fishPool[i].Active)
                {
                    // Decrementing i after RemoveAt keeps the loop from skipping the fish that
                    // slides into the removed slot.
                    fishPool.RemoveAt(i);
                    i--;
                }
            }
            PlayerIndex p;
            // The trial check comes first, so the Y button does nothing outside trial mode.
            if (Guide.IsTrialMode && ctrl.IsButtonState(Buttons.Y, ButtonStateExt.PRESSED, out p))
            {
                StateManager.ChangeState(GAME_STATES.BUY_SCREEN);
                GameObjectPool.Audio.PlaySound("MenuSelectItem");
            }
        }

        public override void  Draw()
        {
            // Fish and bubbles are drawn onto a cleared frame first, then captured by
            // ResolveBackBuffer so effect2 can redraw them through the water mask over the water
            // map.
            Config.device.Clear(Color.TransparentBlack);
            sprites.DrawFishPool(GameObjectPool.SpriteBatch, ref GameObjectPool.fishPool);
            bubbles.Draw(batch);
            Config.device.ResolveBackBuffer(backbuffer);
            // Draw order sets layering: water map, refracted fish layer, title, shark, plants,
            // then menu, messages and the trial overlay on top.
            waterMap.Draw(batch, backColor.pulserColor);
            effect2.Draw(batch, waterMap.GetMask, backbuffer, Vector2.Zero, Color.SeaShell, 0.9f, 3.0f);
            effect.Draw(batch, waterMap.GetMask, title, Vector2.Zero, Color.White, 0.5f, 1.0f);
            effect.Draw(batch, waterMap.GetMask, shark, Vector2.Zero, Color.White, 1.5f, 1.0f);
            waterMap.DrawPlants(batch, backColor.pulserColor, 1);
            // The menu is drawn at a fixed (1060, 400) rather than a position taken from screen
            // size.
            menu.Draw(batch,new Vector2(1060,400));
            MessagePool.Draw(batch, Vector2.Zero);
            MessagePool.DrawInfoBars();
            if (Guide.IsTrialMode)
            {
                navigation.Draw(batch);
                batch.BeginFont(true);
                batch.DrawString(Fonts.MenuFont, new Vector2(Config.ScreenCenterX, Config.ScreenCenterY), "TRIAL VERSION", 
                    Color.WhiteSmoke, 0.7f, ShaderSpriteBatch.Align.Center);
                batch.End();
            }
        }

        /// <summary>
        /// Sets the catalog to selection mode and play to non-evolve mode before switching, so the
        /// player picks a fish in the catalog first.
        /// </summary>
        private void MenuSingleGame()
        {
            StateFishCatalog state = (StateFishCatalog)GameObjectPool.StateManager.getState(GAME_STATES.CATALOG);
            state.SelectMode = true;
            ((StatePlay)GameObjectPool.StateManager.getState(GAME_STATES.PLAY)).EvolveMode = false;
            GameObjectPool.StateManager.ChangeState(GAME_STATES.CATALOG);
        }

        /// <summary>
        /// Skips the catalog: evolve mode always begins with the NORMAL species, index 0 and white
        /// color stored in GameObjectPool before PLAY starts.
        /// </summary>
        private void MenuEvolveGame()
        {
            StatePlay state = (StatePlay)GameObjectPool.StateManager.getState(GAME_STATES.PLAY);
            state.EvolveMode = true;
            GameObjectPool.SelectedType = FishSprites.SpeciesType.NORMAL;
            GameObjectPool.SelectedColor = Color.White;
            GameObjectPool.SelectedIndex = 0;
            GameObjectPool.StateManager.ChangeState(GAME_STATES.PLAY);
        }

        private void MenuDeathMatch()
        {
            GameObjectPool.StateManager.ChangeState(GAME_STATES.DEATH_MATCH);
        }

        private void MenuAquarium()
        {
            StateManager.ChangeState(GAME_STATES.AQUARIUM);
        }

        private void MenuCoopMode()
        {
            StateManager.ChangeState(GAME_STATES.COOPMODE);
        }

        private void MenuHiScore()
        {
            // The hi-score state is configured with LockPlay before ChangeState, the same
            // set-then-switch order the other callbacks use.
            StateHiScore state = (StateHiScore)StateManager.getState(GAME_STATES.HISCORE);
            state.LockPlay();
            StateManager.ChangeState(GAME_STATES.HISCORE);
        }

        private void MenuCredits()
        {
            StateManager.ChangeState(GAME_STATES.CREDITS);
        }

        private void MenuHelp() {
            StateManager.ChangeState(GAME_STATES.HELP);
        }

        /// <summary>
        /// Opens the same catalog state as a single game, but with SelectMode off.
        /// </summary>
        private void MenuCatalog()
        {
            StateFishCatalog state = (StateFishCatalog)GameObjectPool.StateManager.getState(GAME_STATES.CATALOG);
            state.SelectMode = false;
            GameObjectPool.StateManager.ChangeState(GAME_STATES.CATALOG);
        }

        private void MenuExit()
        {
            GameObjectPool.Game.Exit();
        }

        private void MenuBuyIt()
        {
            // A new notice is added only when none exists or the last one is no longer active, so
            // repeated presses do not pile notices up.
            if (buyBar == null || !buyBar.IsActive)
            {
                buyBar = MessagePool.AddInfoBar(960, "Available only in full version", new Vector2(160, 260), new Vector2(160, 260), 2.0f, Color.WhiteSmoke, true, 0.0f, false);
            }
        }
    }
}
