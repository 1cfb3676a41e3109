/*
 * Credits state on top of StatePlayCommon's shared underwater scene. After the base update, Update
 * steps the pad, keeps the shared fish pool topped up and returns to the menu on B. Draw renders
 * fish, bubbles and DNA, copies that into backbuffer, clears, and redraws it through the water
 * effect over the map. Particles, plants, messages, the credit text and the navigation bar then go
 * on top in that order.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace FishHunter
{
    /// <summary>
    /// Credits screen: the water and fish behind, a heading and the studio name, B back to the
    /// menu.
    /// </summary>
    public class StateCredits : StatePlayCommon
    {
        Controller controllerOne;
        NavigationBar navigation;

        public StateCredits()
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            controllerOne = new ControllerPad(GameObjectPool.Game);

            navigation = new NavigationBar(Fonts.MenuFont);
            // Only a label; the B press itself is handled in Update.
            navigation.SetSlot(NavigationBar.Slot.THREE, NavigationBar.NavButton.B, "Back to menu", 0.35f, 0.5f);
        }

        public override void Update(float gt)
        {
            base.Update(gt);

            controllerOne.Update(gt);

            // Tops up the background fish at one fish per frame until there are 25, as on the
            // help screen.
            List<Fish> pool = GameObjectPool.fishPool;
            if (pool.Count < 25)
            {
                FishSprites.SpeciesType t = sprites.RandomSpecies();
                int f = sprites.RandomFish(t);
                // random.Next(5) gives 0 to 4, so the fourth argument is 0.2, 0.3, 0.4, 0.5 or
                // 0.6.
                pool.Add(new Fish(t, sprites.GetSpecies(t), f, 0.2f + random.Next(5) * 0.1f, 1.0f));
            }

            if (controllerOne.IsButtonState(Buttons.B, ButtonStateExt.Pressed))
            {
                // The sound is started before the state change so it plays across the switch.
                GameObjectPool.Audio.PlaySound("MenuSelectItem");
                StateManager.ChangeState(GAME_STATES.MENU);
            }
        }

        public override void Draw()
        {
            base.Draw();

            // Fish, bubbles and DNA are captured first and drawn again through the water effect.
            Config.device.Clear(Color.TransparentBlack);

            sprites.DrawFishPool(GameObjectPool.SpriteBatch, ref GameObjectPool.fishPool);
            bubbles.Draw(GameObjectPool.SpriteBatch);
            dna.Draw(GameObjectPool.SpriteBatch);

            // The resolve must come before the black clear, or the captured fish would be wiped
            // before the effect can use them.
            Config.device.ResolveBackBuffer(backbuffer);
            Config.device.Clear(Color.Black);
            Map.Draw(GameObjectPool.SpriteBatch, WaterColor.pulserColor);
            // The effect draws the captured layer through the map's mask, tinted with the same
            // pulsing water colour as the map.
            effect.Draw(GameObjectPool.SpriteBatch, Map.GetMask, backbuffer, Vector2.Zero, WaterColor.pulserColor, 1f, 3f);

            blood.Draw();
            bubbleParticle.Draw();
            bones.Draw();
            dnaParticles.Draw();

            Map.DrawPlants(GameObjectPool.SpriteBatch, WaterColor.pulserColor, plantType);
            GameObjectPool.SpriteBatch.BeginFont(true);
            MessagePool.Draw(GameObjectPool.SpriteBatch, Vector2.Zero);
            GameObjectPool.SpriteBatch.End();
            MessagePool.DrawInfoBars();

            ShaderSpriteBatch batch = GameObjectPool.SpriteBatch;
            batch.BeginFont(true);
            // The heading sits 64 pixels below the safe area's top, centred; the studio name is
            // centred on the screen.
            batch.DrawString(Fonts.MenuFont, new Vector2((float)Config.ScreenCenterX, (float)Config.SafeAreaTop + 64), "CREDITS", Color.SeaShell, 1f, ShaderSpriteBatch.Align.Center);
            batch.DrawString(Fonts.MenuFont, Config.ScreenCenter, "NORTHWIND STUDIO", Color.SeaShell, 1f, ShaderSpriteBatch.Align.Center);
            batch.End();

            // Drawn last so it lies over everything else.
            navigation.Draw(batch);
        }
    }
}
