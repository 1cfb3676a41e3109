/*
 * High-score screen built on the shared play state: it draws the underwater scene behind the score
 * table and takes A to play again or B to go back to the menu. SetScore adds a score and keeps its
 * returned position for Draw, and Load resets that position to -1. LockPlay empties the second
 * navigation slot and blocks A until OnEnd restores both.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace FishHunter
{
    public class StateHiScore : StatePlayCommon
    {
        HiScore hiscore;
        int LastPos = -1;
        NavigationBar navigation;
        bool lockPlay;

        public StateHiScore()
            : base()
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            hiscore = new HiScore();
            navigation = new NavigationBar(Fonts.MenuFont);
            navigation.SetSlot(NavigationBar.Slot.THREE, NavigationBar.NavButton.B, "Back to menu", .35F, .5F);
            navigation.SetSlot(NavigationBar.Slot.TWO, NavigationBar.NavButton.A, "Play again", .35F, .5F);
            b = new ControllerPad(GameObjectPool.Game);
        }

        public void Load(System.IO.Stream s)
        {
            hiscore.Load(s);
            LastPos = -1;
        }
        public void Save(System.IO.Stream s)
        {
            hiscore.Save(s);

        }
        public void LockPlay()
        {
            navigation.SetEmptySlot(NavigationBar.Slot.TWO);
            lockPlay = true;
        }

        public void SetScore(string name, int score)
        {
            LastPos = hiscore.AddScore(name, score);                    
        }
        
        public override void OnStart()
        {
        }

        public override void OnEnd()
        {
            base.OnEnd();
            // Restores the A slot that LockPlay emptied, ready for the next visit.
            navigation.SetSlot(NavigationBar.Slot.TWO, NavigationBar.NavButton.A, "Play again", .35F, .5F);
            lockPlay = false;
        }

        public override void Update(float gt)
        {
            base.Update(gt);
            hiscore.Update(gt);
            // A is tested first; while play is locked, a press of A falls through to the B test
            // and does nothing.
            if (b.IsButtonState(Buttons.A, ButtonStateExt.DownOne) && !lockPlay)
            {
                    StateManager.ChangeState(GAME_STATES.PLAY);
                    GameObjectPool.Audio.PlaySound("MenuSelectItem");
            }
            else if (b.IsButtonState(Buttons.B, ButtonStateExt.DownOne))
            {
                StateManager.ChangeState(GAME_STATES.MENU);   
                GameObjectPool.Audio.PlaySound("MenuSelectItem");
            }
            b.Update(gt);
        }

        public override void Draw()
        {
            base.Draw();
            // Fish, bubbles and DNA are drawn first and resolved into backbuffer; the clear to
            // black must come after the resolve, and the effect then draws backbuffer through the
            // map mask.
            Config.device.Clear(Color.TransparentBlack);
            sprites.DrawFishPool(GameObjectPool.SpriteBatch, ref GameObjectPool.fishPool);
            bubbles.Draw(GameObjectPool.SpriteBatch);
            dna.Draw(GameObjectPool.SpriteBatch);
            Config.device.ResolveBackBuffer(backbuffer);
            Config.device.Clear(Color.Black);
            Map.Draw(GameObjectPool.SpriteBatch, WaterColor.pulserColor);
            effect.Draw(GameObjectPool.SpriteBatch, Map.GetMask, backbuffer, Vector2.Zero, Color.SeaShell, 1, 3.0F);
            // Particles, plants and messages go over the composited water, then the table and
            // navigation on top.
            blood.Draw();
            bubbleParticle.Draw();
            bones.Draw();
            dnaParticles.Draw();
            Map.DrawPlants(GameObjectPool.SpriteBatch, WaterColor.pulserColor, plantType);
            GameObjectPool.SpriteBatch.BeginFont(true);
            MessagePool.Draw(GameObjectPool.SpriteBatch, Vector2.Zero);
            GameObjectPool.SpriteBatch.End();
            MessagePool.DrawInfoBars();
            hiscore.Draw(GameObjectPool.SpriteBatch, LastPos);
            navigation.Draw(GameObjectPool.SpriteBatch);
        }
    }
}
