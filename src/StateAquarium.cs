/*
 * Runs the aquarium mode on top of StatePlayCommon: each frame it updates the pad, cycles a
 * background tint, counts down the spawn timer and spawns fish, and returns to the menu when B is
 * pressed. Draw renders fish, bubbles and DNA into the back buffer, resolves it into a texture,
 * then draws the map and composites that texture through the map mask before particles and plants.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace FishHunter
{
    public class StateAquarium : StatePlayCommon
    {
        WaterMap waterMap;

        ShaderSpriteBatch batch;
        Controller ctrl;

        Pulser backColor;

        NavigationBar navigation;

        public StateAquarium()
        {
           
        }

        public override void Initialize()
        {
            base.Initialize();

            ctrl = new ControllerPad(GameObjectPool.Game);

            backColor = new Pulser();
            // Each colour is listed three times so it takes three slots of the cycle rather than
            // one.
            backColor.addColor(Color.SeaShell);
            backColor.addColor(Color.SeaShell);
            backColor.addColor(Color.SeaShell);

            backColor.addColor(new Color(208, 190, 88));
            backColor.addColor(new Color(208, 190, 88));
            backColor.addColor(new Color(208, 190, 88));

            backColor.addColor(new Color(208, 74, 88));
            backColor.addColor(new Color(208, 74, 88));
            backColor.addColor(new Color(208, 74, 88));


            backColor.setSpeed(300);
            backColor.start();
        }

     
        public override void Update(float gt)
        {
            base.Update(gt);

            ctrl.Update(gt);
            backColor.Update(gt);
            // SpawnTimer counts down here, before the spawn call.
            SpawnTimer -= gt;
            SpawnFishAquarium(25, 0.7f, 0.3f, 1.2f, 0.5f, 0);

            #region Input Check

            if (ctrl.IsButtonState(Buttons.B, ButtonStateExt.PRESSED))
            {

                StateManager.ChangeState(GAME_STATES.MENU);
                GameObjectPool.Audio.PlaySound("MenuSelectItem");
            }

            #endregion
        }

        public override void Draw()
        {
            Config.device.Clear(Color.TransparentBlack);
            
            Config.device.Clear(Color.TransparentBlack);
            sprites.DrawFishPool(GameObjectPool.SpriteBatch, ref GameObjectPool.fishPool);

            bubbles.Draw(GameObjectPool.SpriteBatch);

            dna.Draw(GameObjectPool.SpriteBatch);

            // Everything drawn before this point ends up in backbuffer rather than on screen; the
            // clear then starts the visible frame.
            Config.device.ResolveBackBuffer(backbuffer);
            Config.device.Clear(Color.Black);

            Map.Draw(GameObjectPool.SpriteBatch, backColor.pulserColor);
           

            effect.Draw(GameObjectPool.SpriteBatch, Map.GetMask,
                backbuffer, Vector2.Zero, Color.SeaShell, 1.0f, 3.0f);


            // Particles and plants come after the composite so they appear over it.
            blood.Draw();

            bubbleParticle.Draw();
            bones.Draw();

            dnaParticles.Draw();

            Map.DrawPlants(GameObjectPool.SpriteBatch, backColor.pulserColor, plantType);
        }
    }
}
