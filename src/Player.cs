/*
 * Runs the fish that one person controls. Init builds a Fish from FishSprites, then Update reads
 * the gamepad each frame to steer it, boost it, wrap it across the screen and make it thinner with
 * speed. Feed is called when something is eaten: it adds combo score, makes the body fatter and
 * counts experience, and on a level-up it raises PLAYER_GROW, which the GrowEvent handler
 * registered in Init picks up. EvolveEvent is registered only by the five-argument constructor; it
 * moves the fish to its next body or species and reloads its speed parameters. Reset clears
 * Active, and Spawn places the fish only while Active is true and lives remain, so the caller must
 * set Active after a Reset. Draw renders the HUD, and DrawPlayerFish renders the fish, plus a
 * wrapped copy when it crosses a screen edge.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace FishHunter
{
    public class Player : GameObject
    {
        /// <summary>
        /// Supplies the name, PlayerIndex, profile picture and controller; Update copies its
        /// Controller into ctrl every frame.
        /// </summary>
        public PlayerInstance playerInstance;

        private FishSprites sprites;
        public Fish playerFish;

        /// <summary>
        /// ctrl is overwritten from playerInstance.Controller at the start of each Update, so the
        /// ControllerPad assigned in Init is only used until the first Update.
        /// </summary>
        private Controller ctrl, prevctrl;
        /// <summary>
        /// The initial 150 is replaced by fishParams.Accel in Reset and again after a successful
        /// evolve.
        /// </summary>
        private float Accel = 150;
        /// <summary>
        /// Velocity added to Position as Speed * gt in Update; X is clamped to topSpeed and Y to
        /// 80% of it, both scaled by stick tilt.
        /// </summary>
        public Vector2 Speed;
        /// <summary>
        /// Drawn scale of the fish: 0.35 after Reset, plus 0.025 per level in single-player or 0.05
        /// in multiplayer (DegradeLevel subtracts the same step).
        /// </summary>
        public float Size;

        /// <summary>
        /// Exp counts meals since the last level-up and NextExpLevel is Level + 1, so level 1 needs
        /// 2 meals, level 2 needs 3, and so on.
        /// </summary>
        private int Level;
        private float Exp;
        private float NextExpLevel;
        /// <summary>
        /// One-shot black-red-black pulse restarted by each Feed; Update uses its red channel to
        /// briefly enlarge the fish.
        /// </summary>
        private Pulser growPulse;

        private float Agility;
        private float FatFactor;
        public float Grow;

        /// <summary>
        /// Set by KillPlayer and cleared by Reset and Spawn; while true, input is ignored and the
        /// fish drifts upward with friction.
        /// </summary>
        public bool isDeath;

        public int Score;
        /// <summary>
        /// Combo multiplies score; it rises when a meal comes while ComboTime, refreshed to 2
        /// seconds per meal, has not yet run down in Update.
        /// </summary>
        private int Combo;
        private float ComboTime;

        /// <summary>
        /// Sum of the species' Speed and SpeedRange; only SpeedFactor divides by it.
        /// </summary>
        private float MaxSpeedFactor;
        private float MaxSpeed;

        private int EatenShark;
        private int EatenNormal;
        private int EatenSpeed;

        /// <summary>
        /// Counts down in Update; every 0.5 seconds fast horizontal swimming lengthens (slims) the
        /// body.
        /// </summary>
        private float checkTimer = 0f;
        /// <summary>
        /// growthBar shows Exp out of NextExpLevel; boost shows boostValue, which AddAir fills and
        /// the right trigger drains.
        /// </summary>
        private HPBar growthBar;
        private HPBar boost;
        private float boostValue;
        /// <summary>
        /// Position moved half the collision width against Dir, recomputed every Update.
        /// </summary>
        public Vector2 headPosition;
        /// <summary>
        /// Rewritten every live Update from the right trigger, and forced off when boostValue
        /// reaches 0.
        /// </summary>
        public bool useBoost = false;
        /// <summary>
        /// fatMessage latches so the "is fat" bar, sound and FART event fire once, until BodyLength
        /// exceeds 1 again.
        /// </summary>
        private bool fatMessage;
        private bool fitMessage;

        private SRandom random;
        /// <summary>
        /// At least 1 after Reset; KillPlayer lowers it and clamps it to 0..10.
        /// </summary>
        private int Lives;
        private bool Multiplayer;
        /// <summary>
        /// Gates the fish's own Update and the screen wrap and bounds in Update; set by Spawn and
        /// cleared by Reset and KillPlayer.
        /// </summary>
        private bool Spawned = false;

        /// <summary>
        /// Seconds of spawn protection: Invulnerable holds while it is &gt;= 0, the fish blinks,
        /// and PLAYER_SPAWN is raised each frame while it is &gt; 0.
        /// </summary>
        private float Spawning = 0f;
        private Sprite heart;
        /// <summary>
        /// Set to 1 by KillPlayer and counted down in Update; Draw uses it to fade out the heart
        /// that was just lost.
        /// </summary>
        private float heartGlow;

        private Sprite arrow;
        public Player.PlayerStatistics Stats;

        private FishSprites.SpeciesParams fishParams;

        /// <summary>
        /// Set to 1 on level-up; PLAYER_GROW_PARTICLES is raised each frame while it is positive.
        /// </summary>
        private float levelUpTime;

        private Pulser glowPulser;
        /// <summary>
        /// Toggled by the X button; DrawPlayerFish passes it to DrawFishGlowed.
        /// </summary>
        private bool glow;

        /// <summary>
        /// Set to 1 second by the Y button; while it is &gt;= 0 the arrow and name are drawn and
        /// the size dots are hidden.
        /// </summary>
        private float ShowPlayerMarker = 0f;
        public bool ShowSize = false;
        public bool Disposed = false;
        /// <summary>
        /// The static flash, dot and skull textures are shared by all Player instances and loaded
        /// by the first Init that finds them null.
        /// </summary>
        static private Sprite flash = null;
        /// <summary>
        /// 1 after FlashKill, fading in Update; Reset sets -1 so Draw's positive check skips the
        /// flash.
        /// </summary>
        private float killFlashTime = 0f;
        private Color killFlashColor;

        /// <summary>
        /// How many dots Draw places above the fish in multiplayer when ShowSize is set.
        /// </summary>
        private int sizeMarkers = 0;
        static private Sprite sizeDot = null;

        static private Texture2D skull = null;
        public bool Ready = false;

       /// <summary>
       /// Single-player setup: lives 0 is raised to 1 by Reset, and no DNA_EVOLVE handler is
       /// registered.
       /// </summary>
       public Player(PlayerIndex index, string name, FishSprites fishSprites)
        {
            Multiplayer = false;
            Init(index, name, fishSprites, 0);
        }
        
       /// <summary>
       /// Multiplayer is assigned before Init because the Reset inside Init branches on it.
       /// </summary>
       public Player(PlayerIndex index, string name, FishSprites fishSprites, int lives, bool _multiplayer)
       {
           Multiplayer = _multiplayer;
           Init(index, name, fishSprites, lives);
           AddEvolveEvent();
       }

       /// <summary>
       /// Loads the shared textures once, creates the fish of GameObjectPool.SelectedType, resets
       /// the game state, and then creates the pulsers, bars, sprites and event handler.
       /// </summary>
       private void Init(PlayerIndex index, string name, FishSprites fishSprites, int lives)
       {
            if (flash == null)
                flash = new Sprite(Config.content, "playerFlash", null, Color.White);
            if(sizeDot == null)
                sizeDot = new Sprite(Config.content, "dot", null, Color.White);
            if(skull == null)
                skull = Config.content.Load<Texture2D>("skull");

            playerInstance = new PlayerInstance(index, name, GameObjectPool.Game);

            sprites = fishSprites;
            // The fish is created from the selected type at scale 1; Reset then sets its parts and
            // colour.
            playerFish = fishSprites.SpawnFish(GameObjectPool.SelectedType, 1f, 1f);
            playerFish.Layer = 0;
            fishParams = fishSprites.GetFishParams(playerFish);

            // Must run after sprites and playerFish are assigned, because Reset reads both.
            Reset(lives);

            ctrl = new ControllerPad(GameObjectPool.Game);

            growPulse = new Pulser();
            growPulse.addColor(new Color(0, 0, 0));
            growPulse.addColor(new Color(255, 0, 0));
            growPulse.addColor(new Color(0, 0, 0));
            growPulse.setSpeed(0.75f);
            growPulse.loop = false;

            // Every Player registers for PLAYER_GROW, so one player's level-up calls the GrowEvent
            // of every registered player; GrowEvent filters by index.
            Events.Add(new Event(Event.EventType.PLAYER_GROW, new Event.EventCallParam(GrowEvent)));

            // The boost bar glows when at its maximum, the growth bar when it increases; both are
            // narrowed to 35% width.
            boost = new HPBar(Config.content, "bar", "bar_frame", "bar_glow", HPBar.GlowType.PULSE, HPBar.GlowOn.MAX, 1f, 1f, Color.Cyan, new Color(0, 0, 0, 0), Color.DarkGreen, 5f);
            boost.Width *= 0.35f;

            growthBar = new HPBar(Config.content, "bar", "bar_frame", "bar_glow", HPBar.GlowType.PULSE, HPBar.GlowOn.INCREASE, 1f, 1f, Color.LimeGreen, new Color(0, 0, 0, 0), Color.DarkGreen, 1f);
            growthBar.Width *= 0.35f;

            heart = new Sprite(Config.content, "heart", "heart_glow", Color.White);
            arrow = new Sprite(Config.content, "arrow", null, Color.White);

            random = new SRandom();
            Stats = new PlayerStatistics();

            glow = false;
            glowPulser = new Pulser();
            glowPulser.addColor(new Color(170, 0, 0));
            glowPulser.addColor(new Color(255, 0, 0));
            glowPulser.setSpeed(1.5f);
            glowPulser.start();
       }

       /// <summary>
       /// Registers EvolveEvent for DNA_EVOLVE; Dispose later calls Events.ClearHandlers for
       /// DNA_EVOLVE and DNA_GET.
       /// </summary>
       public void AddEvolveEvent()
       {
           Events.Add(new Event(Event.EventType.DNA_EVOLVE, new Event.EventCallParam(EvolveEvent)));
       }

        /// <summary>
        /// Restores a fresh game state and leaves Active false. In multiplayer it forces the NORMAL
        /// species with part index 0 and a body colour chosen by player index.
        /// </summary>
        public void Reset(int lives)
       {
           Ready = false;
           isDeath = false;
           this.Active = false;
           Spawned = false;
           Combo = 1;
           Lives = lives;
           // Zero or negative lives become 1, so a fresh player can always spawn at least once.
           if (Lives < 1)
               Lives = 1;

           Score = 0;
           Size = 0.35f;
           playerFish.BodyLength = 1f;
           playerFish.BodyColor = GameObjectPool.SelectedColor;

           playerFish.Head = GameObjectPool.SelectedIndex;
           playerFish.Body = GameObjectPool.SelectedIndex;
           playerFish.Tail = GameObjectPool.SelectedIndex;

           if(!Multiplayer)
           {
             playerFish.ColorIndex = GameObjectPool.SelectedIndex;
             playerFish.FeaturesIndex = GameObjectPool.SelectedIndex;
           }
           else
           {
                // Indexed by PlyIndx, so players One to Four get White, Red, Green and Yellow.
                Color[] colors = new Color[4] { Color.White, Color.Red, Color.Green, Color.Yellow };
                playerFish.type = FishSprites.SpeciesType.NORMAL;
                playerFish.Head = 0;
                playerFish.Body = 0;
                playerFish.Tail = 0;

                playerFish.ColorIndex = 0;
                playerFish.FeaturesIndex = 0;
                playerFish.BodyColor = colors[(int)PlyIndx];
           }

           // Re-read after the type and parts are set, because the parameters depend on them.
           fishParams = sprites.GetFishParams(playerFish);
           Speed = Vector2.Zero;
           Position = Config.ScreenCenter;

           Level = 1;
           Exp = 0;
           NextExpLevel = 2;

           // Movement parameters come from the species parameters chosen above.
           MaxSpeedFactor = fishParams.Speed + fishParams.SpeedRange;
           Accel = fishParams.Accel;
           Agility = fishParams.Agility;
           EatenShark = EatenNormal = 0;
           fatMessage = false;
           fitMessage = false;
           // Negative, so Draw's killFlashTime > 0 test fails until FlashKill runs.
           killFlashTime = -1f;
           boostValue = 0f;
       }

       /// <summary>
       /// Speed magnitude over 110% of MaxSpeedFactor; for example, MaxSpeedFactor 100 and speed 55
       /// give 0.5. Update raises MAX_SPEED above 0.99, which needs speed above 108.9.
       /// </summary>
       public float SpeedFactor
       {
           get
           {
               return Math.Abs(Speed.Length() / (MaxSpeedFactor * 1.1f));
           }
       }

       public bool HasGlow
       {
            get
            {
                return glow;
            }
       }

       public Color GlowColor
       {
            get
            {
                // DrawPlayerFish replaces the alpha of this colour with the glow pulser's red
                // channel.
                return playerFish.BodyColor;
            }
       }

       public bool IsMultiplayer
       {
           get
           {
               return Multiplayer;
           }
       }

       public float GetRealSize
       {
           get
           {
               return playerFish.GetRealSize;
           }
       }

        /// <summary>
        /// Marks the player dead and unspawned, removes one life clamped to 0..10, and starts the
        /// lost-heart fade; multiplayer also gets a red screen flash.
        /// </summary>
        public void KillPlayer()
        {
            isDeath = true;
            Spawned = false;
            Lives = (int)MathHelper.Clamp(Lives - 1, 0, 10);
            heartGlow = 1f;

            if (Multiplayer)
                FlashKill(true);
        }

        /// <summary>
        /// Red for a kill, lime green otherwise; Draw fades it over one second and only in
        /// multiplayer.
        /// </summary>
        public void FlashKill(bool killed = true)
        {
            if (killed)
            {
                killFlashTime = 1f;
                killFlashColor = Color.Red;
            }
            else
            {
                killFlashTime = 1f;
                killFlashColor = Color.LimeGreen;
            }
        }

        public void AssignSizeMarker(int cnt)
        {
            sizeMarkers = cnt;
        }

        /// <summary>
        /// Update and Draw dereference playerFish, so they must not run after this nulls it.
        /// </summary>
        public void Dispose()
        {
            Disposed = true;
            playerFish = null;
            playerInstance.Dispose();
            Events.ClearHandlers(Event.EventType.DNA_GET);
            Events.ClearHandlers(Event.EventType.DNA_EVOLVE);
        }

       public string Name
       {
           get
           {
               return playerInstance.PlayerName;
           }
       }

       public PlayerIndex PlyIndx
       {
           get
           {
               return playerInstance.Index;
           }
       }

       /// <summary>
       /// Places the fish and returns true only when Active and Lives &gt; 0, giving 3 seconds of
       /// protection and topping boost up to 20% of its maximum. For example, with a maximum of 10,
       /// a boostValue of 1 becomes 2. With no lives it marks the player dead and returns false.
       /// </summary>
       public bool Spawn(Vector2 _pos)
       {
           if(Active)
           {
               if (Lives > 0)
               {
                   // DegradeLevel can lower Level to 0; spawning restores level 1.
                   if (Level == 0)
                   {
                       Level = 1;
                       NextExpLevel = 2;
                   }
                   isDeath = false;
                   Position = _pos;
                   Spawned = true;
                   Spawning = 3f;
                   if (boostValue / boost.MaxValue < 0.2f)
                   {
                       boostValue = boost.MaxValue * 0.2f;
                   }
                   GameObjectPool.Audio.PlaySound("spawn");
                   return true;
               }
               else
               {
                   Lives = (int)MathHelper.Clamp(Lives, 0, 10);
                   isDeath = true;
                   return false;
               }
           }
           return false;
       }

       /// <summary>
       /// In single-player only the matching player shows the "GROW UP !" bar; the level-up sound
       /// plays in every handler instance that receives the event.
       /// </summary>
       public void GrowEvent(Dictionary<Events.PARAM_TYPE, object> paramList)
       {
           if(!Multiplayer)
           {
               PlayerIndex _index = (PlayerIndex)paramList[Events.PARAM_TYPE.INDEX];

               if (_index == PlyIndx)
               {
                   MessagePool.AddInfoBar(Config.ScreenWidth, "GROW UP !", new Vector2(0f, Config.ScreenCenterY), new Vector2(0f, Config.ScreenCenterY), 0.2f, Color.White, true, 0f, true);
               }
           }
            GameObjectPool.Audio.PlaySound("levelup", 0.1f);
       }

       /// <summary>
       /// Ignores a null list and other players' indices. Within a species it advances all part
       /// indices together if the next body is unlocked. At the last body it moves along NORMAL,
       /// NORMAL2, PIRANHIA, SHARK, HERO if the next species is unlocked, resetting parts to 0;
       /// HERO does not evolve further.
       /// </summary>
       public void EvolveEvent(Dictionary<Events.PARAM_TYPE, object> paramList)
       {
           if (paramList != null)
           {
               PlayerIndex _index = (PlayerIndex)paramList[Events.PARAM_TYPE.INDEX];
               if (_index == PlyIndx)
               {
                   //evolve
                   FishSprites.Species sp = sprites.GetSpecies(playerFish.type);
                   bool evolved = false;

                   // For example, with 4 bodies and Body 2, the fish moves to body 3 if param[3]
                   // is not Locked; at Body 3 the species branch runs instead.
                   if (playerFish.Body < sp.bodies.Count - 1)
                   {
                       // sp.param is indexed by body index, so it needs an entry for each body.
                       if (!sp.param[(playerFish.Body + 1)].Locked)
                       {
                           playerFish.Body++;
                           playerFish.Head++;
                           playerFish.Tail++;
                           playerFish.ColorIndex++;
                           playerFish.FeaturesIndex++;
                           GameObjectPool.Audio.PlaySound("grow");
                           evolved = true;
                       }
                   }
                   else
                   {
                       //next species
                       if (playerFish.type != FishSprites.SpeciesType.HERO)
                       {
                           switch (playerFish.type)
                           {
                               case FishSprites.SpeciesType.NORMAL:
                                   if (!sprites.GetSpecies(FishSprites.SpeciesType.NORMAL2).Locked)
                                   {
                                       playerFish.type = FishSprites.SpeciesType.NORMAL2;
                                       evolved = true;
                                   }
                                   break;
                               case FishSprites.SpeciesType.NORMAL2:
                                   if (!sprites.GetSpecies(FishSprites.SpeciesType.PIRANHIA).Locked)
                                   {
                                       playerFish.type = FishSprites.SpeciesType.PIRANHIA;
                                       evolved = true;
                                   }
                                   break;
                               case FishSprites.SpeciesType.PIRANHIA:
                                   if (!sprites.GetSpecies(FishSprites.SpeciesType.SHARK).Locked)
                                   {
                                       playerFish.type = FishSprites.SpeciesType.SHARK;
                                       evolved = true;
                                   }

                                   break;
                               case FishSprites.SpeciesType.SHARK:
                                   if (!sprites.GetSpecies(FishSprites.SpeciesType.HERO).Locked)
                                   {
                                       playerFish.type = FishSprites.SpeciesType.HERO;
                                       evolved = true;
                                   }
                                   break;
                           }
                           if (evolved)
                           {
                               playerFish.Body = 0;
                               playerFish.Head = 0;
                               playerFish.Tail = 0;
                               playerFish.ColorIndex = 0;
                               playerFish.FeaturesIndex = 0;
                               GameObjectPool.Audio.PlaySound("grow");
                           }
                       }
                   }
                   // Speed, Accel and Agility are reloaded only when the appearance actually
                   // changed.
                   if (evolved)
                   {
                       fishParams = sprites.GetFishParams(playerFish);
                       MaxSpeedFactor = fishParams.Speed + fishParams.SpeedRange;
                       Accel = fishParams.Accel;
                       Agility = fishParams.Agility;
                   }
               }
           }
       }

        /// <summary>
        /// The multiplier is Combo, except in non-coop multiplayer where it is 1. For example,
        /// score 50 with Combo 3 shows "50 x 3" and adds 150. The popup is shown only for a
        /// positive score, but any score is added.
        /// </summary>
        public void ScorePlayer(int score, bool coop)
        {
            int cMul = Multiplayer && coop == false ? 1 : Combo;
            if(score > 0)
                MessagePool.ShowScore(Position + new Vector2(0f, 16f), score.ToString() + ((cMul <= 1) ? "" : " x " + cMul));
            Score += score * cMul;
            Stats.Score += score * cMul;
        }

        /// <summary>
        /// Base score is scale * 250, or scale * 2000 for ANGEL; for example, a fish of scale 0.4
        /// gives 100 or 800. It always counts as coop.
        /// </summary>
        public void Feed(Fish fish)
        {
            int score = (int)(fish.Scale * 250f);
            if (fish.type == FishSprites.SpeciesType.ANGEL)
                score = (int)(fish.Scale * 2000f);
            Feed(fish, score, true);
        }

       public void Feed(Fish fish, int score, bool coop)
       {
           // ComboTime still runs down between meals, so a meal within 2 seconds of the last one
           // extends the combo and a later one restarts it at 1.
           if (ComboTime > 0f)
           {
               Combo++;
               GameObjectPool.Audio.PlaySound("mniam");
           }
           else
               Combo = 1;

           ComboTime = 2f;

           // Runs after Combo is updated, so this meal already gets the new multiplier.
           ScorePlayer(score, coop);
           Stats.FishEaten++;
           Exp++;

           // An ANGEL eaten in multiplayer fills experience, forcing the level-up below.
           if (fish.type == FishSprites.SpeciesType.ANGEL && Multiplayer)
               Exp = NextExpLevel;

           // Each meal shortens BodyLength, which means a fatter fish, by 0.15 * FatFactor, kept
           // in 0.5..1.1; for example, 1.0 becomes 0.85 when FatFactor is 1. Update scales top
           // speed by BodyLength and thrust by its square.
           playerFish.BodyLength = MathHelper.Clamp(playerFish.BodyLength - 0.15f * fishParams.FatFactor, 0.5f, 1.1f);

            int sn = random.Next(8) + 1;
            GameObjectPool.Audio.PlaySound("eat" + sn, 1f);
            growPulse.start();
            

           // On level-up, Exp restarts at 0 and the threshold becomes the new Level + 1.
           if (Exp >= NextExpLevel)
           {
               Level++;
               Exp = 0;
               NextExpLevel = Level + 1;
               if (Multiplayer)
                   Size += 0.05f;
               else
                   Size += 0.025f;
               
               // INDEX is included so PLAYER_GROW handlers can tell which player grew.
               Dictionary<Events.PARAM_TYPE, object> paramList = new Dictionary<Events.PARAM_TYPE, object>();
               paramList.Add(Events.PARAM_TYPE.POSITION, Position);
               paramList.Add(Events.PARAM_TYPE.SCALE, Size);
               paramList.Add(Events.PARAM_TYPE.FISH_WIDTH, playerFish.GetWidth);
               paramList.Add(Events.PARAM_TYPE.DIR, Dir);
               paramList.Add(Events.PARAM_TYPE.INDEX, PlyIndx);
               Events.RaiseEvent(Event.EventType.PLAYER_GROW, paramList);
               levelUpTime = 1f;
           }
       }

       /// <summary>
       /// Drops one level and one size step, caps Exp just below the new threshold, and gives 0.7
       /// seconds of blink protection. For example, Level 3 with Exp 3 becomes Level 2 with
       /// NextExpLevel 3 and Exp 2.
       /// </summary>
       public void DegradeLevel()
       {
           Level--;

           NextExpLevel = Level + 1;
           if (Exp >= NextExpLevel)
               Exp = NextExpLevel - 1;

           Spawning = 0.7f;

           if (Multiplayer)
               Size -= 0.05f;
           else
               Size -= 0.025f;
       }

       /// <summary>
       /// The result is clamped to 0..boost.MaxValue, so a negative amount drains the bar.
       /// </summary>
       public void AddAir(float air)
       {
           boostValue = MathHelper.Clamp(boostValue + air, 0f, boost.MaxValue);
           boost.Value = boostValue;
       }

       public int Dir
       {
           get { return playerFish.Dir; }
       }

       public int GetLevel
       {
           get { return Level; }
       }

       /// <summary>
       /// Spawning starts at 0, so this is true until the first Update decrements it.
       /// </summary>
       public bool Invulnerable
       {
           get { return Spawning >= 0f; }
       }

       public bool IsSpawned
       {
           get { return Spawned; }
       }

       public int LivesCount
       {
           get { return Lives; }
       }

       /// <summary>
       /// Each frame: advance timers and bars, take the current controller, derive top speed and
       /// thrust from body length, apply stick input (or a dead drift), apply friction and boost
       /// drain, move, then clamp position and raise effect events.
       /// </summary>
       public void Update(float gt)
        {
            ComboTime -= gt;
            growPulse.Update(gt);

            playerInstance.Update(gt);
            ctrl = playerInstance.Controller;
            glowPulser.Update(gt);

            boost.Update(gt);
            growthBar.Update(gt);
            boost.Value = boostValue;
            growthBar.Value = Exp;
            growthBar.MaxValue = NextExpLevel;

            // For example, Speed + SpeedRange = 100 and BodyLength 0.85 give a topSpeed of 85.
            float topSpeed = (fishParams.Speed + fishParams.SpeedRange) * playerFish.BodyLength;

            // The pulse's red channel, 0 to 255, enlarges the drawn scale by up to 35%; at the
            // peak, Size 0.4 draws as 0.54.
            playerFish.SetScale(Size + Size * 0.35f * growPulse.pulserColorV3.X / 255f);
            playerFish.TurnAgility = 2f + Agility * 2f;

            checkTimer -= gt;
            if (checkTimer < 0f)
            {
                checkTimer = 0.5f;
                // Swimming faster than half of topSpeed horizontally adds 0.05 to BodyLength per
                // 0.5 seconds, so going from 0.5 to 1.0 takes 10 checks, or 5 seconds.
                if (Math.Abs(Speed.X) > topSpeed / 2f)
                {
                    playerFish.BodyLength = MathHelper.Clamp(playerFish.BodyLength + 0.05f, 0.5f, 1.1f);
                }
            }

            bool dofric = false;

            // With Accel 150 and BodyLength 0.85, thrust is 0.7225 * 150, about 108.4.
            float thrust = playerFish.BodyLength * playerFish.BodyLength * Accel;

            // Boost doubles both the speed cap and the thrust.
            if (useBoost)
            {
                topSpeed *= 2f;
                thrust *= 2f;
            }

            // When dead, the multiplier stays (1,1); when alive it is the absolute stick tilt,
            // which scales both acceleration and the clamp, so a half tilt caps speed at half.
            Vector2 mulVal = new Vector2(1f, 1f);

            if (!isDeath)
            {
                mulVal = ctrl.getCurrentGamePadState(PlyIndx).ThumbSticks.Left;
                mulVal.X = Math.Abs(mulVal.X);
                mulVal.Y = Math.Abs(mulVal.Y);

                // A live fish's thrust is doubled again, so boosting gives four times the base.
                thrust *= 2f;
                float agill = 1f;
                if (ctrl.IsButtonState(PlyIndx, Buttons.LeftThumbstickUp, ButtonStateExt.STATE_ON))
                {
                    if (Speed.Y > 0)
                        agill = 1f;
                    // Vertical speed is capped at 80% of topSpeed times the tilt. Acceleration per
                    // second is thrust * (1 + Agility); for example, thrust 100, Agility 0.5, gt
                    // 0.016 and full tilt give 2.4 per frame.
                    Speed.Y = MathHelper.Clamp(Speed.Y - (thrust + (thrust * Agility * agill)) * gt * mulVal.Y, -topSpeed * 0.8f * mulVal.Y, topSpeed * 0.8f * mulVal.Y);
                    dofric = true;
                }

                agill = 1f;
                if (ctrl.IsButtonState(PlyIndx, Buttons.LeftThumbstickDown, ButtonStateExt.STATE_ON))
                {
                    if (Speed.Y < 0)
                        agill = 1f;
                    Speed.Y = MathHelper.Clamp(Speed.Y + (thrust + (thrust * Agility * agill)) * gt * mulVal.Y, -topSpeed * 0.8f * mulVal.Y, topSpeed * 0.8f * mulVal.Y);
                    dofric = true;
                }

                agill = 1f;
                if (ctrl.IsButtonState(PlyIndx, Buttons.LeftThumbstickLeft, ButtonStateExt.STATE_ON))
                {
                    if (Speed.X > 0)
                        agill = 1f;
                    // Pressing left while Dir is -1 turns the fish; the turn sound plays only if a
                    // turn is not already under way.
                    Speed.X = MathHelper.Clamp(Speed.X - (thrust + (thrust * Agility * agill)) * gt * mulVal.X, -topSpeed * mulVal.X, topSpeed * mulVal.X);
                    dofric = true;
                    if (playerFish.Dir == -1)
                    {
                        if (!playerFish.isTurning)
                            GameObjectPool.Audio.PlaySound("turn", 0.7f);
                        playerFish.TurnFish();
                    }
                }
                agill = 1f;
                if (ctrl.IsButtonState(PlyIndx, Buttons.LeftThumbstickRight, ButtonStateExt.STATE_ON))
                {
                    if (Speed.X < 0)
                        agill *= 1f;
                    // Mirrors the left case: pressing right while Dir is 1 turns the fish.
                    Speed.X = MathHelper.Clamp(Speed.X + (thrust + (thrust * Agility * agill)) * gt * mulVal.X, -topSpeed * mulVal.X, topSpeed * mulVal.X);
                    dofric = true;
                    if (playerFish.Dir == 1)
                    {
                        if (!playerFish.isTurning)
                            GameObjectPool.Audio.PlaySound("turn2", 0.7f);
                        playerFish.TurnFish();
                    }
                }
                useBoost = ctrl.IsButtonState(PlyIndx, Buttons.RightTrigger, ButtonStateExt.STATE_ON);

                // CLICKED fires once per press, so holding X toggles glow only once.
                if (ctrl.IsButtonState(PlyIndx, Buttons.X, ButtonStateExt.STATE_CLICKED))
                {
                    glow = !glow;
                }

                if (ctrl.IsButtonState(PlyIndx, Buttons.Y, ButtonStateExt.STATE_CLICKED))
                {
                    ShowPlayerMarker = 1f;
                }

                if(Math.Abs(Speed.X) > Stats.MaxSpeed) Stats.MaxSpeed = Math.Abs(Speed.X);

                // TURN is raised on every frame while the absolute Turn is below 1, not just once
                // per turn.
                if (Math.Abs(playerFish.Turn) < 1f) //fish turned
                {
                    Dictionary<Events.PARAM_TYPE, object> paramList2 = new Dictionary<Events.PARAM_TYPE, object>();
                    paramList2.Add(Events.PARAM_TYPE.POSITION, Position);
                    paramList2.Add(Events.PARAM_TYPE.SCALE, Size);
                    paramList2.Add(Events.PARAM_TYPE.FISH_WIDTH, playerFish.GetWidth);
                    paramList2.Add(Events.PARAM_TYPE.DIR, Dir);
                    Events.RaiseEvent(Event.EventType.TURN, paramList2);
                }

                // MAX_SPEED is raised each frame while SpeedFactor is above 0.99.
                if(SpeedFactor > 0.99)
                {
                    Dictionary<Events.PARAM_TYPE, object> paramList2 = new Dictionary<Events.PARAM_TYPE, object>();
                    paramList2.Add(Events.PARAM_TYPE.POSITION, Position);
                    paramList2.Add(Events.PARAM_TYPE.SCALE, Size);
                    paramList2.Add(Events.PARAM_TYPE.FISH_WIDTH, playerFish.GetWidth);
                    paramList2.Add(Events.PARAM_TYPE.DIR, Dir);
                    Events.RaiseEvent(Event.EventType.MAX_SPEED, paramList2);
                }
            }
            else
            {
                // A dead fish's vertical speed decreases by 50 per second down to -100, so it
                // drifts up the screen.
                Speed.Y = MathHelper.Clamp(Speed.Y - (50f) * gt, -100, 100);
                dofric = true;
            }

            // The 0.96 factor is applied per frame, whenever no direction is held or the fish is
            // dead, so the slowdown depends on frame rate.
            if (!dofric || isDeath)
            {
                Speed *= 0.96f;
            }

            if (useBoost)
            {
                // Boost drains 0.75 per second; when it reaches empty, useBoost turns off until
                // the next frame reads the trigger.
                boostValue -= gt * 0.75f;
                if (boostValue < 0f)
                {
                    boostValue = 0f;
                    useBoost = false;
                }
            }

            heartGlow -= gt;

            Position += Speed * gt;

            // Distance is counted only while alive, and MaxSize tracks the largest Size reached.
            if (!isDeath)
                Stats.Distance += Speed.Length() * gt;

            if (Stats.MaxSize < Size)
                Stats.MaxSize = Size;

            headPosition = Position;
            headPosition.X -= playerFish.CollRect.Width / 2 * Dir;

            // The fish sprite gets only the horizontal speed; its own animation Update runs only
            // while Spawned.
            playerFish.Speed = Speed.X;
            playerFish.Position = Position;
            if (Spawned)
                playerFish.Update(gt);

            if (Spawned)
            {
                // Single-player only: once BodyLength drops below 0.65, the warning fires once
                // until BodyLength rises above 1.
                if (!fatMessage && playerFish.BodyLength < 0.65f && !Multiplayer)
                {
                    Vector2 p = new Vector2(0f, Config.SafeAreaTop + 64 + (64 * (int)PlyIndx));
                    MessagePool.AddInfoBar(Config.ScreenWidth, Name + " is fat !", p, p, 1f, Color.Red, true, 0f, true);
                    fatMessage = true;
                    GameObjectPool.Audio.PlaySound("fart");

                    Dictionary<Events.PARAM_TYPE, object> paramList = new Dictionary<Events.PARAM_TYPE, object>();
                    paramList.Add(Events.PARAM_TYPE.POSITION, Position);
                    paramList.Add(Events.PARAM_TYPE.SCALE, Size);
                    paramList.Add(Events.PARAM_TYPE.FISH_WIDTH, playerFish.GetWidth);
                    paramList.Add(Events.PARAM_TYPE.DIR, Dir);
                    Events.RaiseEvent(Event.EventType.FART, paramList);
                }
                if (playerFish.BodyLength < 1f)
                    fitMessage = false;
                if (playerFish.BodyLength > 1f)
                    fatMessage = false;

                // Horizontally the fish wraps across the safe area; vertically it is held between
                // 64 and SafeAreaBottom - 32.
                if (Position.X >= Config.SafeAreaRight)
                    Position.X = Config.SafeAreaLeft;
                else if (Position.X < Config.SafeAreaLeft)
                    Position.X = Config.SafeAreaRight - 1;
                if (Position.Y < 64f)
                    Position.Y = 64f;
                if (Position.Y > Config.SafeAreaBottom - 32)
                    Position.Y = Config.SafeAreaBottom - 32;
            }
            levelUpTime -= gt;
            if (levelUpTime > 0f)
            {
                Dictionary<Events.PARAM_TYPE, object> paramList = new Dictionary<Events.PARAM_TYPE, object>();
                paramList.Add(Events.PARAM_TYPE.POSITION, Position);
                paramList.Add(Events.PARAM_TYPE.SCALE, Size);
                paramList.Add(Events.PARAM_TYPE.FISH_WIDTH, playerFish.GetWidth);
                Events.RaiseEvent(Event.EventType.PLAYER_GROW_PARTICLES, paramList);
            }

            Spawning -= gt;
            ShowPlayerMarker -= gt;

            if(Spawning > 0f)
            {
                Dictionary<Events.PARAM_TYPE, object> paramList = new Dictionary<Events.PARAM_TYPE, object>();
                paramList.Add(Events.PARAM_TYPE.POSITION, Position);
                paramList.Add(Events.PARAM_TYPE.SCALE, Size);
                paramList.Add(Events.PARAM_TYPE.FISH_WIDTH, playerFish.GetWidth);
                Events.RaiseEvent(Event.EventType.PLAYER_SPAWN, paramList);
            }

            killFlashTime -= gt;
       }

        /// <summary>
        /// Draws only when Active. While Spawning is &gt;= 0 the fish blinks every 0.1 seconds; for
        /// example, Spawning 2.35 gives 23, which is odd, so that frame is hidden.
        /// </summary>
        public void DrawPlayerFish(ShaderSpriteBatch batch, ref FishSprites sprites)
        {
            if (Active)
            {
                int isBlink = (int)(Spawning * 10f);

                if ((Spawning >= 0f && isBlink % 2 == 0) || Spawning < 0f)
                {
                    Color playerGlow = GlowColor;
                    playerGlow.A = glowPulser.pulserColor.R;

                    Vector2 lastPos = Position;
                    sprites.DrawFishGlowed(batch, playerFish, isDeath, HasGlow, playerGlow);
                    // The collision rectangle is taken from the last draw, and Update uses it for
                    // headPosition.
                    playerFish.CollRect = sprites.CollRect;
                    // A second copy is drawn across the other edge, then Position is restored. For
                    // example, with ScreenWidth 1280, X 1270 and width 100, the overflow is 40 and
                    // the copy is drawn at X -10.
                    if (Position.X + (playerFish.CollRect.Width / 2) > Config.ScreenWidth)
                    {
                        playerFish.Position.X = -((playerFish.CollRect.Width / 2) - (Position.X + (playerFish.CollRect.Width / 2) - Config.ScreenWidth));
                        sprites.DrawFishGlowed(batch, playerFish, isDeath, HasGlow, playerGlow);
                        playerFish.Position = lastPos;
                    }
                    else if (Position.X - (playerFish.CollRect.Width / 2) < 0f)
                    {
                        // For example, X 20 with width 100 overflows the left edge by 30, so the
                        // copy is drawn at 1280 + 20 = 1300.
                        playerFish.Position.X = Config.ScreenWidth + (playerFish.CollRect.Width / 2 - Math.Abs(Position.X - (playerFish.CollRect.Width / 2)));
                        sprites.DrawFishGlowed(batch, playerFish, isDeath, HasGlow, playerGlow);
                        playerFish.Position = lastPos;
                    }
                }

                // The arrow and name are shown during spawn protection or for one second after the
                // Y button.
                if(Spawning >= 0f || ShowPlayerMarker >= 0f)
                {
                    batch.Begin(SpriteBlendMode.AlphaBlend);
                        batch.Draw(arrow.Diffuse, Position - new Vector2(0f, 16f + (playerFish.GetHeight * playerFish.Scale) / 2f), arrow.Rect, arrow.SpriteColor, 0f, arrow.Origin, 0.5f, SpriteEffects.None, 0);
                    batch.End();

                    batch.BeginFont(false);
                        batch.DrawString(Fonts.Text, Position - new Vector2(0f, 16f + playerFish.GetHeight / 2f), Name, playerFish.BodyColor, 1f, ShaderSpriteBatch.Align.AlignTop);
                    batch.End();
                }
            }
        }

       /// <summary>
       /// Draws only when Active. Single-player anchors the HUD near the top centre; multiplayer
       /// gives each player a column centred at 160, 480, 800 or 1120, with an optional kill flash
       /// behind it at 320 * index.
       /// </summary>
       public void Draw(ShaderSpriteBatch batch)
       {
           if (Active)
           {

               Vector2 offset = Vector2.Zero;
               if (!Multiplayer)
                   offset = new Vector2(Config.ScreenCenterX - 64, Config.SafeAreaTop + 8);
               else
               {
                   offset = new Vector2(160 * (2*(int)PlyIndx + 1), Config.SafeAreaTop + 8);
                   if(killFlashTime > 0f)
                   {
                       // Alpha follows the remaining flash time; for example, 0.5 seconds left
                       // gives 127.
                       killFlashColor.A = (byte)(255f * killFlashTime);
                       batch.Begin(SpriteBlendMode.AlphaBlend);
                           batch.Draw(flash.Diffuse, new Vector2(320 * (int)PlyIndx, 0), killFlashColor);
                       batch.End();
                   }
               }
                
               // The picture sits left of the score with 16 px of spacing, with a skull overlaid
               // when dead; offset is shifted back afterwards.
               if (playerInstance.Picture != null)
               {
                   offset.Y += 4;
                   offset.X -= (playerInstance.Picture.Width + 16);

                   batch.Begin(SpriteBlendMode.AlphaBlend);
                       batch.Draw(playerInstance.Picture, offset, Color.White);
                       if (isDeath)
                           batch.Draw(skull, offset, Color.White);
                   batch.End();
                   offset.X += (playerInstance.Picture.Width + 16);
                   offset.Y -= 4;
               }
               batch.BeginFont(true);
                    batch.DrawString(Fonts.Text, offset, Score.ToString(), Color.WhiteSmoke, 0.65f, ShaderSpriteBatch.Align.AlignLeft);
               batch.End();
               if (Multiplayer)
               {
                   batch.Begin(SpriteBlendMode.AlphaBlend);
                   offset.Y += 34;
                   // Hearts are drawn at half scale, 16 px apart; heartGlow fades an extra heart
                   // in slot Lives, the one just lost.
                   for (int i = 0; i < Lives; i++)
                   {
                       batch.Draw(heart.Diffuse, offset + new Vector2(i * 16, 0), heart.Rect, Color.White, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                   }
                   if(heartGlow > 0f)
                   {
                       Color gCol = Color.White;
                       gCol.A = (byte)(255f * heartGlow);
                       batch.Draw(heart.Diffuse, offset + new Vector2(Lives * 16, 0), heart.Rect, gCol, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                       batch.Draw(heart.Glow, offset + new Vector2(Lives * 16, 0), heart.Rect, gCol, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                   }
                   batch.End();
                   offset.Y -= 29;
               }
               else
                   offset.Y += 6;
               if (playerInstance.Picture != null)
               {
                   offset.X -= (playerInstance.Picture.Width + 16);
                   offset.Y += 46;
               }
               // The growth bar and, 7 px below it, the boost bar are drawn 82 px right of the
               // score, with the level number a further 80 px right.
               offset.X += 82;
               growthBar.Height = 8f;
               growthBar.Draw(batch, offset);
               offset.Y += 7;
               boost.Height = 8f;
               boost.Draw(batch, offset);
               offset.Y -= 10;
               offset.X += 80;
               batch.BeginFont(true);
                    batch.DrawString(Fonts.Text, offset, Level.ToString(), Color.WhiteSmoke, 0.4f, ShaderSpriteBatch.Align.AlignLeft);
               batch.End();

               // Size dots appear only in multiplayer with ShowSize set, and only when neither the
               // spawn blink nor the marker is showing.
               if(Multiplayer && ShowSize && Spawning < 0f && ShowPlayerMarker < 0f)
               {
                   // markX is half the row width, used to centre the dots over the fish; for
                   // example, 3 dots give a width of 33.6 and markX 16.8.
                   float markX = (sizeMarkers * 32f * 0.35f)/2f;
                   batch.Begin(SpriteBlendMode.AlphaBlend);
                   for (int i = 0; i < sizeMarkers; i++)
                   {
                       batch.Draw(sizeDot.Diffuse, Position - new Vector2(sizeMarkers + (i * 32f) * 0.35f - markX, playerFish.GetHeight*playerFish.Scale/2f), sizeDot.Rect, sizeDot.SpriteColor, 0f, sizeDot.Origin, 0.35f, SpriteEffects.None, 0);
                   }
                   batch.End();
               }
           }
       }

        /// <summary>
        /// Emits 30 * Size particles, truncated (15 at Size 0.5), with random directions between 0
        /// and 90 degrees and the Y part scaled by the aspect ratio.
        /// </summary>
        public void KillEffect(ParticleSystem ps)
        {
            Vector3 ppos = Utils.calcParticlePos(Position);
            for (int i = (int)(30f * Size); i > 0; i--)
            {
                float angle = (float)(random.NextDouble() * MathHelper.PiOver2);
                Vector3 acc = new Vector3((float)Math.Cos(angle), (float)Math.Sin(angle) * Config.AspectRatio, 0f);
                ps.AddParticle(ppos, acc);
            }
        }
        
        /// <summary>
        /// Running totals updated by ScorePlayer, Feed and Update; Player.Reset does not clear
        /// them, only PlayerStatistics.Reset or a new instance does.
        /// </summary>
        public class PlayerStatistics
        {
            public int Score;
            public float MaxSpeed;

            public float Distance;
            public int FishEaten;
            public float MaxSize;

            public PlayerStatistics()
            {
                Reset();
            }

            public void Reset()
            {
                Score = 0;
                MaxSpeed = 0f;
                Distance = 0f;
                FishEaten = 0;
                MaxSize = 0f;
            }
        }
    }
}
