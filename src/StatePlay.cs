/*
 * Runs single-player play on top of StatePlayCommon. Each frame it spawns fish, updates the
 * player, resolves at most one collision and handles the death screen. A collided fish no bigger
 * than the player, or any angel fish, is eaten: it drops DNA about half the time and moves the
 * spawn size range with the player's scale. Any other collision kills the player and shows a
 * game-over bar. With EvolveMode set, growth events are forwarded as DNA evolve events, the score
 * goes to the high-score screen on death, and play switches there once the bar ends. OnEnd
 * disposes the player, removes growth handlers and requests a save.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;
using FishHunter;
using Microsoft.Xna.Framework.Content;
using System.Xml.Serialization;

namespace FishHunter
{
    public class StatePlay : StatePlayCommon
    {
        private Player player;

        /// <summary>
        /// Read in OnStart and Update, so it must be set before OnStart for the growth handler to
        /// be registered.
        /// </summary>
        public bool EvolveMode = false;
        private InfoBar gameOver;
        private Controller playerInput;
        private NavigationBar navigationBar;

        public StatePlay() : base()
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            // playerInput is taken from this first Player and is not reassigned when OnStart
            // creates a new one.
            player = new Player(GameObjectPool.PadIndex, "Player1", sprites);
            playerInput = player.playerInstance.Controller;

            navigationBar = new NavigationBar(Fonts.MenuFont);
            // These slots are drawn only while the player is dead, matching the A and B handling
            // in Update.
            navigationBar.SetSlot(NavigationBar.Slot.TWO, NavigationBar.NavButton.A, "Play again", 0.35f, 0.5f);
            navigationBar.SetSlot(NavigationBar.Slot.THREE, NavigationBar.NavButton.B, "Back to menu", 0.35f, 0.5f);
        }

        public override void OnStart()
        {
            base.OnStart();

            string caption = "Player " + GameObjectPool.PadIndex;

            player = new Player(GameObjectPool.PadIndex, caption, sprites);
            // In evolve mode this state listens for PLAYER_GROW; OnEnd clears those handlers
            // again.
            if(EvolveMode)
            {
                player.AddEvolveEvent();
                Events.Add( new Event( Event.EventType.PLAYER_GROW, LevelUpEvolveEvent));                
            }
            
            player.Active = true;
            player.Spawn(Config.ScreenCenter);
            // Base fish count; Update passes 16 plus the player's level to SpawnFish, so level 3
            // gives 19.
            MaxFish = 16;
            minSize = 0.2f;
            maxSize = 0.6f;        

            // Empties the shared fish list so no fish from a previous round remain.
            GameObjectPool.fishPool.Clear();
        }

        public override void OnEnd()
        {
            base.OnEnd();

            StateHiScore state = (StateHiScore)StateManager.getState(GAME_STATES.HISCORE);

            player.Dispose();

            Events.ClearHandlers(Event.EventType.PLAYER_GROW);

            // Requests that the profile be written; GameObjectPool.Save clears the flag.
            GameObjectPool.SaveData = true;
        }

        private void LevelUpEvolveEvent(Dictionary<Events.PARAM_TYPE, object> paramList)
        {
            // A null parameter list is dropped instead of forwarded.
            if (paramList != null)
            {
                Events.RaiseEvent(Event.EventType.DNA_EVOLVE, paramList);
            }
        }

        public override void Draw()
        {
            // First pass: shadow, fish, bubbles, DNA and the player fish are drawn, then resolved
            // into backbuffer so the second pass can render that scene through the warp and
            // map-mask effects.
            Config.device.Clear(Color.TransparentBlack);

            if (player.Active)
                sprites.DrawFishShadow(GameObjectPool.SpriteBatch, player.playerFish);

            sprites.DrawFishPool(GameObjectPool.SpriteBatch, ref GameObjectPool.fishPool);

            bubbles.Draw(GameObjectPool.SpriteBatch);
            dna.Draw(GameObjectPool.SpriteBatch);

            player.DrawPlayerFish(GameObjectPool.SpriteBatch, ref sprites);

            Config.device.ResolveBackBuffer(backbuffer);

            MakeWarp(GameObjectPool.SpriteBatch, new Player[] { player });

            // Clears again so the composited frame starts empty before the map and effects are
            // drawn on top.
            Config.device.Clear(Color.TransparentBlack);

            Map.Draw(GameObjectPool.SpriteBatch, WaterColor.pulserColor);
            warpEffect.Draw(GameObjectPool.SpriteBatch, warpMask, Map.GetMap, Vector2.Zero, WaterColor.pulserColor, 0.2f);
            
            effect.Draw(GameObjectPool.SpriteBatch, Map.GetMask,backbuffer, Vector2.Zero, Color.SeaShell, 1.0f);

            blood.Draw();
            bubbleParticle.Draw();
            bones.Draw();
            dnaParticles.Draw();
            
            Map.DrawPlants(GameObjectPool.SpriteBatch, WaterColor.pulserColor, plantType);

            // Messages need a font batch that is closed with End before the info bars draw
            // themselves.
            GameObjectPool.SpriteBatch.BeginFont(true);
            MessagePool.Draw(GameObjectPool.SpriteBatch, Vector2.Zero);
            GameObjectPool.SpriteBatch.End();
            
            MessagePool.DrawInfoBars();

            player.Draw(GameObjectPool.SpriteBatch);            
            stars.Draw();

            sprites.DrawPredatorSign(GameObjectPool.SpriteBatch, ref GameObjectPool.fishPool);

            if (player.isDeath)
            {
                navigationBar.Draw(GameObjectPool.SpriteBatch);
            }
        }

        public override void Update(float gt)
        {
            base.Update(gt);

            // Bubbles and DNA can be picked up only while alive.
            if (!player.isDeath)
            {
                bubbles.BubbleEat(player);
                dna.DnaEat(player, false);
            }

            if (!player.isDeath)
                SpawnFish(MaxFish + player.GetLevel, player, minSize, maxSize);

            player.Update(gt);

            //--- CHECK COLLISION             
            if (!player.isDeath && !player.Invulnerable)
            {
                // Only one colliding fish is handled per frame.
                Fish f = sprites.checkCollision(player.playerFish);

                if (f != null)
                {
                    // For example, a player of real size 1.0 eats any fish of size 1.0 or less; a
                    // larger fish kills the player unless it is an angel.
                    if (f.GetRealSize <= player.GetRealSize ||  f.type == FishSprites.SpeciesType.ANGEL)
                    {                        
                        f.Active = false;

                        player.Feed(f);

                        sprites.FishEaten(f);

                        // Next(2) returns 0 or 1, so DNA drops on about half the kills.
                        if( random.Next(2) == 0)
                            dna.Add(f.Position, 1, f);

                        // At player scale 0.8 the range becomes 0.28 to 1.2; at scale 0.4, the
                        // minimum of 0.14 is clamped up to 0.2.
                        maxSize = (player.playerFish.Scale * 1.5f);
                        minSize = MathHelper.Clamp((player.playerFish.Scale * 0.35f), 0.2f, 1.0f);

                        Vector3 pos = Utils.calcParticlePos(f.Position);
                        
                        // Blood amount scales with the eaten fish: scale 0.5 gives 15 particles.
                        int num = (int)(30.0f * f.Scale);
                        for (int i = 0; i < num; i++)
                        {
                            // Angles from 0 to π/2 keep both velocity parts non-negative, with the
                            // vertical part stretched by the aspect ratio.
                            float angle = (float)(random.NextDouble() * MathHelper.PiOver2);
                            Vector3 vel = new Vector3((float)Math.Cos(angle), (float)Math.Sin(angle) * Config.AspectRatio, 0.0f);
                            blood.AddParticle(pos, vel);
                        }
                    }
                    else
                    {
                        player.KillEffect(blood);
                        player.FlashKill();
                        GameObjectPool.Audio.PlaySound("playerdeath", 0.5f);
                        player.isDeath = true;


                        // Kept so Update can tell when the bar has expired.
                        gameOver = MessagePool.AddInfoBar(960, "GAME OVER", new Vector2(160, 400), new Vector2(160, 300), 2.0f, Color.Red);

                        if(EvolveMode)
                        {
                            StateHiScore state = (StateHiScore)StateManager.getState(GAME_STATES.HISCORE);
                            state.SetScore(player.Name, player.Score);
                        }
                    }
                }                
            }

            // Once the timer falls below zero it is reset to 0.2 before this frame's time is
            // subtracted.
            if (SpawnTimer < 0)
            {
                SpawnTimer = 0.2f;
            }
            SpawnTimer -= gt;

            if (player.isDeath)
            {
                if (playerInput.IsButtonState(player.PlyIndx, Buttons.A, ButtonStateExt.Pressed))
                {
                    MessagePool.Reset();
                    if (EvolveMode)
                    {
                        // In evolve mode the evolved fish is swapped for a new NORMAL species fish
                        // before the reset.
                        player.playerFish = new Fish(FishSprites.SpeciesType.NORMAL, sprites.GetSpecies(FishSprites.SpeciesType.NORMAL), 0, 0.25f, 1);
                    }
                    player.Reset(0);
                    player.Active = true;

                    MaxFish = 16;
                    // The restart minimum is 0.15, lower than the 0.2 set in OnStart.
                    minSize = 0.15f;
                    maxSize = 0.6f;
                    player.Spawn(Config.ScreenCenter);
                }
                else if (playerInput.IsButtonState(player.PlyIndx, Buttons.B, ButtonStateExt.Pressed))
                {
                    GameObjectPool.StateManager.ChangeState(GAME_STATES.MENU);
                }

                // In evolve mode, once the game-over bar is no longer active, play moves to the
                // high-score screen without any button press.
                if(!gameOver.IsActive && EvolveMode)
                {
                    StateManager.ChangeState(GAME_STATES.HISCORE);
                }
            }
            
        }
    }
}
