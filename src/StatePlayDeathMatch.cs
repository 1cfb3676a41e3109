/*
 * Drives a local arena for up to four players through three phases: a join lobby, a live round,
 * and a ranking screen between rounds. Update joins players during the countdown, spawns them at
 * fixed points and scales fish spawning to the largest living player. It resolves fish and
 * player-versus-player collisions and ends the round when at most one player remains. Draw renders
 * the scene into a back buffer, composites it over the warped water map, then overlays particles,
 * messages and either the players' HUD or the ranking. The gameStarted and gameRanking flags
 * select the phase, and Round never goes past 10.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace FishHunter
{
    public class StatePlayDeathMatch : StatePlayCommon
    {

        // Player declaration
        private Player[] player;


        // PlayState Instance values
        private float Countdown;
        /// <summary>
        /// The two flags are never both true: false/false is the lobby, true/false a live round,
        /// and false/true the ranking screen.
        /// </summary>
        private bool gameStarted;
        private bool gameRanking;
        /// <summary>
        /// The join bar is created paused in OnStart and resumed once at least two players have
        /// joined.
        /// </summary>
        private InfoBar joinBar;
        private Ranking ranking;
        private Controller ctrl;
        private NavigationBar navbar;
        /// <summary>
        /// Round starts at 1 in OnStart and is only incremented while below 10.
        /// </summary>
        protected int Round;


        /// <summary>
        /// OnStart sets this to false, so a subclass that wants coop must set it after calling
        /// base.OnStart. It picks the life count on join and reset, and whether player sizes are
        /// shown.
        /// </summary>
        protected bool CoopMode;     // game mode : false == Death Match, true == coop

        /// <summary>
        /// RoundEnd recomputes this as the number of active, living players that still have lives.
        /// The next frame's fish target uses it.
        /// </summary>
        private int playersCount;
        /// <summary>
        /// The array is indexed by player slot, so slot i always spawns at SpawnPoints[i]. Its
        /// length must cover all four slots.
        /// </summary>
        private Vector2[] SpawnPoints = new Vector2[]
        {
            new Vector2(426,240),
            new Vector2(853,240),
            new Vector2(426,480),
            new Vector2(853,480),
        };

        public StatePlayDeathMatch()
        {

        }

        public override void Initialize()
        {


            base.Initialize();

            // There is one slot per PlayerIndex. Slots stay null until that pad presses A in the
            // lobby.
            player      = new Player[4];
            ctrl        = GameObjectPool.ctrl;
            ranking     = new Ranking();


            navbar      = new NavigationBar(Fonts.MenuFont);
        }

        public override void OnStart()
        {
            base.OnStart();


            Round       = 1;
            Countdown   = 5.0f;

            CoopMode    = false;

            // The start and end positions are the same, so the bar stays centred. The countdown
            // value is passed as the bar's time.
            joinBar = MessagePool.AddInfoBar(Config.ScreenWidth, "PRESS A TO JOIN",
                                            new Vector2(0, Config.ScreenCenterY),
                                            new Vector2(0, Config.ScreenCenterY),
                                             Countdown, Color.White, true, 0, false);
            // The bar stays paused until Update counts two joined players.
            joinBar.Pause();

            // cleanup


            for (int i = 0; i < player.Length;i++ )
            {
                if (player[i] != null)
                {
                    player[i].Dispose();
                    player[i] = null;
                }
            }


            // A fresh ranking drops the previous match's results.
            ranking                     = new Ranking();


            gameStarted = false;
            gameRanking = false;

            // maxSize is only a starting value; Update overwrites it every frame from the largest
            // player's size.
            MaxFish     = 10;
            minSize     = 0.15f;
            maxSize     = 0.6f;

            GameObjectPool.fishPool.Clear();

            // The A prompt applies to the ranking screen, where every active player must be ready
            // before the next round.
            navbar.SetSlot(NavigationBar.Slot.ONE, NavigationBar.NavButton.A, "Next round (all players push button)", 0.35f, 0.5f);
            navbar.SetSlot(NavigationBar.Slot.THREE, NavigationBar.NavButton.B,"Back to menu", 0.35f, 0.5f);
        }
        public override void OnEnd()
        {
            base.OnEnd();

            for (int i = 0; i < player.Length; i++)
            {
                if (player[i] != null)
                {
                    player[i].Dispose();
                    player[i] = null;
                }
            }

        }
        
        public override void Draw()
        {
            // The first pass draws shadows, fish, bubbles, DNA and spawned players onto a cleared
            // transparent target. That target is then resolved into backbuffer for the warp pass.
            Config.device.Clear(Color.TransparentBlack);


            for (int i = 0; i < player.Length; i++)
            {
                if (player[i] != null && player[i].Active)
                {
                    sprites.DrawFishShadow(GameObjectPool.SpriteBatch, player[i].playerFish);
                }
            }

            // Fish are drawn after the player shadows, so the shadows sit beneath them.
            sprites.DrawFishPool(GameObjectPool.SpriteBatch, ref GameObjectPool.fishPool);
            
            // draw particle systems

            
            bubbles.Draw(GameObjectPool.SpriteBatch);
            dna.Draw(GameObjectPool.SpriteBatch);

            // draw player fish and tag for multiplayer
            for (int i = 0; i < player.Length; i++)
            {
                if (player[i] != null && player[i].IsSpawned)
                {
                    player[i].DrawPlayerFish(GameObjectPool.SpriteBatch, ref sprites);
                }
            }

            // Everything drawn before this point ends up in backbuffer, and the screen is cleared
            // again below. The order of the calls above therefore decides what gets warped.
            Config.device.ResolveBackBuffer(backbuffer);


            // draw plant and warp effect
            MakeWarp(GameObjectPool.SpriteBatch, player);

            
            Config.device.Clear(Color.Black);
            Map.Draw(GameObjectPool.SpriteBatch,WaterColor.pulserColor);
            // The warped water map is drawn first. effect then composites backbuffer through the
            // map's mask on top of it.
            warpEffect.Draw(GameObjectPool.SpriteBatch, warpMask, Map.GetMap, Vector2.Zero, WaterColor.pulserColor, 0.2f, 10);
            effect.Draw(GameObjectPool.SpriteBatch,Map.GetMask, backbuffer, Vector2.Zero,Color.SeaShell,0.0f, 1.0f);
            
            blood.Draw();
            
            bubbleParticle.Draw();
            dnaParticles.Draw();

            
            Map.DrawPlants(GameObjectPool.SpriteBatch, WaterColor.pulserColor,plantType);


            // MessagePool.Draw needs a begun font batch. Info bars are drawn after End because
            // they do not take the batch.
            GameObjectPool.SpriteBatch.BeginFont(true);
            MessagePool.Draw(GameObjectPool.SpriteBatch, Vector2.Zero);
            GameObjectPool.SpriteBatch.End();
            MessagePool.DrawInfoBars();

            stars.Draw();
            // shaded sprites
            sprites.DrawPredatorSign(GameObjectPool.SpriteBatch, ref GameObjectPool.fishPool);

            // The per-player HUD is only drawn outside the ranking screen.
            if (!gameRanking)
            {
                for (int i = 0; i < player.Length; i++)
                {
                    if (player[i] != null)
                    {
                        player[i].Draw(GameObjectPool.SpriteBatch);
                    }
                }
            }


            if (gameRanking)
            {
                // Ranking data is refreshed from the players and round every frame it is shown.
                ranking.SetData(player, Round);
                ranking.Draw(GameObjectPool.SpriteBatch);
                navbar.Draw(GameObjectPool.SpriteBatch);
            }

        }

        public override void Update(float gt)
        {
            base.Update(gt);


            


            for (int i = 0; i < player.Length; i++)
            {

                
                // Only living, spawned players collect bubbles and DNA.
                if (player[i] != null && !player[i].isDeath && player[i].IsSpawned)
                {
                    bubbles.BubbleEat(player[i]);
                    dna.DnaEat(player[i], true);
                }

            }




            // Fish may grow up to 1.5 times the largest player's size; a largest size of 0.4 gives
            // 0.6. The coop subclass replaces this after the call.
            maxSize = GetMaxPlayerSize(player) * 1.5f;



            if (gameStarted)
            {

                // This picks the active, living player with the largest Size and passes it to
                // SpawnFish. A tie keeps the lower slot, because only a strictly larger Size
                // replaces the current pick.
                Player p = null;
                for(int i = 0; i < player.Length ;i++)
                {
                    
                    if(player[i] != null && player[i].Active && player[i].isDeath == false)
                    {
                        if(p == null)
                        {
                            p = player[i];    
                        }
                        if(p != null && player[i].Size > p.Size)
                        {
                            p = player[i];
                        }
                    }
                }

                // The fish target grows with the number of remaining players and with the round.
                // Three players in round 2 give 10 + 3*3 + 2 = 21.
                SpawnFish( MaxFish + playersCount * 3 + Round,p, minSize, maxSize, 0.8f, 0.4f);
            }

            if (gameStarted && !gameRanking)
            {
                for (int i = 0; i < player.Length; i++)
                {
                    if (player[i] != null)
                    {
                        player[i].Update(gt);
                        // Size markers are reassigned every frame, because the players' sizes
                        // change as they eat.
                        AssignSizeMarkers(player[i], player);

                    
                        if (player[i].IsSpawned && player[i].isDeath == false)
                        {
                            collisionsVsFish(player[i]);
                        }
                       
                    }
                    
                    
                }

                // SpawnTimer is reset to 0.2 whenever it has gone below zero, then counted down.
                // It therefore drops below zero about every 0.2 seconds.
                if (SpawnTimer < 0)
                {
                    SpawnTimer = 0.2f;
                }
               
                SpawnTimer -= gt;
            }

            if (!gameStarted && !gameRanking)
            {
                // joinedPlayers is counted before this frame's joins, so a player who joins now is
                // counted from the next frame.
                int minPlayers = 2;
                int joinedPlayers = 0;
                for (int i = 0; i < player.Length; i++)
                {
                    if (player[i] != null && player[i].Active == true)
                    {
                        joinedPlayers++;
                    }
                }
                // With two or more joined players the join bar resumes. Otherwise B returns to the
                // menu, so B is ignored once two players are in.
                if (joinedPlayers >= minPlayers)
                {
                    joinBar.Resume();
                }
                else if (GameObjectPool.ctrl.IsButtonState(Buttons.B,ButtonStateExt.PRESSED))
                {
                    MessagePool.Reset();
                    StateManager.ChangeState(GAME_STATES.MENU);
                    GameObjectPool.Audio.PlaySound("MenuSelectItem");
                }

                if (Countdown > 0)
                {
                    for (int i = 0; i < player.Length; i++)
                    {
                        // An empty or inactive slot joins when its own pad presses A. An existing
                        // inactive Player is reused instead of being created again.
                        if (player[i] == null || player[i].Active == false)
                        {
                            Controller ctrl = GameObjectPool.ctrl;
                            if ((ctrl.IsButtonState((PlayerIndex)i, Buttons.A, ButtonStateExt.PRESSED)))
                            {
                                if (player[i] == null)
                                {
                                    // The fourth argument is 1 in coop and 3 in death match, the
                                    // same value Reset receives between rounds.
                                    player[i] = new Player((PlayerIndex)i, "Player " + (i + 1), sprites, CoopMode ? 1 : 3, true);
                                }
                                player[i].Active = true;
                                player[i].ShowSize = !CoopMode;
                                GameObjectPool.Audio.PlaySound("join");

                            }
                        }
                    }
                    
                    // The countdown only runs while two or more players are in. The shown seconds
                    // are truncated, so 4.3 remaining shows as 4s and the last second shows 0s.
                    if(joinedPlayers >= minPlayers)
                    {
                        Countdown -= gt;
                        joinBar.Text("PRESS A TO JOIN - GAME STARTS IN " + (int)Countdown + "s");
                    }


                }
                else
                {
                    // Once the countdown reaches zero, every active player spawns at its slot's
                    // point and the live phase begins on the next frame.
                    for (int i = 0; i < player.Length; i++)
                    {
                        if (player[i] != null && player[i].Active == true)
                        {
                            player[i].Spawn(SpawnPoints[i]);
                        }
                    }
                    gameStarted = true;
                }
            }
            else
            {
                // This branch runs both in live rounds and on the ranking screen. An active player
                // who is not spawned but still has lives respawns at its slot's point.
                for (int i = 0; i < player.Length; i++)
                {
                    if (player[i] != null && player[i].Active == true && player[i].IsSpawned == false && player[i].LivesCount > 0)
                    {
                        player[i].Spawn(SpawnPoints[i]);
                    }
                }
            }
            



            if (gameStarted)
            {
                // RoundEnd runs after this frame's collisions and respawns, so a player respawned
                // above still counts as remaining.
                RoundEnd();
            }
                
            if (gameRanking)
            {
                // After round 10 the next-round prompt is removed and only B, back to the menu, is
                // left.
                if (Round == 10) 
                {
                    navbar.SetEmptySlot(NavigationBar.Slot.ONE);
                }

                bool ready = true;
                for (int i = 0; i < player.Length; i++)
                {
                    // Each active player's own A press toggles Ready, so a second press cancels
                    // it. From round 10 on, presses are ignored.
                    if (Round < 10 && player[i] != null && player[i].Active == true && ctrl.IsButtonState(player[i].PlyIndx, Buttons.A, ButtonStateExt.PRESSED))
                    {

                        player[i].Ready = !player[i].Ready;
                        GameObjectPool.Audio.PlaySound("join");
                    }
                }
                for (int i = 0; i < player.Length; i++)
                {
                    // The next round starts only when every active player is ready; empty or
                    // inactive slots do not hold it back.
                    if (player[i] != null && player[i].Active == true && player[i].Ready == false)
                    {
                        ready = false;
                        
                    }
                }

                // The next round goes straight into the live phase: fish are cleared and each
                // active player is reset with the mode's life count, without revisiting the lobby.
                if (ready == true && Round < 10) 
                {
                    GameObjectPool.fishPool.Clear();
                    Round++;
                    gameStarted = true;
                    gameRanking = false;
                    for (int i = 0; i < player.Length; i++)
                    {
                        if (player[i] != null && player[i].Active == true)
                        {
                            player[i].Reset(CoopMode ? 1 : 3);
                            player[i].Active = true;
                        }
                    }


                }
                else if (ctrl.IsButtonState(Buttons.B,ButtonStateExt.PRESSED))
                {

                    // This exit goes through GameObjectPool.StateManager, while the lobby's B path
                    // also clears MessagePool before changing state.
                    GameObjectPool.StateManager.ChangeState(GAME_STATES.MENU);

                }
            }

        } // Update

        /// <summary>
        /// Resolves one player's collisions for the frame. It first checks the player against the
        /// fish pool, then against the fish of each other eligible player.
        /// </summary>
        public virtual void collisionsVsFish(Player _player)
        {
            if (_player.isDeath == false)
            {
                Fish fish = sprites.checkCollision(_player.playerFish);
                if (fish != null)
                {

                    // Eating needs the player to be at least as large by GetRealSize, except that
                    // angel fish can always be eaten.
                    if (fish.GetRealSize <= _player.GetRealSize || fish.type == FishSprites.SpeciesType.ANGEL) //if player is bigger or is angel..
                    {

                        fish.Active = false;
                        _player.Feed(fish,1,false);
                        sprites.FishEaten(fish);
                        if (random.Next(2) == 0)
                        {
                            // Half the time a DNA pickup is dropped 32 pixels below the eaten
                            // fish.
                            dna.Add(fish.Position + new Vector2(0, 32), 1, fish);
                        }
                        Vector3 pos = Utils.calcParticlePos(fish.Position);
                        // The blood count scales with fish size: Scale 0.5 gives 15 particles.
                        // Angles stay within a quarter turn, so both speed components are
                        // non-negative, and vertical speed is stretched by the aspect ratio.
                        for (int i = (int)(30 * fish.Scale); i > 0; i--)
                        {
                            float angle = ((float)(random.NextDouble() * MathHelper.PiOver2));
                            Vector3 speed = new Vector3((float)Math.Cos(angle), (float)Math.Sin(angle) * Config.AspectRatio, 0);
                            blood.AddParticle(pos, speed);
                        }
                    }
                    else if (_player.Invulnerable == false)
                    { //if bigger, kill player

                        // Each hit costs one level. The player dies only on reaching level 0, and
                        // every other active, living player then scores 5; above level 0 the hit
                        // only plays a sound.
                        _player.DegradeLevel();
                        _player.KillEffect(blood);
                        if (_player.GetLevel == 0)
                        {
                            _player.KillPlayer();
                            // The eliminated bar and death sound appear only once the last life is
                            // gone.
                            if (_player.LivesCount == 0)
                            {
                                MessagePool.AddInfoBar(Config.ScreenWidth, _player.Name + " is eliminated !",
                                                                    new Vector2(0, Config.ScreenCenterY),
                                                                    new Vector2(0, Config.ScreenCenterY), 0.6f, Color.Red,true,0.25f, true);
                                GameObjectPool.Audio.PlaySound("playerdeath",0.5f);
                            }

                            for (int i = 0; i < player.Length; i++)
                            {
                                if (player[i] != null && player[i].isDeath == false && player[i].Active && player[i].PlyIndx != _player.PlyIndx)
                                {
                                    player[i].ScorePlayer(5, false);
                                }
                            }
                        }
                        else
                        {
                            GameObjectPool.Audio.PlaySound("auc");
                        }
                    }
                    
                }
            }

            // Only other players who are spawned, active and not invulnerable are checked. Update
            // calls this method only for spawned, living players.
            for (int i = 0; i < player.Length; i++)
            {
                if (player[i] != null
                    && !player[i].Invulnerable
                    && _player.PlyIndx != player[i].PlyIndx 
                    && player[i].IsSpawned && player[i].Active && !player[i].Invulnerable)
                {
                    Fish fish = sprites.checkCollisionFish2Fish(_player.playerFish, player[i].playerFish);
                    if (fish != null)
                    {

                        // The higher level wins. On equal levels, CanIEatYou decides, with the
                        // other player's fish passed first. The winner is fed with an amount of 20
                        // and shows the kill flash.
                        if (player[i].GetLevel < _player.GetLevel || (player[i].GetLevel == _player.GetLevel && CanIEatYou( player[i].playerFish,_player.playerFish) == true ))
                        {
                            player[i].KillEffect(blood);
                            player[i].KillPlayer();
                            _player.Feed(fish, 20, false);
                            _player.FlashKill(false);
                            
                            GameObjectPool.Audio.PlaySound("p2pkill");
                            if (player[i].LivesCount == 0)
                            {
                                MessagePool.AddInfoBar(Config.ScreenWidth, player[i].Name + " is eliminated !",
                                                                    new Vector2(0, Config.ScreenCenterY),
                                                                    new Vector2(0, Config.ScreenCenterY), 0.6f, Color.Red, true, 0.25f, true);
                                GameObjectPool.Audio.PlaySound("playerdeath",0.5f);

                            }

                            
                            
                        }

                    }
                }

            }
            
        }

        /// <summary>
        /// Counts active, living players that still have lives. When one or none remain, the round
        /// ends and the ranking phase begins. The method returns true whenever a round was running.
        /// </summary>
        private bool RoundEnd()
        {
            if (gameStarted == true)
            {

                playersCount = 0;
                for (int i = 0; i < player.Length; i++)
                {
                    if (player[i] != null && player[i].Active == true && player[i].isDeath == false && player[i].LivesCount > 0)
                    {
                        playersCount++;
                    }
                }
                    
                // For example, four players with two of them eliminated leaves 2, and the round
                // goes on.
                if (playersCount <= 1)
                {
                    gameStarted = false;
                    gameRanking = true;
                }
                else { return true; }

            
                return true;
            }
            return false;
        }
    }
}
